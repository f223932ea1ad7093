using System;
using System.Reflection;
using System.IO;

namespace Melmevo.AssemblyInformation
{
    public static class AssemblyInformation
    {
        public static string Title
        {
            get
            {
                object[] AssemblyTitleAttributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // A missing attribute and an empty title both lead to the file-name fallback
                // below.
                if (AssemblyTitleAttributes.Length > 0)
                {
                    AssemblyTitleAttribute TitleAttribute = (AssemblyTitleAttribute)AssemblyTitleAttributes[0];
                    if (TitleAttribute.Title != "")
                    {
                        return TitleAttribute.Title;
                    }
                }
                // Only the last segment of the CodeBase location is kept, without its extension,
                // so a CodeBase ending in "/Tools.exe" gives "Tools".
                return Path.GetFileNameWithoutExtension(Assembly.GetCallingAssembly().CodeBase);
            }
        }

        public static string Product
        {
            get
            {
                object[] AssemblyProductAttributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);

                if (AssemblyProductAttributes.Length == 0)
                {
                    return "";
                }

                return ((AssemblyProductAttribute)AssemblyProductAttributes[0]).Product;
            }
        }

        public static string Version
        {
            get
            {
                Version ApplicationVersion = Assembly.GetCallingAssembly().GetName().Version;
                // Major and minor are padded to three digits and build to four, so version 1.2.35
                // gives the Resources.Version text, "001.002", the Resources.Build text and
                // "0035", joined by spaces; the revision is left to Revision.
                return Resources.Version + " " + ApplicationVersion.Major.ToString("000") + "." + ApplicationVersion.Minor.ToString("000") + " " + Resources.Build + " " + ApplicationVersion.Build.ToString("0000");
            }
        }

        public static int Revision
        {
            get
            {
                Version ApplicationVersion = Assembly.GetCallingAssembly().GetName().Version;
                return ApplicationVersion.Revision;
            }
        }

        public static string Company
        {
            get
            {
                object[] AssemblyCompanyAttributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);

                if (AssemblyCompanyAttributes.Length == 0)
                {
                    return "";
                }

                return ((AssemblyCompanyAttribute)AssemblyCompanyAttributes[0]).Company;
            }
        }

        public static string CopyRightInformation
        {
            get
            {
                object[] AssemblyCopyrightAttributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);

                if (AssemblyCopyrightAttributes.Length == 0)
                {
                    return "";
                }

                return ((AssemblyCopyrightAttribute)AssemblyCopyrightAttributes[0]).Copyright;
            }
        }
    }
}
