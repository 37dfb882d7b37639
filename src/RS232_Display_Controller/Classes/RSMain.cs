// rs232_commands.php answers {"success":"true","rs":[{"key":"power-on","message":"11 01","FullorMessageCommand":"Message","operation":"Write"}, ...]}
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Unity.Config;

namespace RS232_Display_Controller.Classes
{
    /// <summary>
    /// Reads the RS232 command rows and keeps the last set from the server in a fallback file.
    /// </summary>
    public static class RSMain
    {
        public static readonly string FallbackFile = Settings.dataLocalPath + "rs232_commands.json";

        // Fills the list in place with the rows of a JSON array
        public static void ConvertDataToRSFormat(string json, List<RSFormat> rsData)
        {
            rsData.Clear();
            rsData.AddRange(JsonConvert.DeserializeObject<List<RSFormat>>(json) ?? new List<RSFormat>());
        }

        // The named field of the row with that key; "" when there is no such row
        public static string GetRSValueFromKey(string key, List<RSFormat> rsData, string field)
        {
            RSFormat row = rsData.FirstOrDefault(r => r.key == key);
            if (row == null) { return ""; }

            return (typeof(RSFormat).GetField(field).GetValue(row) as string) ?? "";
        }

        public static string SerializeJSONToString(List<RSFormat> rsData)
        {
            return JsonConvert.SerializeObject(rsData);
        }

        public static List<RSFormat> DeserializeJSONString(string json, List<RSFormat> rsData)
        {
            ConvertDataToRSFormat(json, rsData);
            return rsData;
        }

        public static void WriteDataToFile(string data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FallbackFile));
            File.WriteAllText(FallbackFile, data);
        }

        // "" when no command set was saved yet
        public static string GetDataFromFile()
        {
            return File.Exists(FallbackFile) ? File.ReadAllText(FallbackFile) : "";
        }
    }
}
