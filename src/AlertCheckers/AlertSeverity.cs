namespace Unity.AlertCheckers
{
    /// <summary>
    /// Prioritized enum for determining type of Alert being raised
    /// </summary>
    public enum AlertSeverity
    {
        /// <summary>
        /// Declared order sets the numeric values: CRITICAL is 0, so lower numbers mean more
        /// severe, and reordering changes them.
        /// </summary>
        CRITICAL,
        SEVERE,
        WARNING,
        MINOR
    }
}
