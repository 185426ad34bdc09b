/*
 * Writes debug lines to the trace listeners with their level in front, so level 3 and "x" give
 * "[3] x". The params overload formats first, then calls the plain one.
 */
using System;
using System.Diagnostics;

namespace Com.HP.App.HPTools.HPDebug
{
    /// <summary>Debug lines, written to System.Diagnostics.Trace with their level.</summary>
    public static class DebugOutput
    {
        public static void WriteLine(string message, int level)
        {
            Trace.WriteLine(String.Format("[{0}] {1}", level, message));
        }

        public static void WriteLine(string format, int level, params object[] args)
        {
            WriteLine(String.Format(format, args), level);
        }
    }
}
