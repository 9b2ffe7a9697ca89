using System;
using Seltator.Properties;

namespace Seltator
{
    /// <summary>
    /// A login to the LCA service: the key it gave and when that key runs out.
    /// </summary>
    public class User
    {
        /// <summary>
        /// The login saved in the user settings.
        /// </summary>
        public User() : this(Settings.Default.key, Settings.Default.expired)
        {
        }

        public User(string key, DateTime expiredDateTime)
        {
            Key = key;
            ExpiredDateTime = expiredDateTime;
        }

        public string Key { get; set; }
        public DateTime ExpiredDateTime { get; set; }

        /// <summary>
        /// Stores this login in the user settings, so a later start finds it.
        /// </summary>
        public void Save()
        {
            Settings.Default.key = Key;
            Settings.Default.expired = ExpiredDateTime;
            Settings.Default.Save();
        }
    }
}
