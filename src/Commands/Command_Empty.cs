using System;
using Unity_Common_Lib;
using Unity.Extension;
using System.IO;

namespace Unity.Commands {
    class Command_Empty : Command {

        public Command_Empty() {
            name = "Empty Files";
            keyword = "empty_content";
            description = "empty_content FILEPATH - Empty all files and directories in the specified folder. E.g empty_content C:|TELVEFEN|test";
            tooltip = "Deleting Files...";
        }

        public override LOG_TYPE Execute(string[] args, out string result, string ext) {
            bool success = false;
            try
            {
                if (args.Length > 0)
                {
                    String location = args[0];

                    location = location.Replace('|','\\');

                    DirectoryInfo di = new DirectoryInfo(location);

                    success = di.EmptyAll();
                }
            }
            catch (Exception e) {
                Program.Controller.Log("Command_Empty Exception: " + e.Message, LOG_TYPE.ERROR);
            }

            if(success)
            {
                result = "1Files have been deleted successfully!";
            }
            else
            {
                result = "0Unable to delete files!";
            }
            return LOG_TYPE.INFO;
        }
    }
}
