/*
 * Writes log files through NLog by switching the process-wide configuration between two file
 * setups. LogConfig installs a Trace-level setup once, guarded by ConfigLog. LogErrorConfig
 * installs an Error-level setup on every error call and clears that flag, so the next non-error
 * call reinstalls the Trace setup. Most public methods build a multi-line entry from the machine
 * name, caller, line number and message, then write it through the "Pacs Connection" or "LogError"
 * logger, with configuration and writes wrapped in empty catch blocks.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace TormeVia.SDK
{
    class Logging
    {
        /// <summary>
        /// True once LogConfig has installed the Trace setup; LogErrorConfig resets it, so the
        /// sequence Info, LogError, Info installs the Trace setup twice.
        /// </summary>
        static Boolean ConfigLog = false;
        private static void LogConfig()
        {
            try
            {
                if (!ConfigLog)
                {
                    var config = new LoggingConfiguration();

                    var logfile = new FileTarget();
                    // Puts each day in its own Log subfolder named by year, month and day digits,
                    // with one file per logger name, so the "Pacs Connection" logger writes "Pacs
                    // Connection.txt" there.
                    logfile.FileName = "${basedir}/Log/${date:format=yyyy}${date:format=MM}${date:format=dd}/${logger}.txt";
                    // The backslashes keep the colons inside the date format from being read as
                    // NLog option separators; fields are date-time to milliseconds, thread id,
                    // level and message, split by pipes.
                    logfile.Layout = "${date:format=dd/MM/yyyy HH\\:mm\\:ss\\.fff}|${threadid}|${level}|${message}";
                    // 5242880 bytes is 5 × 1024 × 1024, so a file is archived once it passes 5
                    // MiB.
                    logfile.ArchiveAboveSize = 5242880;
                    logfile.Encoding = System.Text.Encoding.UTF8;
                    config.AddTarget("file", logfile);
                    // The "*" pattern matches every logger name and Trace is the lowest level, so
                    // entries from both loggers reach the file.
                    config.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Trace, logfile));
                    NLog.LogManager.Configuration = config;
                    ConfigLog = true;
                }
            }
            catch { }
        }

        private static void LogErrorConfig()
        {
            try
            {
                var config = new LoggingConfiguration();

                var logfile = new FileTarget();
                // The date digits follow the logger name in one file directly under Log, giving
                // the "LogError" logger a new file each day.
                logfile.FileName = "${basedir}/Log/${logger}${date:format=yyyy}${date:format=MM}${date:format=dd}.txt";
                logfile.Layout = "${date:format=dd/MM/yyyy HH\\:mm\\:ss\\.fff}|${threadid}|${level}|${message}";
                logfile.ArchiveAboveSize = 1242880;
                logfile.Encoding = System.Text.Encoding.UTF8;
                config.AddTarget("file", logfile);
                // Only Error and Fatal pass this rule, so Info, Debug and Trace writes are dropped
                // until LogConfig runs again.
                config.LoggingRules.Add(new LoggingRule("*", NLog.LogLevel.Error, logfile));
                NLog.LogManager.Configuration = config;
                ConfigLog = false;
            }
            catch { }
        }

        private static Logger log = NLog.LogManager.GetLogger("Pacs Connection");
        private static Logger logError = NLog.LogManager.GetLogger("LogError");

        /// <summary>
        /// The entry starts with the machine name and adds one indented line per piece of context;
        /// null or DBNull objects are left out, and an empty function name skips its line.
        /// </summary>
        public static void Log(object obj, string s_Msg, string s_FunctionName, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            LogConfig();
            string sep = "  -";

            try
            {
                string s_debugMsg = "Computer: " + Environment.MachineName + Environment.NewLine;
                if (obj != null && obj != DBNull.Value)
                    s_debugMsg += sep + "Object: " + obj.ToString() + Environment.NewLine;
                if (!string.IsNullOrEmpty(caller))
                    s_debugMsg += sep + "Caller: " + caller + Environment.NewLine;
                if (s_FunctionName != "")
                    s_debugMsg += sep + "CallerMemberName:" + s_FunctionName + Environment.NewLine;

                s_debugMsg += sep + "CallerLineNumber: " + lineNumber + Environment.NewLine;
                s_debugMsg += sep + "Info: " + s_Msg + Environment.NewLine;
                log.Info(s_debugMsg);
            }
            catch { }
        }

        /// <summary>
        /// Unlike Log, the entry holds only the caller, line number and message, with no machine
        /// name or object text.
        /// </summary>
        public static void Info(object obj, string s_Msg, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null)
        {

            LogConfig();
            string sep = "  -";

            try
            {
                string s_debugMsg = "";

                if (!string.IsNullOrEmpty(caller))
                    s_debugMsg += sep + "Caller: " + caller + Environment.NewLine;

                s_debugMsg += sep + "CallerLineNumber: " + lineNumber + Environment.NewLine;
                s_debugMsg += sep + "Info: " + s_Msg + Environment.NewLine;
                log.Info(s_debugMsg);
            }
            catch { }
        }

        /// <summary>
        /// Passes on the line number and member name it captured, so the entry shows the original
        /// call site rather than this method.
        /// </summary>
        public static void Log(object obj, string s_Msg, [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            Logging.Log(obj, s_Msg, "", lineNumber, caller);
        }

        public static void LogError(object obj, string s_Msg, string s_FunctionName = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string caller = null)
        {
            LogErrorConfig();
            try
            {
                string sep = "  -";
                string s_debugMsg = "Computer: " + Environment.MachineName + Environment.NewLine;
                if (obj != null && obj != DBNull.Value)
                    s_debugMsg += sep + "Object: " + obj.ToString() + Environment.NewLine;

                if (!string.IsNullOrEmpty(caller))
                    s_debugMsg += sep + "Caller: " + caller + Environment.NewLine;
                if (s_FunctionName != "")
                    s_debugMsg += sep + "CallerMemberName:" + s_FunctionName + Environment.NewLine;

                // Only an Exception passed as obj adds its inner exception; the overloads below
                // pass strings here, so this branch runs only on direct calls.
                if (obj is Exception)
                {
                    Exception Err = obj as Exception;
                    if (Err.InnerException != null)
                    {
                        s_debugMsg += sep + " Error: " + Err.InnerException.ToString();
                    }
                }

                s_debugMsg += sep + "CallerLineNumber: " + lineNumber + Environment.NewLine;

                s_debugMsg += sep + "Error: " + s_Msg + Environment.NewLine;
                logError.Error(s_debugMsg);
            }
            catch { }
        }

        public static void LogError(Object obj, Exception ex,
                                      [CallerLineNumber] int lineNumber = 0,
                                       [CallerMemberName] string caller = null)
        {
            // The exception text goes in as the object and inside the message, so the entry
            // repeats it on its Object and Error lines.
            LogError(ex.ToString(), ex.ToString() + "\n" + ex.StackTrace, "", lineNumber, caller);
        }

        public static void LogError(Exception ex, string s_Msg, string s_FunctionName,
                                    [CallerLineNumber] int lineNumber = 0,
                                    [CallerMemberName] string caller = null)
        {
            // With a string first, this resolves to the object-based overload, so the message
            // appears on the Object line and ahead of the exception text.
            LogError(s_Msg, s_Msg + "\n" + ex.ToString() + "\n" + ex.StackTrace, "", lineNumber, caller);
        }

        public static void LogError(Exception ex,
                                    [CallerLineNumber] int lineNumber = 0,
                                    [CallerMemberName] string caller = null)
        {
            // Exception is more specific than object, so this resolves to the overload taking an
            // Exception, message and function name.
            LogError(ex, ex.ToString(), "", lineNumber, caller);
        }

        public static void LogError(Exception ex, string s_Msg,
                                     [CallerLineNumber] int lineNumber = 0,
                                     [CallerMemberName] string caller = null)
        {
            LogError(ex, s_Msg, "", lineNumber, caller);
        }

        public static void Debug(string msg)
        {
            LogConfig();
            try { log.Debug(msg); } catch { }
        }

        internal static void Trace(string msg)
        {
            LogConfig();
            try { log.Trace(msg); } catch { }
        }

        /// <summary>
        /// Writes through the "Pacs Connection" logger, not "LogError", so these entries land in
        /// that logger's file.
        /// </summary>
        internal static void Error(Exception ex, string msg = null)
        {
            LogConfig();
            try { log.Error(ex, msg); } catch { }
        }

        internal static void Error(string msg)
        {
            LogConfig();
            try { log.Error(msg); } catch { }
        }
    }
}
