/*
 * Appends timestamped, pipe-separated lines to App_Data/log.txt under the web application root;
 * both public writers funnel their fields into Append.
 */
using System;
using System.IO;
using System.Web;

namespace FT.GenericBL
{
    public static class ErrorLog
    {
        /// <summary>
        /// Serialises appends within this AppDomain so concurrent requests cannot interleave
        /// partial lines.
        /// </summary>
        private static readonly object fileLock = new object();

        public static void WriteLog(string page, string tag, string text)
        {
            Append(page, tag, text);
        }

        internal static void Append(params string[] fields)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " | " + string.Join(" | ", fields);
            lock (fileLock)
            {
                Directory.CreateDirectory(folder);
                // Carriage returns and newlines become spaces so each entry stays on one line; the
                // folder is created first if absent.
                File.AppendAllText(Path.Combine(folder, "log.txt"), line.Replace("\r", " ").Replace("\n", " ") + Environment.NewLine);
            }
        }
    }

    public static class LogWriter
    {
        public static void WriteLog(string page, string method, string text, string module)
        {
            ErrorLog.Append(page, method, text, module);
        }
    }
}
