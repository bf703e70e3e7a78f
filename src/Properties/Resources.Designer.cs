namespace RealmMgmtManaged.Properties
{
    /// <summary>
    /// Strings of Resources.resx
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("RealmMgmtManaged.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static string ConfigurableTopBannerText
        {
            get { return ResourceManager.GetString("ConfigurableTopBannerText"); }
        }

        internal static string ConfigurableSetKBUserText
        {
            get { return ResourceManager.GetString("ConfigurableSetKBUserText"); }
        }

        internal static string ConfigurableSetKBUserTextURL
        {
            get { return ResourceManager.GetString("ConfigurableSetKBUserTextURL"); }
        }
    }
}
