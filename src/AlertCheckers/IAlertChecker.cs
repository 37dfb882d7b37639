using System;
using Unity.Classes;

namespace Unity.AlertCheckers
{
    public interface IAlertChecker
    {
        /// <summary>
        /// Shown in AlertsForm, thresholds included.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Only enabled checkers are run and listed.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// The editor type; it must derive directly from ThresholdEditors.BaseThresholdEditor and
        /// take (Form owner, IAlertChecker checker).
        /// </summary>
        Type GetEditor { get; }

        /// <summary>
        /// Runs the check and hands what it raises to alertsReceived; nothing raised, no call.
        /// </summary>
        void Check(AlertsReceivedDelegate alertsReceived);
    }
}
