/*
 * Wraps Unity's current log handler to drop error logs reading "Failed to remove event" and to
 * reformat exceptions before passing them on. The wrapper is installed before scenes load through
 * a runtime-initialize hook, and again in Awake. A type check keeps it from being wrapped twice.
 */
using ILRuntime.Runtime.Intepreter;
using UnityEngine;

namespace ETModel {
    public class FilteredLogHandler : ILogHandler {
        private readonly ILogHandler originalHandler;

        public FilteredLogHandler(ILogHandler originalHandler) {
            this.originalHandler = originalHandler;
        }

        public void LogFormat(LogType logType, Object context, string format, params object[] args) {
            // Only error-level entries are filtered. The text is matched exactly, either as the
            // format string itself or as the first argument.
            if (logType == LogType.Error) {
                if (format == "Failed to remove event" ||
                    args != null && args.Length > 0 && args[0] != null &&
                    args[0].ToString() == "Failed to remove event") {
                    return;
                }
            }

            originalHandler.LogFormat(logType, context, format, args);
        }

        public void LogException(System.Exception exception, Object context) {
            if (exception != null) {
                // Walks the InnerException chain. If any level is an ILRuntimeException, that
                // exception's text is logged as an error with an "[ILRuntime]" prefix.
                for (System.Exception ex = exception; ex != null; ex = ex.InnerException) {
                    if (ex is ILRuntimeException) {
                        originalHandler.LogFormat(LogType.Error, context, "[ILRuntime]\n{0}", ex.ToString());
                        return;
                    }
                }
                
                // When nothing in the chain is an ILRuntimeException, the whole exception is
                // logged as an error string formatted by ILRuntimeExceptionLogHelper.
                originalHandler.LogFormat(LogType.Error, context, "{0}", ILRuntimeExceptionLogHelper.Format(exception, "Unity LogException", null));
            }
            else {
                // A null exception is passed unchanged to the wrapped handler.
                originalHandler.LogException(exception, context);
            }
        }
    }

    /// <summary>
    /// The very early execution order lets Awake install the filter before other scripts in the
    /// scene run.
    /// </summary>
    [DefaultExecutionOrder(-10000)]
    public class ErrorFilter : MonoBehaviour {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void InitializeEarly() {
            SetupFilter();
        }
        
        void Awake() {
            SetupFilter();
        }
        
        static void SetupFilter() {
            // Guards against wrapping again, since both InitializeEarly and Awake call this
            // method.
            if (Debug.unityLogger.logHandler is FilteredLogHandler) {
                return;
            }
            
            Debug.unityLogger.logHandler = new FilteredLogHandler(Debug.unityLogger.logHandler);
        }
    }
}
