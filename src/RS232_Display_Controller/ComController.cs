using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace RS232_Display_Controller.COMController
{
    /// <summary>
    /// Drives the displays on one serial port: sends framed commands and hands each reply to the
    /// caller's callback, from a reader thread, once it arrives.
    /// </summary>
    public class ComController : IDisposable
    {
        // Display manufacturers this can drive (all speak MDC)
        public enum ScreenType
        {
            Samsung
        }

        public enum Commands
        {
            PowerOn,
            PowerOff,
            PowerStatus
        }

        public delegate void LogDelegate(string message);
        public delegate void ResponseReceivedDelegate(CommandBuilder.CommandResponse response);

        // How long a reply is waited for
        private const int ResponseTimeout = 3000;

        public SerialPort Port { get; private set; }

        private ScreenType type;
        private LogDelegate Log;
        private CommandBuilder builder = new CommandBuilder();
        private ScreenBuilder screenBuilder = new ScreenBuilder();
        private Dictionary<Commands, string> commands = new Dictionary<Commands, string>();
        // Number of the latest frame sent: a reader waiting for an older reply stops
        private int sent;

        public ComController(string portName, ScreenType type, LogDelegate log)
        {
            this.type = type;
            this.Log = log;
            // MDC line: 9600 baud, 8 data bits, no parity, 1 stop bit, no flow control
            this.Port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One);
            this.Port.ReadTimeout = 100;
            this.Open();
        }

        public void InitializeCommands()
        {
            this.commands.Clear();
            switch (this.type)
            {
                case ScreenType.Samsung:
                    this.commands[Commands.PowerOn] = "11 01";
                    this.commands[Commands.PowerOff] = "11 00";
                    this.commands[Commands.PowerStatus] = "11";
                    break;
            }
        }

        // True when the port is open (it is opened again when it was closed)
        public bool Status
        {
            get { return this.Open(); }
        }

        private bool Open()
        {
            try
            {
                if (!this.Port.IsOpen)
                {
                    this.Port.Open();
                    this.Log("Opened " + this.Port.PortName);
                }
                return true;
            }
            catch (Exception e)
            {
                this.Log("Unable to open " + this.Port.PortName + ": " + e.Message);
                return false;
            }
        }

        public ScreenBuilder GetScreenBuilder() { return this.screenBuilder; }

        public bool SendCommand(Commands command, string screenId, ResponseReceivedDelegate callback, ref string raw)
        {
            return this.SendCommandNew(this.commands[command], screenId, callback, ref raw);
        }

        // command: the name of one of the Commands, in any case
        public bool SendCommand(string command, string screenId, ResponseReceivedDelegate callback, ref string raw)
        {
            return this.SendCommand((Commands)Enum.Parse(typeof(Commands), command, true), screenId, callback, ref raw);
        }

        // message: hex command and data bytes, framed for the screen ID
        public bool SendCommandNew(string message, string screenId, ResponseReceivedDelegate callback, ref string raw)
        {
            return this.Send(this.builder.BuildCommand(message, screenId), callback, ref raw);
        }

        // hex: a whole frame, sent as it is
        public bool SendCompleteCommand(string hex, ResponseReceivedDelegate callback, ref string raw)
        {
            return this.Send(HexToByte(hex), callback, ref raw);
        }

        private bool Send(byte[] frame, ResponseReceivedDelegate callback, ref string raw)
        {
            if (!this.Open()) { return false; }

            raw = BitConverter.ToString(frame).Replace("-", " ");
            int number;
            lock (this.Port)
            {
                number = ++this.sent;
                this.Port.DiscardInBuffer();
                this.Port.Write(frame, 0, frame.Length);
            }
            this.Log("Sent " + raw);

            new Thread(() => this.ReadResponse(number, callback)) { IsBackground = true }.Start();
            return true;
        }

        private void ReadResponse(int number, ResponseReceivedDelegate callback)
        {
            List<byte> buffer = new List<byte>();
            DateTime end = DateTime.Now.AddMilliseconds(ResponseTimeout);
            while (DateTime.Now < end)
            {
                lock (this.Port)
                {
                    if (number != this.sent) { return; }
                    try
                    {
                        buffer.Add((byte)this.Port.ReadByte());
                    }
                    catch (TimeoutException)
                    {
                        continue;
                    }
                    catch (Exception e)
                    {
                        this.Log("Reading the reply failed: " + e.Message);
                        return;
                    }
                }

                CommandBuilder.CommandResponse response = this.builder.ParseResponse(buffer);
                if (response != null)
                {
                    this.Log("Received " + response.data);
                    callback(response);
                    return;
                }
            }
            this.Log("No reply from the display on " + this.Port.PortName);
        }

        // "AA 11 01" or "AA1101" to bytes
        public static byte[] HexToByte(string hex)
        {
            hex = hex.Replace(" ", "");
            if (hex.Length % 2 != 0) { throw new FormatException("Odd number of hex digits in " + hex); }

            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        public void Dispose()
        {
            lock (this.Port)
            {
                this.sent++;
                this.Port.Dispose();
            }
        }
    }
}
