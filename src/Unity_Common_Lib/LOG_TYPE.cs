namespace Unity_Common_Lib
{
    /// <summary>
    /// The kind of a log line; the callers use several spellings for the same kind.
    /// </summary>
    public enum LOG_TYPE
    {
        NORMAL,
        INFO,
        SUCCESS,
        ERROR,
        WARNING,
        WARN,
        MESSAGE,
        DEBUG,
        GENERAL,
        COMPLETE,
        LOW,
        MEDIUM,
        OK,
        ERR,
        DIAG,
        Debug,
        Error,
        Warning,
        Success
    }

    public delegate void LogDelegate(string message, LOG_TYPE type);
}
