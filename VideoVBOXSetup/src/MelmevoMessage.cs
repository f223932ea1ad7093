namespace VideoVBOXSetup
{
    using System.ComponentModel;
    using Melmevo.Information;

    /// <summary>
    /// Non resizeable message with tick box(es) message control
    /// </summary>
    public class MelmevoMessage : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// The name of the message control
        /// </summary>
        private string name;


        /// <summary>
        /// Determines if the message is enabled
        /// </summary>
        private bool isEnabled;


        /// <summary>
        /// The message id. The id can be different from the actual message which will
        /// be displayed by the unit. The value of the id will be calculated depending
        /// if the message is to be displayed inside the top or bottom text area
        /// </summary>
        private int identifier;


        /// <summary>
        /// Determines if this message is an Extended Data Message.
        /// Extended Data Messages hold more data that normal Data Messages. This brings the downside
        /// that they only have one index (to hold the data) meaning that only a single message can be transmitted
        /// per frame.
        /// These messages are always transmitted in the text area from the VideoVBOX.
        /// </summary>
        private bool isExtended;
        #endregion //Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MelmevoMessage" /> class.
        /// </summary>
        /// <param name="name">The message name.</param>
        /// <param name="identifier">The identifier.</param>
        /// <param name="isEnabled">if set to <c>true</c> message is enabled.</param>
        internal MelmevoMessage(string name, int identifier, bool isEnabled)
        {
            this.name = name;
            // The int is widened to long with its sign, so any negative identifier (bit 31 set)
            // marks an extended message.
            if ((identifier & 0x80000000L) == 0x80000000L)
            {
                isExtended = true;
            }
            else
            {
                isExtended = false;
            }

            // Only the low 27 bits are kept, which drops the extended flag and bits 27 to 30. For
            // example, 0x80000005 gives an extended message with identifier 5. The Identifier
            // setter applies no such mask.
            this.identifier = identifier & 0x07FFFFFF;
            // The constructor raises no PropertyChanged events; only the property setters do.
            this.isEnabled = isEnabled;
        }
        #endregion //Constructors

        #region Properties
        /// <summary>
        /// Gets the name of the message.
        /// </summary>
        public string Name
        {
            get 
            {
                return name; 
            }
        }
        
        
        /// <summary>
        /// Gets or sets the message identifier.
        /// </summary>
        public int Identifier
        {
            get 
            {
                return identifier;
            }
            
            set
            {
                identifier = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Identifier"));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this message is an Extended Data Message.
        /// </summary>
        /// <value><c>True</c> if this message is an Extended Data Message; otherwise, <c>false</c>.</value>
        public bool IsExtended
        {
            get
            {
                return isExtended;
            }

            set
            {
                isExtended = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsExtended"));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this message is enabled.
        /// </summary>
        /// <value><c>true</c> if this message is enabled; otherwise, <c>false</c>.</value>
        public bool IsEnabled
        {
            get 
            { 
                return isEnabled; 
            }
            
            set 
            { 
                isEnabled = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("IsEnabled"));
            }
        }
        #endregion //Properties

        #region INotifyPropertyChanged Members
        /// <summary>
        /// Occurs whenever a property changes on a MelmevoMessage
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion //INotifyPropertyChanged Members
    }
}
