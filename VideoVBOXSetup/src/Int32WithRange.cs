using System.ComponentModel;

namespace VideoVBOXSetup
{
    /// <summary>
    /// An integer kept between a minimum and a maximum, the whole-number twin of SingleWithRange.
    /// </summary>
    public class Int32WithRange : INotifyPropertyChanged
    {
        private int value;
        private int minimum;
        private int maximum;
        private int stepSize = 1;

        /// <summary>
        /// Initializes a new instance with value, minimum and maximum 0.
        /// </summary>
        internal Int32WithRange()
        {
        }

        /// <summary>
        /// Initializes a new instance; the value is clamped to the range.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="minimum">The lowest value allowed.</param>
        /// <param name="maximum">The highest value allowed.</param>
        /// <param name="stepSize">The step of each increment or decrement.</param>
        internal Int32WithRange(int value, int minimum, int maximum, int stepSize)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.stepSize = stepSize;
            this.value = Clamp(value);
        }

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the value; a value outside the range is stored as the nearer limit.
        /// </summary>
        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                int clamped = Clamp(value);
                if (clamped != this.value)
                {
                    this.value = clamped;
                    OnNotify("Value");
                }
            }
        }

        /// <summary>
        /// Gets the lowest value allowed.
        /// </summary>
        public int Minimum
        {
            get { return minimum; }
        }

        /// <summary>
        /// Gets the highest value allowed.
        /// </summary>
        public int Maximum
        {
            get { return maximum; }
        }

        /// <summary>
        /// Gets the step of each increment or decrement.
        /// </summary>
        public int StepSize
        {
            get { return stepSize; }
        }

        /// <summary>
        /// Returns the value as text, as the settings files write it.
        /// </summary>
        public override string ToString()
        {
            return value.ToString();
        }

        /// <summary>
        /// Copies the value and range into another instance, which raises the notifications.
        /// </summary>
        /// <param name="copy">The instance to copy into.</param>
        internal void CopyTo(Int32WithRange copy)
        {
            bool changed = copy.value != value || copy.minimum != minimum || copy.maximum != maximum || copy.stepSize != stepSize;
            copy.value = value;
            copy.minimum = minimum;
            copy.maximum = maximum;
            copy.stepSize = stepSize;
            if (changed)
            {
                copy.OnNotify("Maximum");
                copy.OnNotify("Minimum");
                copy.OnNotify("Value");
                copy.OnNotify("StepSize");
            }
        }

        private int Clamp(int candidate)
        {
            if (candidate < minimum)
            {
                return minimum;
            }
            return candidate > maximum ? maximum : candidate;
        }

        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
