using System;
using System.ComponentModel;

namespace VideoVBOXSetup
{
    /// <summary>
    /// A float with a minimum and maximum value
    /// </summary>
    public class SingleWithRange : INotifyPropertyChanged
    {
        /// <summary>
        /// Value, minimum, maximum and stepSize are only ever set together, in the constructor or
        /// in SetValue.
        /// </summary>
        private float value;
        private float minimum;
        private float maximum;
        private float stepSize = 1.0f;

        /// <summary>
        /// A method to clamp the float between a specified minimum and maximum
        /// <param name="value">Value to clamp</param>
        /// <param name="minimum">Minimum value allowed</param>
        /// <param name="maximum">Maximum value allowed</param>
        /// </summary>
        static Func<float, float, float, float> CheckRange =
        (value, minimum, maximum) =>
        {
            // Both comparisons are false for NaN, so NaN comes back unchanged. If minimum exceeds
            // maximum, a value below minimum returns minimum: 4 with range 5..3 gives 5.
            if (value < minimum)
            {
                return minimum;
            }
            else if (value > maximum)
            {
                return maximum;
            }
            return value;
        };

        /// <summary>
        /// Minimum and maximum stay at 0 here, so any later Value assignment ends as 0 once the
        /// setter clamps it.
        /// </summary>
        internal SingleWithRange()
        {
        }

        /// <summary>
        /// Constructor for a float with a minium and maximum values
        /// </summary>
        /// <param name="value">The float value</param>
        /// <param name="minimum">The minimum value allowed</param>
        /// <param name="maximum">The maximum value allowed</param>
        /// <param name="stepSize">The stepsize for each increement/decrement</param>
        internal SingleWithRange(float value, float minimum, float maximum, float stepSize)
        {
            this.value = value;
            this.maximum = maximum;
            this.minimum = minimum;
            this.stepSize = stepSize;
            // Only the clamped value is kept: 12 with range 0..10 is stored as 10. No
            // PropertyChanged is raised during construction.
            this.value = CheckRange(value, minimum, maximum);
        }

        /// <summary>
        /// Event occurs when a property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The actual value
        /// </summary>
        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                // Equal values raise nothing. A new value is stored and announced before clamping,
                // then the setter re-enters through Value: setting 15 with range 0..10 raises
                // Value for 15, then for 10, and stops because 10 clamps to itself. Equals holds
                // for NaN and NaN, so a NaN is stored and announced once.
                if (!value.Equals(this.value))
                {
                    this.value = value;
                    OnNotify("Value");
                    Value = CheckRange(Value, Minimum, Maximum);
                }
            }
        }

        /// <summary>
        /// The minimum value
        /// </summary>
        public float Minimum
        {
            get
            {
                return minimum;
            }
        }

        /// <summary>
        /// The stepsize for each increment/decrement
        /// </summary>
        public float StepSize
        {
            get
            {
                return stepSize;
            }
        }

        /// <summary>
        /// The maximum value
        /// </summary>
        public float Maximum
        {
            get
            {
                return maximum;
            }
        }

        /// <summary>
        /// Returns the value in string format
        /// </summary>
        /// <returns>Value as string</returns>
        public override string ToString()
        {
            // float.ToString() follows the current culture, so the decimal separator depends on
            // machine settings.
            return value.ToString();
        }

        /// <summary>
        /// A method to copy the current data to another object
        /// </summary>
        /// <param name="copy">The object to copy the data to</param>
        internal void CopyTo(SingleWithRange copy)
        {
            // The target raises the notifications, not this instance.
            copy.SetValue(this);
        }

        /// <summary>
        /// A method to set the values
        /// </summary>
        /// <param name="copy">The data to use</param>
        private void SetValue(SingleWithRange copy)
        {
            // One flag covers all four fields, so any difference raises all four names, unchanged
            // ones included. Value is copied as-is with its range, without going through
            // CheckRange.
            bool NotifyMinMaxStep = ((maximum != copy.maximum) || (minimum != copy.minimum) || (stepSize != copy.stepSize) || (value != copy.value));
            maximum = copy.maximum;
            minimum = copy.minimum;
            value = copy.value;
            stepSize = copy.stepSize;
            if (NotifyMinMaxStep)
            {
                OnNotify("Maximum");
                OnNotify("Minimum");
                OnNotify("Value");
                OnNotify("StepSize");
            }
        }

        /// <summary>
        /// method for notifying that a property has changed
        /// </summary>
        /// <param name="propertyName">Name of the changed property</param>
        private void OnNotify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
