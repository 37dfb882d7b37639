using Unity_Common_Lib;
using Unity.Classes;

namespace Unity.Commands
{
    class Command_WriteReg : Command
    {
        public Command_WriteReg()
        {
            name = "Write Registry Value";
            keyword = "write_reg";
            description = keyword + " key value - Writes the value to the registry using the passed key";
            tooltip = "Writing to registry";
        }

        public override Unity_Common_Lib.LOG_TYPE Execute(string[] args, out string result, string ext)
        {
            if (args.Length == 3)
            {
                int intResult;

                bool success = int.TryParse(args[1], out intResult);

                if (success)
                {
                    bool writeSuccess = new RegistryUtils().Write(args[0], intResult, args[2]);


                    if (writeSuccess)
                    {
                        result = "Successfully written KEY: " + args[0] + ", VALUE: " + args[1];
                        return LOG_TYPE.SUCCESS;
                    }
                    else
                    {
                        result = "Error writing to registry";
                        return LOG_TYPE.ERROR;
                    }
                }
                else
                {
                    bool writeSuccess = new RegistryUtils().Write(args[0], args[1], args[2]);

                    if (writeSuccess)
                    {
                        result = "Successfully written KEY: " + args[0] + ", VALUE: " + args[1];
                        return LOG_TYPE.SUCCESS;
                    }
                    else
                    {
                        result = "Error writing to registry";
                        return LOG_TYPE.ERROR;
                    }
                }

            }
            else
            {
                bool writeSuccess = new RegistryUtils().Write(args[0], args[1], "");

                if (writeSuccess)
                {
                    result = "Successfully written KEY: " + args[0] + ", VALUE: " + args[1];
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
}
