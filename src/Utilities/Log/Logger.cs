/*
 * Filters messages against a per-logger threshold and formats them with String.Format. It adds a
 * timestamp, level tag and logger name, then passes the finished line to the appender fixed at
 * construction. Each public method compares levels before any formatting, so a suppressed call
 * never builds a string.
 */
using System;

namespace TalreLin.Algebra.Utilities.Log
{
    public class Logger
    {
        readonly Appender m_Appender;

        readonly String m_Name;

        /// <summary>
        /// A message is emitted only when this value is at or below the calling method's level in
        /// Level's ordering. SetLevel can change it at any time.
        /// </summary>
        Level m_Level;

        internal Logger(String _Name, Appender _Appender, Level _Level)
        {
            this.m_Name = _Name;
            this.m_Appender = _Appender;
            this.m_Level = _Level;
        }

        public void SetLevel(Level _Level)
        {
            this.m_Level = _Level;
        }

        public void Debug(String _Format, params object[] _Args)
        {
            if (this.m_Level <= Level.Debug)
            {
                this.Log("DEBUG", _Format, _Args);
            }
        }

        public void Info(String _Format, params object[] _Args)
        {
            if (this.m_Level <= Level.Info)
            {
                this.Log("INFO", _Format, _Args);
            }
        }

        public void Warn(String _Format, params object[] _Args)
        {
            if (this.m_Level <= Level.Warn)
            {
                this.Log("WARN", _Format, _Args);
            }
        }

        public void Error(String _Format, params object[] _Args)
        {
            if (this.m_Level <= Level.Error)
            {
                this.Log("ERROR", _Format, _Args);
            }
        }

        private void Log(String _Level, String _Format, params object[] _Args)
        {
            // Uses composite formatting, so _Format holds placeholders like {0}. An unmatched
            // brace, or a placeholder with no argument, throws FormatException here.
            var message = String.Format(_Format, _Args);
            var ticks = TimeTicker.Now();
            // Example: seconds 12, millis 42, level WARN and name Foo give "12.42\tWARN:\tFoo:
            // msg". Millis is not zero-padded, so 5 ms prints as ".5" rather than ".005".
            var line = String.Format("{0}.{1}\t{2}:\t{3}: {4}", ticks.seconds, ticks.millis, _Level, m_Name, message);
            m_Appender.Log(line);
        }
    }
}
