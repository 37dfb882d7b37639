using Unity;
using Unity.Config;
using Unity_Common_Lib;
using Unity.Classes;
using System.Windows.Forms;
using System.IO.Ports;

namespace Unity.Commands
{
    class Command_CheckSerial : Command
    {
        public Command_CheckSerial()
        {
            name = "Check Serial Connection";
            keyword = "chk_serial";
            description = keyword + " - Checks serial connectivity";
            tooltip = "Checking serial connection";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            SerialManager manager = Program.Controller.SerialManager;
            SerialManager.SerialStatus status = manager.CheckSerial();
            string currentPortName = manager.GetPortName();

            if (status == SerialManager.SerialStatus.CONNECTED)
            {
                result = "Serial Port Connected on " + currentPortName;
                return LOG_TYPE.SUCCESS;
            }
            else if(status == SerialManager.SerialStatus.DISCONNECTED)
            {
                result = "Serial Port failed to Connect on " + currentPortName;
                return LOG_TYPE.ERROR;
            }
            else
            {
                result = "Serial Port Communication disabled in preferences";
                return LOG_TYPE.INFO;
            }
        }
    }
}
