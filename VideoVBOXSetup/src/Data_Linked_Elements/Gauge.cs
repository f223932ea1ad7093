/*
 * A dial element built on DataLinkedElement that holds a Minimum to Maximum range and, through
 * AddNeedle, a single needle child. A test value is clamped into that range when either bound
 * moves past it, and it is passed with the range to the needle. Selecting the gauge creates a
 * GaugeProperties panel and announces it through DLESelectionChange. Deselecting announces the
 * same panel again and then drops it. Changes to the gauge's GroupName are copied onto the needle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using VideoVBOXSetup.Data_Linked_Elements.Controls;


namespace VideoVBOXSetup.Data_Linked_Elements
{
    public class Gauge : DataLinkedElement
    {



        /// <summary>
        /// Created fresh on each selection, passed out in both the selected and the deselected
        /// event, then cleared.
        /// </summary>
        private GaugeProperties propertiesControl;

        private Needle mainNeedle;
        private double minimum;
        private double maximum;
        /// <summary>
        /// Only written while a needle exists; see TestValue.
        /// </summary>
        private double testValue;
        private bool isNeedleExpanded;


        public Gauge(bool autoSelectItem, bool makeEditable, Point location) :
            base(autoSelectItem, makeEditable, location)
        {
            SetInitialValues();
        }

        public Gauge(bool autoSelectItem, bool makeEditable) :
            base(autoSelectItem, makeEditable)
        {
            SetInitialValues();
        }

        public Gauge(Point location, Uri imageUri, bool autoSelectItem, bool makeEditable) : 
            base(location, imageUri, true, autoSelectItem, makeEditable)
        {
            SetInitialValues();
        }

        public Needle MainNeedle
        {
            get { return mainNeedle; }
            set
            {
                if (mainNeedle != value)
                {
                    mainNeedle = value;
                    OnNotify("MainNeedle");
                    // The needle is also registered as the base element's DynamicElement.
                    DynamicElement = mainNeedle;
                }
            }
        }

        public double Minimum
        {
            get { return minimum; }
            set
            {
                if (minimum != value)
                {
                    minimum = value;
                    OnNotify("Minimum");

                    // ensure that testValue is within range
                    if (TestValue < minimum)
                    {
                        TestValue = minimum;
                    }
                }
            }
        }

        public double Maximum
        {
            get { return maximum; }
            set
            {
                if (maximum != value)
                {
                    maximum = value;
                    OnNotify("Maximum");

                    // ensure that testValue is within range
                    if (TestValue > maximum)
                    {
                        TestValue = maximum;
                    }
                }
            }
        }

        public double TestValue
        {
            get { return testValue; }
            set
            {
                // Without a needle the value is thrown away rather than stored, so the clamping in
                // Minimum and Maximum has no effect until a needle is added.
                if (MainNeedle != null)
                {
                    testValue = value;
                    OnNotify("TestValue");
                    MainNeedle.SetTestValue(Minimum, Maximum, value);
                }
            }
        }

        public bool IsNeedleExpanded
        {
            get { return isNeedleExpanded; }
            set
            {
                if (isNeedleExpanded != value)
                {
                    isNeedleExpanded = value;
                    OnNotify("IsNeedleExpanded");
                }
            }
        }

        public event EventHandler<DLESelectedEventArgs> DLESelectionChange;

        public override object Clone()
        {
            // The clone's constructor runs SetInitialValues, and its defaults of 0 to 100 are then
            // overwritten. Maximum is set first, and because the clone has no needle yet, neither
            // assignment can clamp a test value.
            Gauge clone = new Gauge(false, false);
            clone.Maximum = Maximum;
            clone.Minimum = Minimum;

            if (MainNeedle != null)
            {
                clone.MainNeedle = (Needle)MainNeedle.Clone();
            }
            // Copies the state held by the base class onto the clone.
            Clone(clone);

            return clone;
        }

        public override void SelectItem()
        {
            // Calls the base overload with true; the properties panel is only built if the item
            // ends up selected.
            SelectItem(true);

            if (IsSelected)
            {
                propertiesControl = new GaugeProperties(this);
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.selected));
                }
            }
        }

        public override void DeSelectItem(bool DeSelectThis)
        {
            base.DeSelectItem(DeSelectThis);

            // The deselected event is raised only when this element was asked to deselect and the
            // base call actually cleared IsSelected. It carries the same panel that the selected
            // event passed out.
            if (DeSelectThis && !IsSelected)
            {
                if (DLESelectionChange != null)
                {
                    DLESelectionChange(this, new DLESelectedEventArgs(propertiesControl, SelectionType.deselected));
                }
                propertiesControl = null;
            }
        }

        public void AddNeedle(Uri imageUri, Point location, Point? RotationPoint, bool autoSelectItem, bool makeEditable)
        {
            if (MainNeedle == null)
            {
                // For the first needle, AddChildContent runs before the canvas receives it. On
                // replacement the old needle is removed from myCanvas so the canvas does not keep
                // it.
                AddChildContent();
            }
            else
            {
                myCanvas.Children.Remove(MainNeedle);
            }
            MainNeedle = new Needle(location, imageUri, RotationPoint, autoSelectItem, makeEditable);
            myCanvas.Children.Add(MainNeedle);
        }

        public void AddNeedle(Uri imageUri, Point location, bool autoSelectItem, bool makeEditable)
        {
            AddNeedle(imageUri, location, null, autoSelectItem, makeEditable);
            // Reassigns Configuring to itself so its setter runs again now that the needle exists.
            Configuring = Configuring;
        }

        public void RotateNeedle(bool start)
        {
            if (MainNeedle != null)
            {
                // Without a needle an information message is shown instead of rotating.
                MainNeedle.IsRotating = start;
            }
            else
            {
                ((InformationMessage)Application.Current.Resources["InformationMessage"]).ShowInformationMessage((string)Application.Current.Resources["Information"],
                                         (string)Application.Current.Resources["LoadNeedleImage"], 3500);
            }
        }

        public void CentreMainNeedle()
        {
            if (MainNeedle != null)
            {
                // Places the needle so its rotation point sits at the gauge's centre. For example,
                // a 200×200 gauge with rotation point (10, 90) gives left 90 and top 10; the int
                // cast truncates fractions.
                SetLeft(MainNeedle, (int)((Properties.Size.Width / 2) - MainNeedle.RotationPoint.X));
                SetTop(MainNeedle, (int)((Properties.Size.Height / 2) - MainNeedle.RotationPoint.Y));
            }
        }

        private void SetInitialValues()
        {
            // Maximum goes first: minimum is already 0, so Minimum = 0 changes nothing and raises
            // no notification, and with no needle yet no test value is clamped.
            Maximum = 100;
            Minimum = 0;
            ElementParameterType = ElementParameterTypes.GPS;
            SelectedSource = (string)Application.Current.Resources["GPSParameters_Speed"];
            Properties.IsModified = false; //avoid a save message when first loading

            // Subscribed once per instance, clones included, so later GroupName changes reach the
            // needle.
            Properties.PropertyChanged += new PropertyChangedEventHandler(Properties_PropertyChanged);
        }

        void Properties_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ensure that the MainNeedle has same Layer as the gauge.
            if (e.PropertyName == "GroupName" && mainNeedle != null)
            {
                MainNeedle.Properties.GroupName = Properties.GroupName;
            }
        }
    }
}
