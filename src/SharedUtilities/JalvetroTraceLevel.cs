namespace HiProMonitor.SharedUtilities
{
    /// <summary>
    /// Holds the numeric values of System.Diagnostics.TraceLevel, so a level casts to it.
    /// </summary>
    public enum JalvetroTraceLevel
    {
        Off = 0,
        Error = 1,
        Warning = 2,
        Info = 3,
        Verbose = 4
    }
}
