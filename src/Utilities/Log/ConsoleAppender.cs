/*
 * Writes each log line to standard output with Console.WriteLine.
 */
using System;

namespace TalreLin.Algebra.Utilities.Log
{
    public class ConsoleAppender : Appender
    {
        public void Log(String _Message)
        {
            Console.WriteLine(_Message);
        }
    }
}
