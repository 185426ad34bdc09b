namespace Com.HP.App.HPAppTools
{
    /// <summary>The debug levels that DebugOutput lines are written at.</summary>
    public static class AppConstants
    {
        public const int DEFAULT_DEBUG_LEVEL = 1;
        public const int DEBUG_ALERT_STATE_METHOD_PATH = 2;
        public const int UI_ELEMENT_DEBUG_LEVEL = 3;
    }
}
