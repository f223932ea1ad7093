/*
 * Holds one conditional logging rule for binding to a view: a condition kind, the actions for the
 * true and false outcomes, and a minimum and maximum threshold. Each setter stores the value and
 * raises PropertyChanged. Three display properties have no field and are computed from Condition,
 * so the Condition setter also announces them. IsTrueLogActions creates its own two-item list on
 * first read.
 */
namespace VideoVBOXSetup
{
    #region Namespaces

    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    #endregion

    public class AdvancedLogEvent : INotifyPropertyChanged
    {
        private AdvancedLogConditions condition;

        public AdvancedLogConditions Condition
        {
            get { return this.condition; }
            set
            {
                // Assigning the value already held does nothing, so no change notice is raised.
                if (this.condition != value)
                {
                    this.condition = value;
                    this.OnNotify("Condition");
                    // The label text and both visibilities are derived from Condition, so they
                    // must be announced here; without these calls a bound view would keep showing
                    // stale labels and fields.
                    this.OnNotify("MinimumConditionText");
                    this.OnNotify("ConditionVisibility");
                    this.OnNotify("MaximumConditionVisibility");
                }
            }
        }

        private AdvancedLogActions trueaction;

        public AdvancedLogActions TrueAction
        {
            get { return this.trueaction; }
            set
            {
                if (this.trueaction != value)
                {
                    this.trueaction = value;
                    this.OnNotify("TrueAction");
                }
            }
        }

        private AdvancedLogActions falseaction;

        public AdvancedLogActions FalseAction
        {
            get { return this.falseaction; }
            set
            {
                if (this.falseaction != value)
                {
                    this.falseaction = value;
                    this.OnNotify("FalseAction");
                }
            }
        }

        private double minimum;

        public double Minimum
        {
            get { return this.minimum; }
            set
            {
                // The comparison is an exact double equality, and NaN never equals itself, so
                // assigning NaN raises a notice every time.
                if (this.minimum != value)
                {
                    this.minimum = value;
                    this.OnNotify("Minimum");
                }
            }
        }

        private ObservableCollection<AdvancedLogActions> isTrueLogActions;

        public ObservableCollection<AdvancedLogActions> IsTrueLogActions
        {
            get
            {
                // Filled on first read with STARTLOG and STOPLOG; if null is assigned through the
                // setter, the next read builds a fresh list.
                return this.isTrueLogActions ?? (this.isTrueLogActions = new ObservableCollection<AdvancedLogActions> { AdvancedLogActions.STARTLOG, AdvancedLogActions.STOPLOG });
            }
            set
            {
                // Unlike the other setters, this one notifies even when the same collection is
                // assigned again.
                this.isTrueLogActions = value;
                this.OnNotify("IsTrueLogActions");
            }
        }

        private double maximum;

        public double Maximum
        {
            get { return this.maximum; }
            set
            {
                if (this.maximum != value)
                {
                    this.maximum = value;
                    this.OnNotify("Maximum");
                }
            }
        }

        public string MinimumConditionText
        {
            get
            {
                // For RANGE the first input is labelled from the "Minimum" resource; for any other
                // condition it is a single threshold labelled "Value".
                if (this.Condition == AdvancedLogConditions.RANGE)
                {
                    return (string)Application.Current.Resources["Minimum"];
                }
                return (string)Application.Current.Resources["Value"];
            }
        }

        public Visibility ConditionVisibility
        {
            get
            {
                // Threshold inputs are hidden only when the condition is NONE.
                if (this.Condition != AdvancedLogConditions.NONE)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility MaximumConditionVisibility
        {
            get
            {
                // The second threshold is shown only for RANGE, since only a range needs an upper
                // bound.
                if (this.Condition == AdvancedLogConditions.RANGE)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public AdvancedLogEvent()
        { }


        public AdvancedLogEvent(AdvancedLogConditions Condition, AdvancedLogActions TrueAction, AdvancedLogActions FalseAction, double Minimum, double Maximum)
        {
            // Values go through the property setters, so a value that differs from the default
            // raises a notice, but no handler can be attached yet during construction.
            this.Condition = Condition;
            this.TrueAction = TrueAction;
            this.FalseAction = FalseAction;
            this.Minimum = Minimum;
            this.Maximum = Maximum;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnNotify(string PropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
    }
}
