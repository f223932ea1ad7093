namespace Melmevo.AssemblyInformation
{
    /// <summary>
    /// The words that AssemblyInformation.Version puts before the version and the build numbers.
    /// </summary>
    internal static class Resources
    {
        internal static string Version { get { return "Version"; } }

        internal static string Build { get { return "Build"; } }
    }
}
