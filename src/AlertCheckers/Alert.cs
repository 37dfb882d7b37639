namespace Unity.AlertCheckers
{
    /// <summary>
    /// One thing a checker found wrong: how bad it is, what it is, and which checker raised it.
    /// </summary>
    public class Alert
    {
        public AlertSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public string CheckerName { get; private set; }

        public Alert(AlertSeverity severity, string message, string checkerName)
        {
            this.Severity = severity;
            this.Message = message;
            this.CheckerName = checkerName;
        }
    }
}
