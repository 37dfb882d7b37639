using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands
{
    class Command_ReadReg : Command
    {
        public Command_ReadReg()
        {
            name = "Read Registry Value";
            keyword = "read_reg";
            description = keyword + " key - Reads the value stored in the registry using the passed key";
            tooltip = "Reading from registry";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            RegistryUtils registry = new RegistryUtils();

            object registryValue = registry.Read(args[0],"",RegistryUtils.REG_TYPE.REG_TYPE_SZ);

            string registryValueString = (string)registryValue;

            if (registryValueString == null)
            {
                result = "Could not find VALUE for KEY: " + args[0];
                return LOG_TYPE.ERROR;
            }

            result = registryValueString;
            return LOG_TYPE.INFO;
        }
    }
}
