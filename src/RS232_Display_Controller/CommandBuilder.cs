using System;
using System.Collections.Generic;
using System.Linq;
using RS232_Display_Controller.COMController;

namespace RS232_Display_Controller
{
    /// <summary>
    /// Frames commands in the MDC protocol of commercial displays and reads their replies.
    /// Command: AA cmd id len data.. cs. Reply: AA FF id len 'A'|'N' cmd values.. cs, where len
    /// counts the bytes between it and the checksum, and the checksum is the low byte of the sum
    /// of every byte after the header. ID FE addresses every display (none of them answers).
    /// </summary>
    public class CommandBuilder
    {
        public class CommandResponse
        {
            // "id:ACK|NAK:cmd:values", e.g. "1:ACK:11:01"
            public string data;
        }

        public const byte Header = 0xAA;
        public const byte Reply = 0xFF;
        public const byte AllScreens = 0xFE;

        public static byte Checksum(IEnumerable<byte> bytes)
        {
            return (byte)bytes.Sum(b => b);
        }

        // message: hex bytes, the command then its data; screenId: decimal ID, or "*" for all
        public byte[] BuildCommand(string message, string screenId)
        {
            byte[] body = ComController.HexToByte(message);
            byte id = screenId.EndsWith("*") ? AllScreens : Convert.ToByte(screenId);

            List<byte> frame = new List<byte> { Header, body[0], id, (byte)(body.Length - 1) };
            frame.AddRange(body.Skip(1));
            frame.Add(Checksum(frame.Skip(1)));
            return frame.ToArray();
        }

        /// <summary>
        /// Reads a reply from the bytes received so far: null until a whole frame with a good
        /// checksum is there. Bytes before a header, and frames with a bad checksum, are dropped.
        /// </summary>
        public CommandResponse ParseResponse(List<byte> buffer)
        {
            while (buffer.Count > 0)
            {
                if (buffer[0] != Header || (buffer.Count > 1 && buffer[1] != Reply))
                {
                    buffer.RemoveAt(0);
                    continue;
                }
                if (buffer.Count < 4 || buffer.Count < buffer[3] + 5) { return null; }

                int length = buffer[3];
                if (length < 2 || Checksum(buffer.Skip(1).Take(length + 3)) != buffer[length + 4])
                {
                    buffer.RemoveAt(0);
                    continue;
                }

                string ack = buffer[4] == 'A' ? "ACK" : "NAK";
                string values = BitConverter.ToString(buffer.Skip(6).Take(length - 2).ToArray()).Replace("-", "");
                CommandResponse response = new CommandResponse { data = buffer[2] + ":" + ack + ":" + buffer[5].ToString("X2") + ":" + values };
                buffer.RemoveRange(0, length + 5);
                return response;
            }
            return null;
        }
    }
}
