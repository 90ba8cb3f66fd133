using System;
using System.IO;

namespace LoggerdotNET
{
    /// <summary>
    /// Appends time-stamped lines to one log file. Logging never throws: a line that can't be
    /// written is dropped.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Keeps lines from different threads whole.
        /// </summary>
        private static readonly object sync = new object();

        /// <summary>
        /// Nix_Log.txt in the program's own folder until SetFileStoreLogPath names another file.
        /// </summary>
        private static string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Nix_Log.txt");

        /// <summary>
        /// Makes the given file the log file.
        /// </summary>
        /// <param name="path">The log file's path.</param>
        public static void SetFileStoreLogPath(string path)
        {
            logPath = path;
        }

        /// <summary>
        /// Appends the message to the log file behind the time.
        /// </summary>
        /// <param name="message">The message which should be logged.</param>
        public static void LogMessage(string message)
        {
            try
            {
                lock (sync)
                {
                    File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs the exception's text, with its stack trace and inner exceptions.
        /// </summary>
        /// <param name="e">The Exception which should be logged.</param>
        public static void LogException(Exception e)
        {
            LogMessage(Convert.ToString(e));
        }
    }
}
