/*
 * Sets up NLog once, on first use, to write Error-level and higher messages to a text file. It
 * also offers an error writer that can show the user a message box before logging. The single
 * instance is created lazily through CurrentLog, and its constructor replaces the whole NLog
 * configuration. Each logged error holds the exception message plus any inner exception message
 * and help link.
 */
using FentaVikResources.Properties;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace CynoNo.Helpers
{
    public class LogHelper
    {
        private const string Split = "------------------------------------------------------------------------------------------------------------";

        private static LogHelper _logHelper;

        /// <summary>
        /// Fetched anew on every access rather than cached in a field.
        /// </summary>
        private static Logger Logger
        {
            get { return LogManager.GetCurrentClassLogger(); }
        }

        private const string ErrorLogFileName = "ErrorLogFile.txt";
        private const string InfoLogFileName = "InfoLogFile.txt";
        private const string NewLine = "\r\n";

        private LogHelper()
        {
            var config = new LoggingConfiguration();
            // Each entry records the date, message and stack trace, then a dashed divider line.
            // The file name is joined to the logs path with no separator added.
            var fileTarget = new FileTarget()
            {
                FileName = ConfigHelper.LogsPath + ErrorLogFileName,
                Layout = "${date}: ${message} " + "Stacktrace: ${stacktrace}" + NewLine + Split + NewLine,
            };
            config.AddTarget("errorFile", fileTarget);

            // Only Error level and above, from any logger name, reach the file. Lower levels, such
            // as those from WriteInfo, have no target in this configuration.
            var errorRule = new LoggingRule("*", LogLevel.Error, fileTarget);
            config.LoggingRules.Add(errorRule);

            LogManager.Configuration = config;
        }

        private static LogHelper Get()
        {
            // Created on the first call and reused afterwards, so the NLog configuration is set
            // only once.
            if (_logHelper == null)
                _logHelper = new LogHelper();

            return _logHelper;
        }

        public static LogHelper CurrentLog => Get();

        public void WriteError(Exception ex, bool isShowMessage = false)
        {
            if (isShowMessage)
            {
                var message = new StringBuilder();

                // Only the listed connection-type statuses get the resource connection error. Any
                // other status leaves the message empty and falls through to the exception text.
                if (ex is WebException webException)
                {
                    switch (webException.Status)
                    {
                        case WebExceptionStatus.NameResolutionFailure:
                        case WebExceptionStatus.ConnectFailure:
                        case WebExceptionStatus.Timeout:
                        case WebExceptionStatus.ConnectionClosed:
                        case WebExceptionStatus.ProxyNameResolutionFailure:
                            message.Append(Resources.ConnectionError);
                            break;
                    }
                }

                if (message.Length == 0)
                {
                    message.AppendLine(ex.Message);

                    if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                        message.AppendLine(NewLine + ex.InnerException.Message);

                    if (!string.IsNullOrEmpty(ex.HelpLink))
                        message.AppendLine(NewLine + ex.HelpLink);
                }

                MessageBox.Show(message.ToString(), Resources.ApplicationName, MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }

            // The log entry is built whether or not a message box was shown.
            var logMessage = new StringBuilder();

            logMessage.AppendLine(ex.Message);

            if (ex.InnerException != null && !string.IsNullOrEmpty(ex.InnerException.Message))
                logMessage.AppendLine("\r\nInner Exception: " + ex.InnerException.Message);

            if (!string.IsNullOrEmpty(ex.HelpLink))
                logMessage.AppendLine("\r\nHelp Link: " + ex.HelpLink);

            Logger.Error(logMessage.ToString());
        }

        public void WriteInfo(string message = "")
        {
            Logger.Info(message);
        }
    }
}
