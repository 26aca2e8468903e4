/*
 * Wraps Unity logging so every call to Log, LogWarning or LogError is dropped at compile time,
 * arguments included, unless the calling code defines _LOG_.
 */
using UnityEngine;

namespace LORNEREX
{
    public static class Debug
    {
        [System.Diagnostics.Conditional("_LOG_")]
        public static void Log(object msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        [System.Diagnostics.Conditional("_LOG_")]
        public static void LogWarning(object msg)
        {
            UnityEngine.Debug.LogWarning(msg);
        }

        [System.Diagnostics.Conditional("_LOG_")]
        public static void LogError(object msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
    }
}
