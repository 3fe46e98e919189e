/*
 * Splits the time elapsed since START into whole seconds and leftover milliseconds, for the log
 * line prefix. It measures from DateTime.Now, which is local time, not UTC.
 */
using System;

namespace TalreLin.Algebra.Utilities.Log
{
    public class TimeTicker
    {
        static readonly DateTime START = new DateTime(1970, 1, 1, 0, 0, 0);

        public struct Ticks
        {
            public readonly Int64 millis;
            public readonly Int64 seconds;

            internal Ticks(Int64 ticks)
            {
                // Example: 12,345,678,901 ticks is 1,234,567 ms, giving seconds 1234 and millis
                // 567.
                this.millis = ticks / TimeSpan.TicksPerMillisecond;
                this.seconds = this.millis / 1000L;
                this.millis = (this.millis - this.seconds * 1000L);
            }
        }

        public static Ticks Now()
        {
            return new Ticks((DateTime.Now - START).Ticks);
        }
    }
}
