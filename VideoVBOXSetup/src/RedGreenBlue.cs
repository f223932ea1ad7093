namespace VideoVBOXSetup
{
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// Red Green Blue class to enable binding of colours to settings
    /// </summary>
    public class RedGreenBlue
    {
        #region Fields
        /// <summary>
        /// The red value of this colour
        /// </summary>
        private SingleWithRange red;


        /// <summary>
        /// The green value of this colour
        /// </summary>
        private SingleWithRange green;


        /// <summary>
        /// The blue value of this colour.
        /// </summary>
        private SingleWithRange blue;
        #endregion //Fields

        #region Constructors
    
        /// <summary>
        /// Initializes a new instance of the RedGreenBlue class
        /// </summary>
        internal RedGreenBlue()
        {
            // The parameterless constructor is also the result FromSettingsFileString hands back
            // when parsing fails.
            red = new SingleWithRange();
            green = new SingleWithRange();
            blue = new SingleWithRange();
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RedGreenBlue"/> class.
        /// </summary>
        /// <param name="rgb">The RGB.</param>
        internal RedGreenBlue(RedGreenBlue rgb)
            : this(rgb.red.Value, rgb.green.Value, rgb.blue.Value)
        {
        }


        /// <summary>
        /// Initializes a new instance of the RedGreenBlue class
        /// </summary>
        /// <param name="red">The red component of this colour</param>
        /// <param name="green">The green component of this colour</param>
        /// <param name="blue">The blue component of this colour</param>
        internal RedGreenBlue(float red, float green, float blue)
        {
            // All three components are built with the same arguments 0, 3 and 1.
            this.red = new SingleWithRange(red, 0, 3, 1);
            this.green = new SingleWithRange(green, 0, 3, 1);
            this.blue = new SingleWithRange(blue, 0, 3, 1);
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Gets or sets the Red colour component
        /// </summary>
        public SingleWithRange Red
        {
            get
            {
                return red;
            }

            set
            {
                red = value;
            }
        }


        /// <summary>
        /// Gets or sets the Green colour component
        /// </summary>
        public SingleWithRange Green
        {
            get
            {
                return green;
            }

            set
            {
                green = value;
            }
        }


        /// <summary>
        /// Gets or sets the Blue colour component
        /// </summary>
        public SingleWithRange Blue
        {
            get
            {
                return blue;
            }

            set
            {
                blue = value;
            }
        }
        #endregion //Properties
     
        #region Methods Internal

        /// <summary>
        /// Returns a string representation of this RedGreenBlue class to be used in the settings file
        /// </summary>
        /// <returns>string representation of this RedGreenBlue class to be used in the settings file</returns>
        public string ToSettingsFileString()
        {
            // Each component is scaled by 512 and rounded to a whole number, so 0.5 is written as
            // 256 and 0.3 as 154. FromSettingsFileString divides by the same factor.
            return string.Format("{0},{1},{2}", (int)System.Math.Round(red.Value * 512), (int)System.Math.Round(green.Value * 512), (int)System.Math.Round(blue.Value * 512));
        }

        /// <summary>
        /// Sets the Red Green Blue details based on another RGB. Note: a lock is not used
        /// which means that this modification may not be thread safe.
        /// </summary>
        /// <param name="rgb">The RGB copy.</param>
        internal void Set(RedGreenBlue rgb)
        {
            // Only the values are copied, so the existing component objects and their subscribers
            // stay in place. Assigning Red, Green or Blue instead replaces an object and leaves
            // earlier subscriptions on the old one.
            Red.Value = rgb.Red.Value;
            Green.Value = rgb.Green.Value;
            Blue.Value = rgb.Blue.Value;
        }


        /// <summary>
        /// Return the RedGreenBlue class based on a string read from the settings file
        /// </summary>
        /// <param name="value">string value read from the scene file</param>
        /// <param name="rgb">The RGB.</param>
        /// <returns>True if the value can be converted, and false if it cannot</returns>
        internal static bool FromSettingsFileString(string value, out RedGreenBlue rgb)
        {
            // rgb is always assigned; a false result leaves it as a default-constructed instance.
            bool ok = false;
            rgb = new RedGreenBlue();
            string[] colours = value.Split(new char[] { ',' });
            // Exactly three comma-separated parts are required. Each part must parse as an int,
            // and surrounding whitespace is accepted by int.TryParse.
            if (colours.Length == 3)
            {
                ok = true;
                foreach (string colour in colours)
                {
                    int result;
                    if (!int.TryParse(colour, out result))
                    {
                        ok = false;
                        break;
                    }
                }

                if (ok)
                {
                    // For example, "256,128,0" gives components 0.5, 0.25 and 0.
                    rgb = new RedGreenBlue(float.Parse(colours[0]) / 512, float.Parse(colours[1]) / 512, float.Parse(colours[2]) / 512);
                }
            }

            return ok;
        }


        /// <summary>
        /// Copy this RedGreenBlue class to the reciprocal class passed in.
        /// </summary>
        /// <param name="copy">The RedGreenBlue class to receive the copy.</param>
        internal void CopyTo(RedGreenBlue copy)
        {
            Red.CopyTo(copy.Red);
            Green.CopyTo(copy.Green);
            Blue.CopyTo(copy.Blue);
        }


        /// <summary>
        /// Subscribe to the property changed event.
        /// </summary>
        /// <param name="onPropertyChanged">The handler for the property changed event.</param>
        internal void SubscribeToPropertyChangedEvent(PropertyChangedEventHandler onPropertyChanged)
        {
            // The same handler is attached to all three components, so the sender identifies which
            // one changed. Components replaced later through the setters do not carry this
            // subscription.
            red.PropertyChanged += onPropertyChanged;
            green.PropertyChanged += onPropertyChanged;
            blue.PropertyChanged += onPropertyChanged;
        }
        #endregion
    }
}
