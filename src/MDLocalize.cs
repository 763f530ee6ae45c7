using System.Globalization;
using System.Resources;

namespace zeus
{
    /// <summary>
    /// The program's texts, from the string resource MDLocalize.resx, in the user's UI language.
    /// </summary>
    public static class MDLocalize
    {
        private static ResourceManager resourceManager;

        /// <summary>
        /// Loads the strings; false when they can't be loaded.
        /// </summary>
        public static bool InitUICulture()
        {
            try
            {
                resourceManager = new ResourceManager(typeof(MDLocalize));
                return resourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true) != null;
            }
            catch (MissingManifestResourceException)
            {
                resourceManager = null;
                return false;
            }
        }

        public static string GetString(string key)
        {
            if (resourceManager == null && !InitUICulture())
            {
                return key;
            }
            return resourceManager.GetString(key);
        }
    }
}
