/*
 * Debug-trace types: DebugMessage pairs text with a console colour, TraceType classifies a trace,
 * and private extension methods map every TraceType to a colour and a text prefix, alongside
 * tracing, clearing and assert entry points.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace SolbeRia.XForms.SDK.Utils
{
    public static class DebugHelper
    {
        public class DebugMessage
        {
            public ConsoleColor Foreground { get; set; }
            public string Text { get; set; }
        }
        public static ObservableCollection<DebugMessage> Outputs { get; private set; }

        static DebugHelper()
        {
        }

        public enum TraceType
        {
            /// <summary>
            /// WARNING has the same value as Warning, so both behave identically in the switches
            /// below.
            /// </summary>
            BreakingNews = 0, GoodNews, Error, Normal, Warning, WARNING = Warning, Crash
        }
        /// <summary>
        /// Warning and Crash have no case and take the default, DarkRed.
        /// </summary>
        static ConsoleColor TypeToColor(this TraceType type)
        {
            switch (type)
            {
                case TraceType.BreakingNews:
                    return ConsoleColor.DarkBlue;
                case TraceType.GoodNews:
                    return ConsoleColor.Green;
                case TraceType.Error:
                    return ConsoleColor.DarkRed;
                case TraceType.Normal:
                default:
                    return ConsoleColor.DarkRed;
            }
        }
        static string TypeToPrefix(this TraceType type)
        {
            switch (type)
            {
                case TraceType.GoodNews:
                    return "GOOD:";
                case TraceType.Error:
                    return "ERROR:";
                case TraceType.BreakingNews:
                    // The two leading line breaks leave blank lines before a breaking-news entry.
                    return "\r\n\r\nBREAKING NEWS:";
                case TraceType.Normal:
                default:
                    return "DEBUG:";
                    
            }
        }

        public static void ConsoleTrace(string trace, TraceType type = TraceType.Normal)
        {

        }

        public static void Clear()
        {

        }

        /// <summary>
        /// Calls to this overload are compiled away unless DEBUG is defined; the two-argument
        /// overload has no such attribute, so its calls remain.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
        }
        public static void Assert(bool condition, string msg)
        {
        }
    }

}
