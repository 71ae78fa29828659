/*
 * Formats and logs web request start and completion lines. It classifies connection-reset errors
 * by their message text and builds failure exceptions. Callers log the start with the attempt
 * count, log the result after the request finishes, and may throw the built exception.
 */
using System;
using UnityEngine.Networking;

namespace ETModel
{
    public static class UnityWebRequestHelper
    {
        public const int DefaultTimeoutSeconds = 120;
        public const int DefaultMaxRetries = 3;

        public static string FormatRequestLabel(string method, string url, int timeoutSeconds, int attempt = 1, int maxAttempts = 1)
        {
            // For example, ("GET", u, 120, 2, 3) gives "[WebRequest] GET url=u timeout=120s
            // attempt=2/3 at=" followed by the local time with milliseconds.
            return $"[WebRequest] {method} url={url} timeout={timeoutSeconds}s attempt={attempt}/{maxAttempts} at={DateTime.Now:HH:mm:ss.fff}";
        }

        public static void LogRequestStart(string method, string url, int timeoutSeconds, int attempt = 1, int maxAttempts = 1)
        {
            Log.Warning(FormatRequestLabel(method, url, timeoutSeconds, attempt, maxAttempts));
        }

        public static void LogRequestResult(UnityWebRequest request, string url, bool success)
        {
            // A null request is still logged as a warning, with responseCode reported as 0.
            if (request == null)
            {
                Log.Warning($"[WebRequest] DONE url={url} success={success} responseCode=0 error=(request null)");
                return;
            }

            var error = request.error ?? string.Empty;
            var responseCode = request.responseCode;
            var line = $"[WebRequest] DONE url={url} success={success} responseCode={responseCode} error={error} downloadedBytes={request.downloadedBytes}";

            // The reset check comes before the success flag, so a connection-reset error is logged
            // as a marked warning even when success is true.
            if (IsConnectionResetError(error))
            {
                Log.Warning(line + " *** CURL_ERROR_56_CONNECTION_RESET url=" + url + " ***");
            }
            else if (success)
            {
                Log.Info(line);
            }
            else
            {
                Log.Warning(line);
            }
        }

        public static bool IsConnectionResetError(string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                return false;
            }

            // This is a case-insensitive substring match on any of three phrases; a null or empty
            // error never matches.
            return error.IndexOf("Curl error 56", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   error.IndexOf("Connection was reset", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   error.IndexOf("Recv failure", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static Exception BuildFailureException(UnityWebRequest request, string url)
        {
            // A null request yields error "unknown" and responseCode 0. The exception is returned,
            // not thrown, so the caller decides when to throw it.
            var error = request?.error ?? "unknown";
            var responseCode = request?.responseCode ?? 0;
            return new Exception($"[WebRequest] FAILED url={url} responseCode={responseCode} error={error}");
        }
    }
}
