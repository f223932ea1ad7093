namespace VideoVBOXSetup
{
    /// <summary>
    /// The look of the program's windows.
    /// </summary>
    internal static class Skin
    {
        /// <summary>
        /// Applies the skin. Only the default skin exists: App.xaml's resources with the English
        /// string dictionary merged in, which are in place before any window is made, so there is
        /// nothing to switch.
        /// </summary>
        internal static void Apply()
        {
        }
    }
}
