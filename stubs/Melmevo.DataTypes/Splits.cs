// Stand-in for the maker's Melmevo.DataTypes library: only the members VideoVBOX Setup calls, written from its callers.
using System.Collections.ObjectModel;

namespace Melmevo.DataTypes
{
    /// <summary>
    /// The kind of a lap timing gate. Start and Finish keep those names because the start finish
    /// database is read by comparing its element names with Start.ToString() and Finish.ToString().
    /// </summary>
    public enum splitType
    {
        /// <summary>The start finish line (".SPL" section "[Start finish", LAPTIMING.CFG "[startline]").</summary>
        Start,
        /// <summary>A separate finish line (".SPL" "[finish", LAPTIMING.CFG "[finishline]").</summary>
        Finish,
        /// <summary>A split gate (".SPL" "[split n", LAPTIMING.CFG "[splitn]").</summary>
        Split,
        Straight,
        Corner,
        Sector,
        FixedTimeDefaultTextname,
        FixedTimeSpecificTextname
    }

    /// <summary>
    /// One lap timing gate: a type, a name and two points, the gate position and the position
    /// behind it ("Minus10", the database's old lat/long) that gives the direction of travel.
    /// </summary>
    public class splitPositionInformation
    {
        /// <summary>
        /// Makes a gate from its type, name and the two points in minutes of arc.
        /// </summary>
        public splitPositionInformation(splitType type, string name, longitude x, latitude y, longitude xMinus10, latitude yMinus10)
        {
            Type = type;
            Name = name;
            X_Longitude = x;
            Y_Latitude = y;
            X_LongitudeMinus10 = xMinus10;
            Y_LatitudeMinus10 = yMinus10;
        }

        /// <summary>Gets the kind of gate.</summary>
        public splitType Type { get; }

        /// <summary>Gets the gate's name, empty when it has none.</summary>
        public string Name { get; }

        /// <summary>Gets the gate's longitude.</summary>
        public longitude X_Longitude { get; }

        /// <summary>Gets the gate's latitude.</summary>
        public latitude Y_Latitude { get; }

        /// <summary>Gets the longitude of the point behind the gate.</summary>
        public longitude X_LongitudeMinus10 { get; }

        /// <summary>Gets the latitude of the point behind the gate.</summary>
        public latitude Y_LatitudeMinus10 { get; }
    }

    /// <summary>
    /// The start finish line and splits of a scene, in order.
    /// </summary>
    public class Splits : ObservableCollection<splitPositionInformation>
    {
    }
}
