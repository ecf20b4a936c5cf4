/*
 * Supplies NLog loggers to the rest of the app. When no NLog configuration is loaded, it installs
 * one that writes to a rolling file under the common log folder; an existing configuration is left
 * as it is. The static default logger and the named or typed loggers all fall back to NLog's null
 * logger, which discards messages, when configuration fails.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.IO;

namespace Pridabex.Biz.Logging
{

    public class NLogLogger
    {

        private static NLog.Logger _logger;

        /// <summary>
        /// Runs once, before the first use of Log or of any other static member, so Log is set
        /// before anyone reads it.
        /// </summary>
        static NLogLogger()
        {
            try
            {
                if (LogManager.Configuration == null)
                    ConfigureLogger();
                _logger = LogManager.GetCurrentClassLogger();

            }
            catch (NLogConfigurationException)
            {
                // A null logger keeps callers from failing on logging setup errors; their messages
                // are dropped instead.
                _logger = LogManager.CreateNullLogger();
            }
            catch (TypeInitializationException)
            {
                _logger = LogManager.CreateNullLogger();
            }

        }

        public static NLog.Logger Log
        {
            get { return _logger; }
        }

        public static NLog.Logger GetLogger(String name)
        {
            try
            {
                // Checked on every call, so a configuration that has been cleared is rebuilt here.
                if (LogManager.Configuration == null)
                    ConfigureLogger();
                return LogManager.GetLogger(name);
            }
            catch (NLogConfigurationException)
            {
                return LogManager.CreateNullLogger();
            }
            catch (TypeInitializationException)
            {
                return LogManager.CreateNullLogger();
            }
        }

        public static NLog.Logger GetLogger(System.Type type)
        {
            try
            {
                if (LogManager.Configuration == null)
                    ConfigureLogger();
                return LogManager.GetCurrentClassLogger(type);
            }
            catch (NLogConfigurationException)
            {
                return LogManager.CreateNullLogger();
            }
            catch (TypeInitializationException)
            {
                return LogManager.CreateNullLogger();
            }
        }

        private static void ConfigureLogger()
        {
            var config = new LoggingConfiguration();
            var target = new FileTarget();
            config.AddTarget("file", target);
            string logPath = GetLogAppDataPath();
            target.FileName = Path.Combine(logPath, "Pridabex.log");
            // Once the current file passes 10240 bytes it is rolled to numbered archives such as
            // Pridabex.00001.txt.
            target.ArchiveFileName = Path.Combine(logPath, "Pridabex.{#####}.txt");
            target.ArchiveAboveSize = 10240;
            target.ArchiveNumbering = ArchiveNumberingMode.Sequence;
            target.ConcurrentWrites = true;
            // The file is reopened for each write, which together with ConcurrentWrites lets
            // several processes share it.
            target.KeepFileOpen = false;
            target.Layout = "${longdate} | ${logger} | ${level} | ${message} ${onexception:| EXCEPTION:${exception:format=ToString,StackTrace:innerFormat=ToString}}";
            // The rule's minimum level is Fatal, so this configuration writes only Fatal events
            // from any logger name, and Error calls produce nothing in the file.
            var rule = new LoggingRule("*", NLog.LogLevel.Fatal, target);
            config.LoggingRules.Add(rule);
            LogManager.Configuration = config;
        }


        private static String GetLogAppDataPath()
        {
            String appPath = ixsaNex.Pridabex.Biz.Consts.COMMON_LOG_APP_DATA;

            // Creates the folder, including any missing parent folders, before NLog writes to it.
            if (!Directory.Exists(appPath))
                Directory.CreateDirectory(appPath);

            return appPath;
        }
    }


    public static class NLogSources
    {
        public static string Facebook = "Facebook";
        public static string Twitter = "Twitter";
        public static string TicketPago = "TicketPago";
        public static string PagoCliente = "PagoCliente";
        public static String ForeCast = "ForeCast";
        public static String Report = "Report";


    }
}
