// Stand-in for the maker's Melmevo.DataTypes library: only the members VideoVBOX Setup calls, written from its callers.
using System.ComponentModel;

namespace Melmevo.DataTypes.CAN
{
    /// <summary>
    /// Byte order of a CAN signal.
    /// </summary>
    public enum Endians
    {
        Little,
        Big
    }

    /// <summary>
    /// Identifier format of a CAN frame: 11-bit standard or 29-bit extended.
    /// </summary>
    public enum IdFormats
    {
        Standard,
        Extended
    }

    /// <summary>
    /// How the bits of a CAN signal are read as a number.
    /// </summary>
    public enum DataFormats
    {
        Unsigned,
        Signed,
        Float,
        Double
    }

    /// <summary>
    /// A scaled signal: its name, units and the scaling from raw value to units. Each property
    /// raises PropertyChanged when it changes.
    /// </summary>
    public class CANData : INotifyPropertyChanged
    {
        private string name = string.Empty;
        private string units = string.Empty;
        private double offset;
        private double scale = 1;
        private double minimum;
        private double maximum;

        /// <summary>Raised when a property changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the signal name.</summary>
        public string Name
        {
            get { return name; }
            set { Set(ref name, value, "Name"); }
        }

        /// <summary>Gets or sets the units text.</summary>
        public string Units
        {
            get { return units; }
            set { Set(ref units, value, "Units"); }
        }

        /// <summary>Gets or sets the offset added after scaling.</summary>
        public double Offset
        {
            get { return offset; }
            set { Set(ref offset, value, "Offset"); }
        }

        /// <summary>Gets or sets the factor from raw value to units (1 for a new signal).</summary>
        public double Scale
        {
            get { return scale; }
            set { Set(ref scale, value, "Scale"); }
        }

        /// <summary>Gets or sets the lowest value in units.</summary>
        public double Minimum
        {
            get { return minimum; }
            set { Set(ref minimum, value, "Minimum"); }
        }

        /// <summary>Gets or sets the highest value in units.</summary>
        public double Maximum
        {
            get { return maximum; }
            set { Set(ref maximum, value, "Maximum"); }
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        protected void OnNotify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Stores the value and raises PropertyChanged when it differs from the field.
        /// </summary>
        protected void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                OnNotify(propertyName);
            }
        }
    }

    /// <summary>
    /// A signal and where it sits in a CAN frame.
    /// </summary>
    public class RawCAN : CANData
    {
        private uint identifier;
        private IdFormats idFormat;
        private byte startBit;
        private int length;
        private DataFormats dataFormat;
        private Endians endian;

        /// <summary>Gets or sets the frame identifier.</summary>
        public uint Identifier
        {
            get { return identifier; }
            set { Set(ref identifier, value, "Identifier"); }
        }

        /// <summary>Gets or sets whether the identifier is standard or extended.</summary>
        public IdFormats IdFormat
        {
            get { return idFormat; }
            set { Set(ref idFormat, value, "IdFormat"); }
        }

        /// <summary>Gets or sets the first bit of the signal in the frame (0-63).</summary>
        public byte StartBit
        {
            get { return startBit; }
            set { Set(ref startBit, value, "StartBit"); }
        }

        /// <summary>Gets or sets the signal length in bits.</summary>
        public int Length
        {
            get { return length; }
            set { Set(ref length, value, "Length"); }
        }

        /// <summary>Gets or sets how the bits are read as a number.</summary>
        public DataFormats DataFormat
        {
            get { return dataFormat; }
            set { Set(ref dataFormat, value, "DataFormat"); }
        }

        /// <summary>Gets or sets the byte order.</summary>
        public Endians Endian
        {
            get { return endian; }
            set { Set(ref endian, value, "Endian"); }
        }
    }

    /// <summary>
    /// A CAN input of a scene: a signal, its place in the frame and whether it came encrypted from a database.
    /// </summary>
    public class FullCAN : RawCAN
    {
        private bool isEncrypted;

        /// <summary>Gets or sets whether the signal is encrypted; an encrypted signal is not exported.</summary>
        public bool IsEncrypted
        {
            get { return isEncrypted; }
            set { Set(ref isEncrypted, value, "IsEncrypted"); }
        }

        /// <summary>
        /// Copies every signal field of this signal into target (through its properties, so target
        /// raises PropertyChanged for each field that changes).
        /// </summary>
        public void Clone(FullCAN target)
        {
            target.Name = Name;
            target.Units = Units;
            target.Offset = Offset;
            target.Scale = Scale;
            target.Minimum = Minimum;
            target.Maximum = Maximum;
            target.Identifier = Identifier;
            target.IdFormat = IdFormat;
            target.StartBit = StartBit;
            target.Length = Length;
            target.DataFormat = DataFormat;
            target.Endian = Endian;
            target.IsEncrypted = IsEncrypted;
        }

        /// <summary>
        /// Returns every signal field to that of a new signal: no name, identifier 0, length 0.
        /// </summary>
        public void Clear()
        {
            new FullCAN().Clone(this);
        }
    }
}
