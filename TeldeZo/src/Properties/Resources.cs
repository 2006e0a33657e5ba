/*
 * Gives lazy access to the embedded resources named TeldeZo.Properties.Resources in this assembly,
 * with an optional culture for lookups.
 */
namespace TeldeZo.Properties
{
    /// <summary>
    /// 模板图片资源（Resources.resx），按模板中的图片名查找
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                // Created on first use and kept, so later reads return the same manager.
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("TeldeZo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Null by default, in which case ResourceManager lookups use the current UI culture.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }
    }
}
