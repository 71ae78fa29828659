// Stand-in for UnityEngine's Debug logging (the Unity engine cannot run here): every call goes through
// Debug.unityLogger.logHandler; the default handler writes "[Log] ...", "[Warning] ...", "[Error] ..." lines
// to standard output.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);

        void LogException(Exception exception, Object context);
    }

    public class Logger
    {
        public Logger(ILogHandler logHandler)
        {
            this.logHandler = logHandler;
        }

        public ILogHandler logHandler { get; set; }
    }

    public static class Debug
    {
        public static Logger unityLogger { get; } = new Logger(new ConsoleLogHandler());

        public static void Log(object message)
        {
            Write(LogType.Log, message);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message);
        }

        public static void LogException(Exception exception)
        {
            unityLogger.logHandler.LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            unityLogger.logHandler.LogException(exception, context);
        }

        private static void Write(LogType logType, object message)
        {
            unityLogger.logHandler.LogFormat(logType, null, "{0}", message == null ? "Null" : message.ToString());
        }
    }

    internal sealed class ConsoleLogHandler : ILogHandler
    {
        private static readonly object gate = new object();

        /// <summary>
        /// The context object is ignored here; in Unity's Editor console it links the logged line
        /// to that object.
        /// </summary>
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            string prefix = logType == LogType.Log ? "[Log] " : logType == LogType.Warning ? "[Warning] " : "[Error] ";
            Write(prefix + text);
        }

        public void LogException(Exception exception, Object context)
        {
            Write("[Error] " + exception);
        }

        private static void Write(string line)
        {
            lock (gate)
            {
                Console.Out.WriteLine(line);
            }
        }
    }
}
