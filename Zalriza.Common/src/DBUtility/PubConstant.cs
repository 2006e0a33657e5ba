using System.Configuration;

namespace Zalriza.DBUtility
{
    public class PubConstant
    {
        /// <summary>
        /// The appSettings value of the program's .config file, or null.
        /// </summary>
        public static string GetConfigValue(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}
