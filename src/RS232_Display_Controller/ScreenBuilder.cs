using System;
using System.Collections.Generic;
using System.Linq;
using RS232_Display_Controller.Classes;

namespace RS232_Display_Controller
{
    /// <summary>
    /// Turns an RS232 command row and the parameters typed after it into the message that
    /// CommandBuilder frames: each parameter (decimal 0-255) becomes one data byte after the
    /// row's command and fixed data. Holds the command rows in use.
    /// </summary>
    public class ScreenBuilder
    {
        private List<RSFormat> rsData = new List<RSFormat>();
        private string paramsData = "";

        public void BuildParamsData(List<string> parameters)
        {
            this.paramsData = String.Join(" ", parameters.Select(p => Convert.ToByte(p).ToString("X2")));
        }

        public string GetParamsData() { return this.paramsData; }

        public List<RSFormat> GetRSData() { return this.rsData; }

        // "" when the row has no message
        public string BuildCommandWithParamsData(string message, string paramsData)
        {
            if (String.IsNullOrWhiteSpace(message)) { return ""; }

            return (message.Trim() + " " + paramsData).Trim();
        }
    }
}
