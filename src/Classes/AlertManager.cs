using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Unity_Common_Lib;
using Unity.AlertCheckers;
using Unity.Config;

namespace Unity.Classes
{
    /// <summary>
    /// Holds the alert checkers and, every alertsInterval seconds, runs the enabled ones and posts
    /// what they raise to alertsPostURL as the form fields mac and alerts (a JSON array of
    /// {"Severity","Message","CheckerName"}, severity by name). The interval is read again before
    /// each wait, so a changed setting applies from the next check.
    /// </summary>
    public class AlertManager
    {
        private readonly List<IAlertChecker> alertCheckers = new List<IAlertChecker>();
        private Timer checkTimer;

        public AlertManager()
        {
            alertCheckers.Add(new DiskSpaceAlertChecker());

            checkTimer = new Timer(checkTimer_Tick, null, Settings.alertsInterval * 1000, Timeout.Infinite);
        }

        /// <summary>
        /// A copy: AlertsForm wraps it in a BindingList and clears it.
        /// </summary>
        public List<IAlertChecker> GetAlertCheckers()
        {
            return new List<IAlertChecker>(alertCheckers);
        }

        /// <summary>
        /// Runs every enabled checker once; what they raise is posted as it comes.
        /// </summary>
        public void CheckAlerts()
        {
            foreach (IAlertChecker alertChecker in alertCheckers)
            {
                if (!alertChecker.Enabled)
                {
                    continue;
                }

                try
                {
                    alertChecker.Check(new AlertsReceivedDelegate(this.postAlerts));
                }
                catch (Exception e)
                {
                    UnityController.ExceptionToConsole(e);
                }
            }
        }

        private void postAlerts(List<Alert> alerts)
        {
            // Construct post
            NameValueCollection postCollection = new NameValueCollection();
            postCollection.Add("mac", Program.Controller.Unit.macFilter.mac);
            postCollection.Add("alerts", JsonConvert.SerializeObject(alerts, new StringEnumConverter()));

            if (WebUtils.post(WebUtils.buildApiURL(Settings.alertsPostURL), postCollection))
            {
                Program.Controller.Log("Alerts posted: " + alerts.Count, LOG_TYPE.WARNING);
            }
            else
            {
                Program.Controller.Log("Failed to POST alerts - check connectivity", LOG_TYPE.ERROR);
            }
        }

        private void checkTimer_Tick(object state)
        {
            CheckAlerts();

            lock (alertCheckers)
            {
                if (checkTimer != null)
                {
                    checkTimer.Change(Settings.alertsInterval * 1000, Timeout.Infinite);
                }
            }
        }

        public void Dispose()
        {
            lock (alertCheckers)
            {
                checkTimer.Dispose();
                checkTimer = null;
            }
        }
    }
}
