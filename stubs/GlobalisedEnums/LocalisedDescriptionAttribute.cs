// Stand-in for the maker's "Globalised Enums" library: only the members VideoVBOX Setup calls, written from its callers.
using System;

// In namespace Melmevo.DataTypes because that is where its one user, ClassUserSettings.cs, sees it
// (it imports Melmevo.DataTypes and Melmevo.Maths, not the enum namespaces).
namespace Melmevo.DataTypes
{
    /// <summary>
    /// Names the display text of an enum member as a key of a resource class, e.g.
    /// [LocalisedDescription("Video_Dual", ResourceType = typeof(VideoSettingResources))].
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalisedDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Takes the resource key.
        /// </summary>
        public LocalisedDescriptionAttribute(string key)
        {
            Key = key;
        }

        /// <summary>
        /// Gets the resource key.
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets or sets the resource class that holds the key.
        /// </summary>
        public Type ResourceType { get; set; }
    }
}
