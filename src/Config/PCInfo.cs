/*
 * Gathers the unit id, MAC address and screen resolution from the controller's unit and writes
 * them as indented JSON to pcinfo.json in the conf folder under the program root. Exceptions are
 * logged, not thrown.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Unity_Common_Lib;

namespace Unity.Config
{
    class PCInfo
    {
        // PC infomation used for uploading save
        private PCInfoData pcInfo = new PCInfoData();

        public PCInfo()
        {

        }

        public void SavePCInfo()
        {
            try
            {
                pcInfo.unitID = Program.Controller.Unit.unitId;
                pcInfo.mac = Program.Controller.Unit.macFilter.mac;
                // Built as width then height, e.g. 1920 and 1080 give "1920x1080".
                pcInfo.resolution = Program.Controller.Unit.ScreenBounds.Width + "x" + Program.Controller.Unit.ScreenBounds.Height;

                string data = JsonConvert.SerializeObject(pcInfo, Formatting.Indented);
                Program.Controller.Log("Save PC Info To File: " + PCInfoPath, LOG_TYPE.INFO);
                // A failed save leaves the previous file untouched, and is logged.
                Classes.Common.SaveDataToFile(data, PCInfoPath);
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to save PC info. ERR: " + e.Message, LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// Set once when the class is first used, so Program.RootPath must already hold its value
        /// by then.
        /// </summary>
        public static string PCInfoPath = Program.RootPath + "conf" + Path.DirectorySeparatorChar + "pcinfo.json";
    }
}
