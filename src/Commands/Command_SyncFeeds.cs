/*
 * Forces the feed manager to re-sync its feed list and reports how many feeds the unit now has.
 * The count returned by ForceSync also acts as the status: zero or more is success, and a negative
 * value is failure, in which case the out message becomes the result.
 */
using System;

namespace Unity.Commands
{
    class Command_SyncFeeds : Command
    {
        public Command_SyncFeeds()
        {
            name = "Sync Feed List";
            keyword = "sync_feeds";
            description = keyword + " - Forces Unity to sync it's list of feeds with the server";
            tooltip = "Syncing feed list with server";
        }
  
        override public Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            try
            {
                string message;
                // message is read only on the negative-count path.
                int count = Program.Controller.FeedManager.ForceSync(out message);

                if (count >= 0)
                {
                    result = "Feed List Synced! " + count + " feeds listed for this unit.";
                    return Unity_Common_Lib.LOG_TYPE.COMPLETE;
                } else
                {
                    result = message;
                    return Unity_Common_Lib.LOG_TYPE.ERROR;
                }

            }
            catch (Exception ex)
            {
                // Exception details go to the console only; the caller gets a fixed message.
                UnityController.ExceptionToConsole(ex);

                result = "Error when attempting to sync the feeds list";
                return Unity_Common_Lib.LOG_TYPE.ERROR;
            }
        }
    }
}
