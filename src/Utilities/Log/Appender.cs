using System;

namespace TalreLin.Algebra.Utilities.Log
{
    /// <summary>
    /// Contract for a log output; implementers receive each message as one string.
    /// </summary>
    public interface Appender
    {
        void Log(String _Message);
    }
}
