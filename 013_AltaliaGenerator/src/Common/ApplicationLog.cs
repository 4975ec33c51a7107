/*
 * Routes info, warning and error messages, with or without an exception, to one shared NLog logger
 * through static calls.
 */
using System;
using NLog;

namespace Altalia.Generator.Common
{
    public static class ApplicationLog
    {
        /// <summary>
        /// GetCurrentClassLogger names the logger after ApplicationLog, so all messages carry that
        /// name whatever class calls.
        /// </summary>
        public static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public static void Message(string text)
        {
            Logger.Info(text);
        }

        public static void Error(string text)
        {
            Logger.Error(text);
        }
        
        public static void Error(string message, Exception ex)
        {
            Logger.Error(ex, message);
        }

        public static void Warning(string text)
        {
            Logger.Warn(text);
        }
        public static void Warning(string message, Exception ex)
        {
            Logger.Warn(ex, message);
        }
    }
}
