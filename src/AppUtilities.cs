using System;

namespace Com.HP.App.HPTools
{
    public static class AppUtilities
    {
        /// <summary>Gives back the memory of what is no longer used.</summary>
        public static void RefreshMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
