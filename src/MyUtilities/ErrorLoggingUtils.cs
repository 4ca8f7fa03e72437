using System;
using System.IO;

namespace MyUtilities
{
    /// <summary>
    /// Appends errors to a log file in the working directory.
    /// </summary>
    public class ErrorLoggingUtils
    {
        private const string LogFileName = "error.log";

        public static void writeToLogFile(string message)
        {
            File.AppendAllText(LogFileName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
