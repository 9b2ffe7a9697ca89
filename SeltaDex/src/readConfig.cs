using System.Reflection;
using System.Configuration;
using System.IO;

namespace SeltaDex
{
    public static class readConfig
    {
        /// <summary>
        /// Reads an appSettings value from seltadex.config next to this assembly. The file is
        /// reopened on every call. A missing file, a missing key or any other error gives "".
        /// </summary>
        public static string getConfigByKey(string key)
        {
            try
            {
                string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string file = path + "\\seltadex.config";
                ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
                configMap.ExeConfigFilename = file;
                System.Configuration.Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
                return config.AppSettings.Settings[key].Value;

            }
            catch
            {
                return "";
            }
        }
    }
}
