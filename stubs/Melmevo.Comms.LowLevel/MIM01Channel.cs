// Stand-in for the maker's Melmevo.Comms.LowLevel library, the logger unit's serial link: only the members VideoVBOX Setup calls, written from its callers.
using System.Collections.Generic;
using System.ComponentModel;

namespace Melmevo.Comms.LowLevel
{
    /// <summary>
    /// One predefined input channel of a MIM or micro input module, carried to the logger as a CAN signal.
    /// </summary>
    public class MIM01Channel : INotifyPropertyChanged
    {
        private string name;
        private string units;
        private double scale;
        private double offset;
        private double maximum;
        private double minimum;
        private bool log;
        private bool inUse;
        private string channelDescription;

        /// <summary>
        /// Creates an empty channel, to be filled by <see cref="Clone"/>.
        /// </summary>
        public MIM01Channel()
        {
        }

        /// <summary>
        /// Creates a channel.
        /// </summary>
        /// <param name="name">The channel name shown and logged.</param>
        /// <param name="units">The units of the scaled value.</param>
        /// <param name="identifier">The CAN identifier of the module's frame that carries the channel.</param>
        /// <param name="messageLength">The length of that frame in bytes.</param>
        /// <param name="dataFormat">The format code of the raw value in the frame.</param>
        /// <param name="startBit">The first bit of the value in the frame.</param>
        /// <param name="length">The length of the value in bits.</param>
        /// <param name="scale">The factor applied to the module's value.</param>
        /// <param name="offset">The offset added after scaling.</param>
        /// <param name="maximum">The largest value of the channel's range.</param>
        /// <param name="minimum">The smallest value of the channel's range.</param>
        /// <param name="log">Whether the channel is logged.</param>
        /// <param name="channelDescription">The module channel the logger reads (for example MIM.Analogue1).</param>
        public MIM01Channel(string name, string units, int identifier, int messageLength, int dataFormat, int startBit, int length,
            double scale, double offset, double maximum, double minimum, bool log, string channelDescription)
        {
            this.name = name;
            this.units = units;
            this.scale = scale;
            this.offset = offset;
            this.maximum = maximum;
            this.minimum = minimum;
            this.log = log;
            this.channelDescription = channelDescription;
        }

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The channel name shown and logged.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { Set(ref name, value, "Name"); }
        }

        /// <summary>
        /// The units of the scaled value.
        /// </summary>
        public string Units
        {
            get { return units; }
            set { Set(ref units, value, "Units"); }
        }

        /// <summary>
        /// The factor applied to the module's value.
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set { Set(ref scale, value, "Scale"); }
        }

        /// <summary>
        /// The offset added after scaling.
        /// </summary>
        public double Offset
        {
            get { return offset; }
            set { Set(ref offset, value, "Offset"); }
        }

        /// <summary>
        /// The largest value of the channel's range.
        /// </summary>
        public double Maximum
        {
            get { return maximum; }
            set { Set(ref maximum, value, "Maximum"); }
        }

        /// <summary>
        /// The smallest value of the channel's range.
        /// </summary>
        public double Minimum
        {
            get { return minimum; }
            set { Set(ref minimum, value, "Minimum"); }
        }

        /// <summary>
        /// Whether the channel is logged.
        /// </summary>
        public bool Log
        {
            get { return log; }
            set { Set(ref log, value, "Log"); }
        }

        /// <summary>
        /// Whether an element of the scene shows the channel; "log none" leaves such a channel logged.
        /// </summary>
        public bool InUse
        {
            get { return inUse; }
            set { Set(ref inUse, value, "InUse"); }
        }

        /// <summary>
        /// The module channel the logger reads (for example MIM.Analogue1).
        /// </summary>
        public string ChannelDescription
        {
            get { return channelDescription; }
            set { Set(ref channelDescription, value, "ChannelDescription"); }
        }

        /// <summary>
        /// Copies every value of this channel into another.
        /// </summary>
        /// <param name="target">The channel that receives the values.</param>
        public void Clone(MIM01Channel target)
        {
            target.Name = Name;
            target.Units = Units;
            target.Scale = Scale;
            target.Offset = Offset;
            target.Maximum = Maximum;
            target.Minimum = Minimum;
            target.Log = Log;
            target.InUse = InUse;
            target.ChannelDescription = ChannelDescription;
        }

        /// <summary>
        /// Sets the name, units, scaling, range and log flag again; the frame layout is kept.
        /// </summary>
        /// <param name="name">The channel name.</param>
        /// <param name="units">The units.</param>
        /// <param name="scale">The scale.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="maximum">The largest value of the range.</param>
        /// <param name="minimum">The smallest value of the range.</param>
        /// <param name="log">Whether the channel is logged.</param>
        public void Reset(string name, string units, double scale, double offset, double maximum, double minimum, bool log)
        {
            Name = name;
            Units = units;
            Scale = scale;
            Offset = offset;
            Maximum = maximum;
            Minimum = minimum;
            Log = log;
        }

        /// <summary>
        /// Stores a value and raises PropertyChanged when it differs from the old one.
        /// </summary>
        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
