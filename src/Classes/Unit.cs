using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Unity_Common_Lib;
using Unity.Config;
using Unity.Extension;

namespace Unity.Classes
{
    /// <summary>
    /// Picks the MAC address that names this unit.
    /// </summary>
    public class MacFilter
    {
        /// <summary>
        /// Set from settings.json. When not empty it is the unit's MAC, whatever the adapters say.
        /// </summary>
        public string activeMAC;

        /// <summary>
        /// activeMAC when set, otherwise the address of the first adapter that is up and is not
        /// the loopback, e.g. "001122AABBCC". "" when there is no such adapter.
        /// </summary>
        public string mac
        {
            get
            {
                if (!string.IsNullOrEmpty(activeMAC))
                    return activeMAC;

                foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up && adapter.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        string address = adapter.GetPhysicalAddress().ToString();
                        if (address != "")
                            return address;
                    }
                }
                return "";
            }
        }
    }

    /// <summary>
    /// This PC as the server knows it: its name, MAC, unit ID and display, and its screenshots.
    /// </summary>
    public class Unit
    {
        public MacFilter macFilter = new MacFilter();

        public int unitId = 0;
        public string location = "";
        public string displayManufacturer = "";
        public string displayName = "";
        /// <summary>
        /// Set when post_info is told the MAC address is missing.
        /// </summary>
        public bool setupError = false;

        public string PCName { get; set; }
        public string BroadSignName { get; set; }

        /// <summary>
        /// The latest full screenshot, overwritten by each screenshot command.
        /// </summary>
        public string ScreenshotLocation = Program.RootPath + "screenshot.jpg";

        /// <summary>
        /// The area covered by all screens together.
        /// </summary>
        public Rectangle ScreenBounds
        {
            get { return getScreenBounds(); }
        }

        public Unit()
        {
            BroadSignName = BroadSign.getBroadSignName();
            ChangePCNameIfBroadSignNameIsInactive();
        }

        /// <summary>
        /// The BroadSign name names the unit only while useBroadSignExternalID is on and the name
        /// is known; otherwise the machine name does.
        /// </summary>
        public void ChangePCNameIfBroadSignNameIsInactive()
        {
            if (Settings.useBroadSignExternalID && !string.IsNullOrEmpty(BroadSignName))
                PCName = BroadSignName;
            else
                PCName = Environment.MachineName;
        }

        #region Info

        public string getInfo()
        {
            StringBuilder info = new StringBuilder();
            info.AppendLine("PC Name: " + PCName);
            info.AppendLine("MAC: " + macFilter.mac);
            info.AppendLine("Unit ID: " + unitId);
            info.AppendLine("Location: " + location);
            info.AppendLine("Display: " + displayManufacturer + " " + displayName);
            info.AppendLine("Resolution: " + ScreenBounds.Width + "x" + ScreenBounds.Height);
            info.AppendLine("IP: " + getIPAddress());
            info.Append("Version: " + typeof(Unit).Assembly.GetName().Version);
            return info.ToString();
        }

        public string getLocalMachineInfo()
        {
            StringBuilder info = new StringBuilder();
            info.AppendLine("Machine Name: " + Environment.MachineName);
            info.AppendLine("OS: " + Environment.OSVersion + (Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)"));
            info.AppendLine("Processors: " + Environment.ProcessorCount);
            appendRegistryValues(info, Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", "CurrentBuild", "RegisteredOwner", "RegisteredOrganization");
            appendRegistryValues(info, Registry.LocalMachine, @"HARDWARE\DESCRIPTION\System\CentralProcessor\0", "ProcessorNameString");
            return info.ToString().TrimEnd();
        }

        public string getCurrentUserInfo()
        {
            StringBuilder info = new StringBuilder();
            info.AppendLine("User Name: " + Environment.UserName);
            info.AppendLine("Domain: " + Environment.UserDomainName);
            appendRegistryValues(info, Registry.CurrentUser, "Volatile Environment", "USERPROFILE", "HOMEPATH", "LOGONSERVER");
            return info.ToString().TrimEnd();
        }

        /// <summary>
        /// Adds "name: value" for each of the names the key holds; missing keys and values are
        /// left out.
        /// </summary>
        private static void appendRegistryValues(StringBuilder info, RegistryKey hive, string path, params string[] names)
        {
            try
            {
                using (RegistryKey key = hive.OpenSubKey(path))
                {
                    if (key == null)
                        return;
                    foreach (string name in names)
                    {
                        object value = key.GetValue(name);
                        if (value != null)
                            info.AppendLine(name + ": " + value);
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Unit. Unable to read registry " + path + ": " + ex.Message, LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// The form that post_info sends.
        /// </summary>
        public NameValueCollection getInfoCollection()
        {
            NameValueCollection collection = new NameValueCollection();
            collection.Add("mac", macFilter.mac);
            collection.Add("pcName", PCName);
            collection.Add("unitID", Convert.ToString(unitId));
            collection.Add("resolution", ScreenBounds.Width + "x" + ScreenBounds.Height);
            collection.Add("ip", getIPAddress());
            collection.Add("version", typeof(Unit).Assembly.GetName().Version.ToString());
            collection.Add("broadsignVersion", BroadSign.GetBroadSignVersion());
            collection.Add("flashVersion", Flash.GetFlashVersion());
            collection.Add("flashActiveXVersion", Flash.GetFlashActiveXVersion());
            collection.Add("settings", Settings.GetJSONSettingsList());
            return collection;
        }

        /// <summary>
        /// The first IPv4 address of an adapter that is up and is not the loopback; "" when none.
        /// </summary>
        private static string getIPAddress()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        return address.Address.ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Fills unitId, location and the display from the first active row the server holds for
        /// this MAC. Left as they were when the request or the parse fails.
        /// </summary>
        public void getInfoFromServer()
        {
            try
            {
                var postvars = new NameValueCollection();
                postvars.Add("mac", macFilter.mac);
                string result = WebUtils.postForResponse(WebUtils.buildApiURL(Settings.registrationInfoURL), postvars);

                // Response: [{"id":12,"active":1,"location":"..","displayManufacturer":"..","displayName":".."}]
                foreach (JToken row in JArray.Parse(result))
                {
                    if ((int)row["active"] == 1)
                    {
                        unitId = (int)row["id"];
                        location = (string)row["location"] ?? "";
                        displayManufacturer = (string)row["displayManufacturer"] ?? "";
                        displayName = (string)row["displayName"] ?? "";
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Unit. Unable to get info from server: " + ex.Message, LOG_TYPE.ERROR);
            }
        }

        #endregion

        #region Get Unit ID

        /// <summary>
        /// Returns the id of the first entry marked active in the server's JSON array. It returns 0
        /// if there is no such entry or the request or parse fails, and the caller then tries again
        /// later.
        /// </summary>
        public static int getUnitIDFromServer(string MAC)
        {
            int unitID = 0;
            try
            {
                Program.Controller.Log("Get Unit ID from the Server");

                // Set up POST request
                var postvars = new NameValueCollection();
                postvars.Add("q", "UNIT_DATA");
                postvars.Add("mac", MAC);
                String result = WebUtils.postForResponse(WebUtils.buildApiURL(Settings.databaseURL), postvars);

                // de-serialise the response
                // Response: [{"id":12,"active":1,...}]
                dynamic json = JArray.Parse(result);

                // Should land up with a single result
                foreach (var item in json)
                {
                    if (item.active == 1)
                    {
                        unitID = item.id;
                        break;
                    }
                }


            }
            catch (Exception ex)
            {
                UnityController.ExceptionToConsole(ex);
            }

            return unitID;
        }

        #endregion

        #region Location Group

        /// <summary>
        /// The unit's location group (e.g. "UK"); "" when it has none or the request fails.
        /// </summary>
        public static string getLocationGroupCode()
        {
            try
            {
                return (string)getLocationGroup()["locationGroupCode"] ?? "";
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Unit. Unable to get location group code: " + ex.Message, LOG_TYPE.ERROR);
            }
            return "";
        }

        /// <summary>
        /// 1 when CentraStage must come from the default location; 0 when absent or on failure.
        /// </summary>
        public static int UnitCentraStageSwitchToDefault()
        {
            try
            {
                return (int?)getLocationGroup()["centraStageSwitchToDefault"] ?? 0;
            }
            catch (Exception ex)
            {
                Program.Controller.Log("Unit. Unable to get CentraStage switch: " + ex.Message, LOG_TYPE.ERROR);
            }
            return 0;
        }

        private static JObject getLocationGroup()
        {
            var postvars = new NameValueCollection();
            postvars.Add("mac", Program.Controller.Unit.macFilter.mac);
            string result = WebUtils.postForResponse(WebUtils.buildApiURL(Settings.unitLocationGroupURL), postvars);

            // Response: {"locationGroupCode":"UK","centraStageSwitchToDefault":0}
            return JObject.Parse(result);
        }

        #endregion

        #region Screenshot

        private static Rectangle getScreenBounds()
        {
            Rectangle bounds = Screen.AllScreens[0].Bounds;
            foreach (Screen screen in Screen.AllScreens)
            {
                bounds = Rectangle.Union(bounds, screen.Bounds);
            }
            return bounds;
        }

        /// <summary>
        /// One image of all screens; null when the capture fails.
        /// </summary>
        public static Bitmap takeFullScreenshot()
        {
            Bitmap screenshot = null;
            try
            {
                Rectangle bounds = getScreenBounds();
                screenshot = new Bitmap(bounds.Width, bounds.Height, PixelFormat.Format32bppArgb);
                using (Graphics graphics = Graphics.FromImage(screenshot))
                {
                    graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                }
                return screenshot;
            }
            catch (Exception ex)
            {
                if (screenshot != null)
                    screenshot.Dispose();
                Program.Controller.Log("Unit. Unable to take screenshot: " + ex.Message, LOG_TYPE.ERROR);
            }
            return null;
        }

        /// <summary>
        /// The number of different colours in the image. A blank or frozen screen gives few, which
        /// is how the screenshot command tells a bad capture.
        /// </summary>
        public static int getImageColourCount(Bitmap image)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                HashSet<int> colours = new HashSet<int>();
                int[] row = new int[data.Width];
                for (int y = 0; y < data.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, data.Width);
                    colours.UnionWith(row);
                }
                return colours.Count;
            }
            finally
            {
                image.UnlockBits(data);
            }
        }

        #endregion
    }
}
