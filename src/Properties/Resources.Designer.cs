namespace FentaVikResources.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly-typed access to the strings in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("FentaVikResources.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string ApplicationName
        {
            get { return ResourceManager.GetString("ApplicationName", Culture); }
        }

        internal static string ConnectionError
        {
            get { return ResourceManager.GetString("ConnectionError", Culture); }
        }

        internal static string NotReadInfo
        {
            get { return ResourceManager.GetString("NotReadInfo", Culture); }
        }

        internal static string NotReadInfoCaption
        {
            get { return ResourceManager.GetString("NotReadInfoCaption", Culture); }
        }
    }
}
