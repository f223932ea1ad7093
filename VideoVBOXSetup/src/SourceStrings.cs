using System.Collections.ObjectModel;

namespace VideoVBOXSetup
{
    /// <summary>
    /// The GPS channel names an element can show.
    /// </summary>
    public class GPSSourceStrings : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The lap timing channel names an element can show.
    /// </summary>
    public class LapTimingSourceStrings : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The predictive lap timing channel names an element can show.
    /// </summary>
    public class PredictiveLapTimingSourceStrings : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The drift box channel names an element can show.
    /// </summary>
    public class DriftBoxSourceStrings : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The names of the unit's own maths channels an element can show.
    /// </summary>
    public class VBoxHDMathsChannelSourceStrings : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The system information channel names an element can show.
    /// </summary>
    public class SysInfoSourceStrings : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The heart and body monitor channel names an element can show.
    /// </summary>
    public class Zephyr3DataSources : ObservableCollection<string>
    {
    }

    /// <summary>
    /// The user channel names an element can show.
    /// </summary>
    public class UserSourceStrings : ObservableCollection<string>
    {
    }
}
