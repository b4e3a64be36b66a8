/*
 * Provides a string formatting extension and one shared logger. Each log call builds a timestamped
 * line tagged with its level and sends it to the debug output, to a file in isolated storage
 * opened for appending, or to both, as the LogTo flags decide. The flags default to the console
 * only. Writing and reading both lock the instance, and reading closes the write stream first so
 * the file can be reopened; the next write then reopens it for appending. EmailLog opens the
 * phone's email composer with the log text as the body.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;

namespace WP7Utils
{
    public static class WP7Extensions
    {
        public static string With(this string source, params object[] args)
        {
            // "{0}-{1}".With(1, 2) gives "1-2"; malformed placeholders throw FormatException.
            return string.Format(source, args);
        }
    }

    public class Log
    {
        private const string LogFileName = "application.log";
        public const string SupportEmail = "support@stickynotes.example";

        public enum LogLevel
        {
            Trace = 0, Info = 1, Error = 2,
        }

        /// <summary>
        /// Flags, so File | Console (3) writes to both targets.
        /// </summary>
        [Flags]
        public enum To
        {
            None = 0,
            File = 1,
            Console = 2
        };
        private To logTo = To.Console;
        public To LogTo
        {
            get { return logTo; } set { logTo = value; }
        }

        private IsolatedStorageFile logFile;
        private IsolatedStorageFileStream logStream;

        /// <summary>
        /// The one Log, so LogTo and the open log stream are shared by every call.
        /// </summary>
        private static readonly Log instance = new Log();
        public static Log GetInstance() { return instance; }
        
        /// <summary>
        /// After Close, the next file write opens a fresh stream in Append mode.
        /// </summary>
        public void Close()
        {
            if (logStream != null)
            {
                logStream.Close();
            }
            logFile = null; logStream = null;
        }
        
        public static void LogTrace(string msg)
        {
            GetInstance().LogString(LogLevel.Trace, msg);
        }

        public static void LogError(string msg)
        {
            GetInstance().LogString(LogLevel.Error, msg);
        }

        public static void LogException(Exception e)
        {
            // Logs only the message and stack trace; inner exceptions are not included.
            Log.LogError(e.Message + " " + e.StackTrace);
        }
        
        private string GetLogContents()
        {
            lock (this)
            {
                try
                {
                    // The shared write stream is closed first so the file can be opened for
                    // reading here.
                    Close();
                    var logFile = IsolatedStorageFile.GetUserStoreForApplication();
                    using (var logStream = logFile.OpenFile(LogFileName, System.IO.FileMode.Open))
                    {
                        var reader = new System.IO.StreamReader(logStream);
                        return reader.ReadToEnd();
                    }
                }
                catch (Exception)
                { }
                // Returns null on any failure, including a missing log file.
                return null;
            }
        }

        public void EmailLog()
        {
            var task = new EmailComposeTask
            {
                To = SupportEmail,
                Subject = LogFileName,
                Body = GetLogContents() ?? ""
            };
            task.Show();
        }
        
        /// <summary>
        /// Writes one line to each target in LogTo; the file is opened for appending on first use.
        /// </summary>
        private void LogString(LogLevel level, string msg)
        {
            lock (this)
            {
                string line = "{0} {1}: {2}".With(DateTime.Now, level, msg);
                if ((LogTo & To.Console) == To.Console)
                {
                    System.Diagnostics.Debug.WriteLine(line);
                }
                if ((LogTo & To.File) == To.File)
                {
                    if (logStream == null)
                    {
                        logFile = IsolatedStorageFile.GetUserStoreForApplication();
                        logStream = logFile.OpenFile(LogFileName, System.IO.FileMode.Append);
                    }
                    // A new StreamWriter is created for each line and flushed but not disposed,
                    // since disposing it would also close the shared logStream.
                    var writer = new System.IO.StreamWriter(logStream);
                    writer.WriteLine(line);
                    writer.Flush();
                }
            }
        }
    }
}
