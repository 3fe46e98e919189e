/*
 * Creates Logger instances named after a type or a string, defaulting to level Error. Each logger
 * is handed one of two shared static appenders, chosen by UnityLogging at creation time. Because
 * the logger keeps its appender in a readonly field, changing the flag later affects only loggers
 * created afterwards.
 */
using System;

namespace TalreLin.Algebra.Utilities.Log
{
    public class LogManager
    {
        public static bool UnityLogging = true;

        private static Appender Unity = new UnityAppender();

        private static Appender Console = new ConsoleAppender();

        /// <summary>
        /// Uses the type's short Name, without its namespace.
        /// </summary>
        public static Logger getLogger(Type _Class, Level _Level = Level.Error)
        {
            return new Logger(_Class.Name, GetAppender(), _Level);
        }

        public static Logger getLogger(String _Name, Level _Level = Level.Error)
        {
            return new Logger(_Name, GetAppender(), _Level);
        }

        private static TalreLin.Algebra.Utilities.Log.Appender GetAppender()
        {
            if (UnityLogging)
            {
                return LogManager.Unity;
            }
            else
            {
                return LogManager.Console;
            }
        }
    }
}
