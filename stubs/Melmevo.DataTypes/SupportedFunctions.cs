// Stand-in for the maker's Melmevo.DataTypes library: only the members VideoVBOX Setup calls, written from its callers.
namespace Melmevo.Core
{
    /// <summary>
    /// Ids of the functions a permission file can unlock; App.SupportedFunctions holds the ids that
    /// a verified permission file grants (none without one).
    /// </summary>
    public enum SupportedFunctions
    {
        /// <summary>Logging the RL satellites (LogOptionsModel.LogRlSats).</summary>
        RLSatellites
    }
}
