/*
 * Holds four smoothing levels for speed, lateral and longitudinal acceleration and radius of turn,
 * stored as unsigned integers with defaults 1, 5, 2 and 5. Each setter notifies the constructor's
 * handler only when the value changes. Reset restores the defaults through the setters, so only
 * the levels that were actually changed raise a notification.
 */
using System.ComponentModel;
using Melmevo.Maths;

namespace VideoVBOXSetup
{
    public class SmoothLevelSettings : INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// The handler is attached at construction, so callers receive every change without
        /// subscribing separately.
        /// </summary>
        public SmoothLevelSettings(PropertyChangedEventHandler OnPropertyChanged)
        {
            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Fields

        /// <summary>
        /// These defaults are repeated as literals in Reset; changing one without the other makes a
        /// reset give different values from a new instance.
        /// </summary>
        private uint speed = 1;
        private uint latAcc = 5;
        private uint longAcc = 2;
        private uint radiusOfTurn = 5;

        #endregion

        #region Properties

        public uint Speed
        {
            get { return speed; }
            set
            {
                if (speed != value)
                {
                    speed = value;
                    OnNotify("Speed");
                }
            }
        }

        public uint LatAcc
        {
            get { return latAcc; }
            set
            {
                if (latAcc != value)
                {
                    latAcc = value;
                    OnNotify("LatAcc");
                }
            }
        }

        public uint LongAcc
        {
            get { return longAcc; }
            set
            {
                if (longAcc != value)
                {
                    longAcc = value;
                    OnNotify("LongAcc");
                }
            }
        }

        public uint RadiusOfTurn
        {
            get { return radiusOfTurn; }
            set
            {
                if (radiusOfTurn != value)
                {
                    radiusOfTurn = value;
                    OnNotify("RadiusOfTurn");
                }
            }
        }

        #endregion

        #region Implement INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void OnNotify(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        /// <summary>
        /// Assigning through the properties rather than the fields means each level that differs
        /// from its default raises its own notification, while unchanged ones stay silent.
        /// </summary>
        internal void Reset()
        {
            Speed = 1;
            LatAcc = 5;
            LongAcc = 2;
            RadiusOfTurn = 5;
        }
    }
}
