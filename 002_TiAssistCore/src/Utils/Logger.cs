/*
 * Sends messages, with or without an exception, to one shared log4net logger at the matching
 * level.
 */
using System;
using log4net;

namespace TiAssist.Core.Utils
{
    /// <summary>
    /// Logging of both parts; the program configures log4net from its App.config.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// The logger is named after Logger itself, so every entry carries that name rather than
        /// the name of the class that called it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Logger));

        public static void Debug(object message)
        {
            log.Debug(message);
        }

        public static void Info(object message)
        {
            log.Info(message);
        }

        public static void Error(object message)
        {
            log.Error(message);
        }

        public static void Error(object message, Exception exception)
        {
            log.Error(message, exception);
        }
    }
}
