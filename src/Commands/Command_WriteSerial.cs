using Unity_Common_Lib;
using Unity.Config;
using System.Windows.Forms;
using System.IO.Ports;
using System;
using RS232_Display_Controller.COMController;

namespace Unity.Commands
{
    class Command_WriteSerial : Command
    {
        public Command_WriteSerial()
        {
            name = "Write Serial Command";
            keyword = "write_serial";
            description = keyword + " message [mode] - Writes a message to the currently open serial (RS232) port. If mode=2 the message is converted to bytes before being sent, leave blank if not.";
            tooltip = "Writing serial command";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            SerialPort port = Program.Controller.SerialManager.GetPort();
            if (Settings.useSerial) {
                try
                {
                    if (!port.IsOpen)
                    {
                        port.Open();
                    }
                    
                    string message = "";

                    //Compile message
                    foreach (string msg in args)
                    {
                       message += (" " + msg);
                    }

                    //Remove leading space
                    message = message.Substring(1);

                    if (args.Length > 1 && args[1] == "2" && !args[0].Equals("00\"") && !args[0].Equals("00!"))
                    {
                        byte[] b = ComController.HexToByte(args[0]);
                        port.Write(b, 0, b.Length);
                    }
                    else
                    {
                        port.WriteLine(message);
                    }

                    result = "Message (" + message + ") successfully written to Serial Port!";

                    port.Close();

                    return LOG_TYPE.SUCCESS;
                }
                catch(Exception e) {
                    result = "Unable to Send Serial Command! Reason: " + e.Message;
                    return LOG_TYPE.ERROR;
                }
            } else {
                result = "RS232 Disabled - Check your settings";
                return LOG_TYPE.WARN;
            }
        }
    }
}
