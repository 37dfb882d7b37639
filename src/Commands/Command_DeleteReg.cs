using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands
{
    class Command_DeleteReg : Command
    {
        public Command_DeleteReg()
        {
            name = "Delete Registry Value";
            keyword = "del_reg";
            description = keyword + " key - Deletes the passed registry key";
            tooltip = "Deleting Registry key";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            bool writeSuccess = new RegistryUtils().DeleteKey(args[0]);

            if (writeSuccess)
            {
                result = "Successfully deleted KEY: " + args[0];
                return LOG_TYPE.SUCCESS;
            }
            else
            {
                result = "Error writing to registry";
                return LOG_TYPE.ERROR;
            }
        }
    }
}
