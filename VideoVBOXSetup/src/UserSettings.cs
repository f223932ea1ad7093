using System.Collections.Generic;
using System.Configuration;
using System.Windows;

namespace VideoVBOXSetup
{
    /// <summary>
    /// The user's preferences, kept in the user's user.config: window place and size, panel
    /// sizes, grid, video, audio, colours, language, serial port and registration.
    /// </summary>
    public sealed class UserSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Gets or sets whether the settings of an earlier version are still to be taken over.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CallUpgrade
        {
            get { return (bool)this["CallUpgrade"]; }
            set { this["CallUpgrade"] = value; }
        }

        /// <summary>
        /// Gets or sets the culture name the user chose; empty to follow Windows.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Language
        {
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        /// <summary>
        /// Gets or sets whether this copy is registered.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsRegistered
        {
            get { return (bool)this["IsRegistered"]; }
            set { this["IsRegistered"] = value; }
        }

        /// <summary>
        /// Gets or sets the left of the main window; NaN when not yet placed.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("NaN")]
        public double Left
        {
            get { return (double)this["Left"]; }
            set { this["Left"] = value; }
        }

        /// <summary>
        /// Gets or sets the top of the main window; NaN when not yet placed.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("NaN")]
        public double Top
        {
            get { return (double)this["Top"]; }
            set { this["Top"] = value; }
        }

        /// <summary>
        /// Gets or sets the width of the main window.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1024")]
        public double Width
        {
            get { return (double)this["Width"]; }
            set { this["Width"] = value; }
        }

        /// <summary>
        /// Gets or sets the height of the main window.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("768")]
        public double Height
        {
            get { return (double)this["Height"]; }
            set { this["Height"] = value; }
        }

        /// <summary>
        /// Gets or sets the state of the main window.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public WindowState WindowState
        {
            get { return (WindowState)this["WindowState"]; }
            set { this["WindowState"] = value; }
        }

        /// <summary>
        /// Gets or sets the width of the scene column.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("*")]
        public GridLength MainWindowColumnSize
        {
            get { return (GridLength)this["MainWindowColumnSize"]; }
            set { this["MainWindowColumnSize"] = value; }
        }

        /// <summary>
        /// Gets or sets the height of the scene list row of the Scenes tab.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Auto")]
        public GridLength SceneSelectionRowHeight
        {
            get { return (GridLength)this["SceneSelectionRowHeight"]; }
            set { this["SceneSelectionRowHeight"] = value; }
        }

        /// <summary>
        /// Gets or sets the height of the element list row of the Elements tab.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Auto")]
        public GridLength ElementSelectionRowHeight
        {
            get { return (GridLength)this["ElementSelectionRowHeight"]; }
            set { this["ElementSelectionRowHeight"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the grid is shown over the scene.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowGrid
        {
            get { return (bool)this["ShowGrid"]; }
            set { this["ShowGrid"] = value; }
        }

        /// <summary>
        /// Gets or sets the spacing of the grid in pixels.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public uint GridSpacing
        {
            get { return (uint)this["GridSpacing"]; }
            set { this["GridSpacing"] = value; }
        }

        /// <summary>
        /// Gets or sets the database of signals offered first.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string DefaultVideoVBOXDataBase
        {
            get { return (string)this["DefaultVideoVBOXDataBase"]; }
            set { this["DefaultVideoVBOXDataBase"] = value; }
        }

        /// <summary>
        /// Gets or sets the video format of a new scene.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("PAL")]
        public videoFormat VideoFormat
        {
            get { return (videoFormat)this["VideoFormat"]; }
            set { this["VideoFormat"] = value; }
        }

        /// <summary>
        /// Gets or sets the video quality of a new scene.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("High")]
        public videoQuality VideoQuality
        {
            get { return (videoQuality)this["VideoQuality"]; }
            set { this["VideoQuality"] = value; }
        }

        /// <summary>
        /// Gets or sets whether the video filter is on.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool VideoFilter
        {
            get { return (bool)this["VideoFilter"]; }
            set { this["VideoFilter"] = value; }
        }

        /// <summary>
        /// Gets or sets the colours kept in the colour dialogs; null until the user keeps one.
        /// </summary>
        [UserScopedSetting]
        public List<int> CustomColours
        {
            get { return (List<int>)this["CustomColours"]; }
            set { this["CustomColours"] = value; }
        }

        /// <summary>
        /// Gets or sets the audio channels of a new scene.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Stereo")]
        public audioChannels AudioChannels
        {
            get { return (audioChannels)this["AudioChannels"]; }
            set { this["AudioChannels"] = value; }
        }

        /// <summary>
        /// Gets or sets the serial port the unit was last found on.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SelectedCOMPort
        {
            get { return (string)this["SelectedCOMPort"]; }
            set { this["SelectedCOMPort"] = value; }
        }
    }
}
