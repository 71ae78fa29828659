/*
 * Turns an exception into multi-line log text with optional context and method headers, preferring
 * the text of an ILRuntime exception when one sits in the inner-exception chain; LogWarning sends
 * that text to Log.Warning.
 */
using System;
using System.Text;
using ILRuntime.Runtime.Intepreter;

namespace ETModel
{
    public static class ILRuntimeExceptionLogHelper
    {
        // Unity Console 默认会截断过长日志；这里主动结构化输出，减少 ILRuntime 报错被截掉关键栈帧的概率
        public static string Format(Exception ex, string context = null, string methodName = null)
        {
            if (ex == null)
            {
                // A null exception yields an empty string, so LogWarning then logs an empty
                // warning.
                return string.Empty;
            }

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(context))
            {
                sb.AppendLine("[Context] " + context);
            }
            if (!string.IsNullOrEmpty(methodName))
            {
                sb.AppendLine("[Method] " + methodName);
            }

            Exception cur = ex;
            // Walks from outer to inner and stops at the first ILRuntimeException, in which case
            // the messages of the outer wrappers are not written at all.
            while (cur != null)
            {
                if (cur is ILRuntimeException ilEx)
                {
                    // ILRuntimeException.ToString() 已包含 PushedMethod 栈，直接返回即可
                    sb.AppendLine(ilEx.ToString());
                    return sb.ToString();
                }
                cur = cur.InnerException;
            }

            // 兜底：非 ILRuntimeException 仍尽量输出类型、消息和完整异常文本
            sb.AppendLine(ex.ToString());
            return sb.ToString();
        }

        public static void LogWarning(Exception ex, string context = null, string methodName = null)
        {
            Log.Warning(Format(ex, context, methodName));
        }
    }
}
