/*
 * Declares the callbacks that hand over a batch of received alerts or a finished command's
 * outcome.
 */
using System.Collections.Generic;

namespace Unity.Classes
{
    public delegate void AlertsReceivedDelegate(List<AlertCheckers.Alert> alerts);
    public delegate void CommandCompleteDelegate(bool success, string result, Unity_Common_Lib.LOG_TYPE type);
}
