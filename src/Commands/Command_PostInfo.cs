using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Unity;
using Unity.Data;
using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands {
    class Command_PostInfo : Command
    {
        public Command_PostInfo()
        {
            name = "POST Info";
            keyword = "post_info";
            description = keyword + " - POSTs the system's info to the server";
            tooltip = "POSTing Info";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            Unit unit = Program.Controller.Unit;
            NameValueCollection infoCollection = unit.getInfoCollection();

            String URL = WebUtils.buildApiURL(Config.Settings.infonewurl).AbsoluteUri;

            Program.Controller.Log("Info URL: " + URL, LOG_TYPE.INFO);

            string returned = WebUtils.postForResponse(new Uri(URL), infoCollection, false);

            bool failForCallback = false;

            if(returned.StartsWith("-1|")) {
                returned = returned.Replace("-1|", "");

                result = "-1| You are trying to replace the Unit: " + Program.Controller.Unit.PCName + ". Please view 'Unassigned' section in Unity Web Portal to accept or decline the request.";
                return LOG_TYPE.WARN;
            }

            if (returned.StartsWith("-2|"))
            {
                returned = returned.Replace("-2|", "");
                result = "PostInfo Error. Response: (-2): " + returned;

                if (returned.Equals("Missing MAC address and PC name", StringComparison.OrdinalIgnoreCase))
                {
                    Program.Controller.Log("MAC Address is missing!!! So re-setup.", LOG_TYPE.INFO);
                    unit.setupError = true;
                }
                else
                {
                    result = "-2| You are trying to replace the Unit: " + Program.Controller.Unit.PCName + ". Please view 'Unassigned' section in Unity Web Portal to accept or decline the request.";
                    return LOG_TYPE.WARN;
                }


                return LOG_TYPE.ERROR;
            }

            if (!failForCallback && String.IsNullOrWhiteSpace(returned))
            {
                result = "Failed to POST Info - check connectivity";
                return LOG_TYPE.ERROR;
            }

            if (!failForCallback)
            {
                result = "Info POST Successful!" + returned;
                Program.Controller.MainForm.UpdateNetworkConnected(true); //Hide disconnected

                if(Program.Controller.MainForm.GetLocationValue() == "") {
                    Program.Controller.Log("Update Form!", LOG_TYPE.INFO);
                    Program.Controller.Unit.getInfoFromServer();
                    Program.Controller.MainForm.UpdateUnitInfo();
                }
                Config.Settings.UpdateSettingsWithDBData = true;
                Config.Settings.LocalConfigActive = false;

                Config.Settings.Defaults["configActive"] = false;
                Config.Settings.configActive = false;
                Config.ConfigSettings.Save();

                Program.Controller.PcInfo.SavePCInfo();

                return LOG_TYPE.SUCCESS;
            }

            result = null;
            return LOG_TYPE.WARN;
        }
    }
}
