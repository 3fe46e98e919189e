/*
 * Sends each log line to the Unity console through Debug.Log.
 */
using System;
using UnityEngine;

namespace TalreLin.Algebra.Utilities.Log
{
    public class UnityAppender : Appender
    {
        public void Log(String _Message)
        {
            Debug.Log(_Message);
        }
    }
}
