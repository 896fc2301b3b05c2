/*
 * Exposes two appSettings entries as read-only properties, reading configuration on every access;
 * a missing key yields null.
 */
using System.Configuration;

namespace FT
{
    public static class ConfigManager
    {
        public static string WAVE_API_KEY
        {
            get { return ConfigurationManager.AppSettings["WAVE_API_KEY"]; }
        }

        public static string DB_SERVERS
        {
            get { return ConfigurationManager.AppSettings["DB_SERVERS"]; }
        }
    }
}
