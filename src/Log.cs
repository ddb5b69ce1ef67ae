using System;
using System.IO;

namespace SXLibrary
{
    /// <summary>
    /// Appends time-stamped lines to the day's log files in the Log folder beside the program:
    /// Info_, Error_ and GetKey_ followed by the date.
    /// </summary>
    public class Log
    {
        private static readonly object locker = new object();

        public static void WriteInfoLog(string message)
        {
            Write("Info", message);
        }

        public static void WriteErrorLog(string message)
        {
            Write("Error", message);
        }

        public static void WriteGetKeyLog(string message)
        {
            Write("GetKey", message);
        }

        private static void Write(string kind, string message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (locker)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, kind + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"), DateTime.Now.ToString("HH:mm:ss.fff") + " " + message + Environment.NewLine);
            }
        }
    }
}
