/*
 * Manages one RS232 display connection through a ComController. The controller is built from the
 * configured COM port number and the unit's display manufacturer. SetUp does the work once and is
 * repeated only when redo is passed. Every public accessor and send method calls SetUp first while
 * the flag is still false, so a failed setup is retried on each call. CheckSerial turns the
 * current state into a status and reports it to the program controller.
 */
using System;
using Unity_Common_Lib;
using System.IO.Ports;
using RS232_Display_Controller.COMController;

namespace Unity.Classes
{
    class SerialManager
    {
        public enum SerialStatus
        {
            CONNECTED,
            DISCONNECTED,
            DISABLED
        }

        private LogDelegate Log;
        private ComController controller;
        /// <summary>
        /// This becomes true only once a controller has been built, and nothing here sets it back
        /// to false. A redo that fails leaves this flag and the earlier controller as they were.
        /// </summary>
        private bool setUp;

        public SerialManager(LogDelegate Log)
        {
            this.Log = Log;
            this.setUp = false;
        }

        public bool SetUp()
        {
            return this.SetUp(false);
        }

        public bool SetUp(bool redo)
        {
            if (this.setUp && !redo) { return true; }

            if (Config.Settings.useSerial)
            {
                // The comPort setting is a number, so a value of 3 gives the name COM3.
                string comPort = "COM" + Config.Settings.comPort;

                LogRS232("Display Manufacturer: " + Program.Controller.Unit.displayManufacturer);
                LogRS232("Display Name: " + Program.Controller.Unit.displayName);

                ComController.ScreenType type;
                // Enum.Parse matches the manufacturer against ScreenType names without regard to
                // case. An empty or unmatched name throws and ends setup here.
                try
                {
                    // Attempt to pair the ScreenType with the ENUM
                    type = (ComController.ScreenType)Enum.Parse(typeof(ComController.ScreenType), Program.Controller.Unit.displayManufacturer, true);
                }
                catch
                {
                    // Exit out if we did not find a matches display type
                    string manu = Program.Controller.Unit.displayManufacturer;
                    if (String.IsNullOrWhiteSpace(manu))
                    {
                        this.Log("No screen type set, cannot build RS232 commands", LOG_TYPE.DEBUG);
                    }
                    else
                    {
                        this.Log("Cannot build commands for " + manu + " screens.", LOG_TYPE.DEBUG);
                    }
                    return false;
                }

                // Clean up existing serial port if it exists
                if (this.controller != null)
                {
                    // The old controller is disposed before the replacement is created for the
                    // same port.
                    this.controller.Dispose();
                }

                // Build the COM controller
                this.controller = new ComController(comPort, type, new ComController.LogDelegate(this.LogRS232));
                // Exceptions from building or initializing the controller are not caught here.
                // They reach the caller with setUp still false.
                this.controller.InitializeCommands();

                // Set flag for building
                this.setUp = true;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Lines from the serial controller are logged at INFO only when printSerialResponse is
        /// enabled.
        /// </summary>
        private void LogRS232(string message)
        {
            if (Config.Settings.printSerialResponse) { this.Log(message, LOG_TYPE.INFO); }
        }

        /// <summary>
        /// Returns null when serial is disabled or setup has failed.
        /// </summary>
        public SerialPort GetPort()
        {
            if (!this.setUp) { this.SetUp(); }

            if (this.controller != null)
            {
                return this.controller.Port;
            }
            else { return null; }
        }

        /// <summary>
        /// Falls back to the configured name, so a port name is available even when no controller
        /// exists.
        /// </summary>
        public string GetPortName()
        {
            SerialPort sp = this.GetPort();
            if (sp == null)
            {
                return "COM" + Config.Settings.comPort;
            }
            else
            {
                return sp.PortName;
            }
        }

        /// <summary>
        /// Reports 1 for connected, 0 for disconnected and -1 for disabled to
        /// SerialConnectionStateChange, and returns the matching enum. Setup that fails while
        /// serial is enabled is reported as disabled. A controller that exists but whose Status is
        /// false is reported as disconnected.
        /// </summary>
        public SerialStatus CheckSerial()
        {
            if (!this.setUp)
            {
                this.SetUp();
            }

            if (Config.Settings.useSerial)
            {
                if (this.setUp && this.controller != null && this.controller.Status)
                {
                    Program.Controller.SerialConnectionStateChange(1);
                    return SerialStatus.CONNECTED;
                }
                else
                {
                    if (!this.setUp)
                    {
                        Program.Controller.SerialConnectionStateChange(-1);
                        return SerialStatus.DISABLED;
                    }
                    else
                    {
                        Program.Controller.SerialConnectionStateChange(0);
                        return SerialStatus.DISCONNECTED;
                    }
                }
            }
            else
            {
                Program.Controller.SerialConnectionStateChange(-1);
                return SerialStatus.DISABLED;
            }
        }

        /// <summary>
        /// Returns false without sending when setup fails. The raw response written to rawResult is
        /// discarded, and the result is delivered only through the callback.
        /// </summary>
        public bool SendCommand(ComController.Commands command, string screenId, ComController.ResponseReceivedDelegate callback)
        {
            bool setUp = this.setUp;
            if (!this.setUp) { setUp = this.SetUp(); }
            if (setUp)
            {
                string rawResult = "";
                return this.controller.SendCommand(command, screenId, callback, ref rawResult);
            }
            else { return false; }
        }

        /// <summary>
        /// Same flow as the enum overload, but takes the command as a string.
        /// </summary>
        public bool SendCommand(string command, string screenId, ComController.ResponseReceivedDelegate callback)
        {
            bool setUp = this.setUp;
            if (!this.setUp) { setUp = this.SetUp(); }
            if (setUp)
            {
                string rawResult = "";
                return this.controller.SendCommand(command, screenId, callback, ref rawResult);
            }
            else { return false; }
        }

        /// <summary>
        /// Same setup-then-send flow, but routed to the controller's SendCommandNew.
        /// </summary>
        public bool SendCommandNew(string command, string screenId, ComController.ResponseReceivedDelegate callback)
        {
            bool setUp = this.setUp;
            if (!this.setUp) { setUp = this.SetUp(); }
            if (setUp)
            {
                string rawResult = "";
                return this.controller.SendCommandNew(command, screenId, callback, ref rawResult);
            }
            else { return false; }
        }

        public bool SendCompleteCommand(string command, ComController.ResponseReceivedDelegate callback)
        {
            bool setUp = this.setUp;
            if (!this.setUp) { setUp = this.SetUp(); }
            if (setUp)
            {
                // Send the command without prefixing or suffixing
                string rawResult = "";
                return this.controller.SendCompleteCommand(command, callback, ref rawResult);
            }
            else { return false; }
        }

        /// <summary>
        /// Unlike GetPort, this does not trigger SetUp, so it returns null until setup has
        /// succeeded.
        /// </summary>
        public ComController GetComController() { return this.controller; }

    }
}
