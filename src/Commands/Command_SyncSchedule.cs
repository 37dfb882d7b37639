/*
 * Has the schedule manager download the list of scheduled commands and reports completion. Success
 * means only that DownloadScheduleList returned without throwing; any exception is logged to the
 * console and reported as an error with a fixed message.
 */
using System;

namespace Unity.Commands
{
    class Command_SyncSchedule : Command
    {
        public Command_SyncSchedule()
        {
            name = "Sync Schedule Commands";
            keyword = "sync_schedule";
            description = keyword + " - Forces Unity to sync it's list of scheduled commands with the server";
            tooltip = "Syncing scheduled commands with server";
        }
  
        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            try
            {
                Program.Controller.ScheduleManager.DownloadScheduleList();

                result = "System Schedule Synced!";
                return Unity_Common_Lib.LOG_TYPE.COMPLETE;
            } catch (Exception ex)
            {
                UnityController.ExceptionToConsole(ex);

                result = "Error when attempting to sync the system schedule";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }
    }
}
