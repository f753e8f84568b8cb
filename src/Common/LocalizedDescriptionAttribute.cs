/*
 * A description read from a resource class in the current UI culture.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace Common.Utilities
{
    [AttributeUsage(AttributeTargets.Field)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resourceManager;

        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resourceKey = resourceKey;
            // resourceType must expose a public static ResourceManager property, as generated
            // resource classes do; it is fetched only once here.
            _resourceManager = (ResourceManager)resourceType.GetProperty("ResourceManager").GetValue(null, null);
        }

        public override string Description
        {
            get
            {
                // The text is looked up on every read in the current UI culture, so it follows a
                // culture switch; a key with no resource entry shows as the key itself.
                return _resourceManager.GetString(_resourceKey) ?? _resourceKey;
            }
        }
    }
}
