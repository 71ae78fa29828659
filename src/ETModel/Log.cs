/*
 * Thin wrappers over UnityEngine.Debug. Info, Warning and Error map to its three severities, the
 * exception overload uses LogException to keep the stack trace, and the Debug colour methods wrap
 * the text in rich-text colour tags.
 */
using System;

namespace ETModel
{
    /// <summary>
    /// The client's log; every line goes through UnityEngine.Debug and so through its log handler.
    /// </summary>
    public static class Log
    {
        public static void Info(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }

        public static void Warning(string msg)
        {
            UnityEngine.Debug.LogWarning(msg);
        }

        public static void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }

        public static void Error(Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }

        /// <summary>
        /// The colour tag becomes part of the logged string, so every handler receives it as text.
        /// </summary>
        public static void DebugBrown(string msg)
        {
            UnityEngine.Debug.Log($"<color=brown>{msg}</color>");
        }

        public static void DebugGreen(string msg)
        {
            UnityEngine.Debug.Log($"<color=green>{msg}</color>");
        }

        public static void DebugPurple(string msg)
        {
            UnityEngine.Debug.Log($"<color=purple>{msg}</color>");
        }
    }
}
