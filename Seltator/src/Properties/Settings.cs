using System;
using System.Configuration;

namespace Seltator.Properties
{
    /// <summary>
    /// User settings: the saved login and the address of the LCA service.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string key
        {
            get { return (string)this["key"]; }
            set { this["key"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0001-01-01T00:00:00")]
        public DateTime expired
        {
            get { return (DateTime)this["expired"]; }
            set { this["expired"] = value; }
        }

        /// <summary>
        /// Application scoped, so saving the login never stores it.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost:8085/")]
        public string ServiceUrl
        {
            get { return (string)this["ServiceUrl"]; }
        }
    }
}
