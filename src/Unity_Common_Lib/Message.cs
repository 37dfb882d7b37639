using System;
using System.Text;

namespace Unity_Common_Lib
{
    /// <summary>
    /// One message on the link to the central server. On the wire it is the UTF-8 text
    /// from, to, type, expectingResponse (1 or 0) and the Base64 payload, joined by byte 31,
    /// and then the end byte 3; Base64 keeps byte 3 out of the payload.
    /// </summary>
    public class Message
    {
        public const byte END_BYTE = 3;
        private const char SEPARATOR = (char)31;

        private readonly string from;
        private readonly string to;
        private readonly string type;
        private readonly bool expectingResponse;
        private byte[] payload = new byte[0];

        public Message(string from, string to, string type, bool expectingResponse)
        {
            this.from = from ?? "";
            this.to = to ?? "";
            this.type = type ?? "";
            this.expectingResponse = expectingResponse;
        }

        public string From() { return from; }

        public string To() { return to; }

        public string Type() { return type; }

        public bool ExpectingResponse() { return expectingResponse; }

        public string PayloadAsString()
        {
            return Encoding.UTF8.GetString(payload);
        }

        public void AddBytePayload(byte[] bytes)
        {
            payload = bytes ?? new byte[0];
        }

        public void AddStringPayload(string text)
        {
            AddBytePayload(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public byte[] ToBytes()
        {
            string text = string.Join(SEPARATOR.ToString(), from, to, type, expectingResponse ? "1" : "0",
                Convert.ToBase64String(payload));
            byte[] body = Encoding.UTF8.GetBytes(text.Replace(((char)END_BYTE).ToString(), ""));
            byte[] bytes = new byte[body.Length + 1];
            body.CopyTo(bytes, 0);
            bytes[body.Length] = END_BYTE;
            return bytes;
        }

        /// <summary>
        /// Reads the bytes before the end byte; null when they do not hold a message.
        /// </summary>
        public static Message FromBytes(byte[] bytes)
        {
            try
            {
                string[] parts = Encoding.UTF8.GetString(bytes).Split(SEPARATOR);
                if (parts.Length != 5 || (parts[3] != "1" && parts[3] != "0"))
                {
                    return null;
                }
                Message message = new Message(parts[0], parts[1], parts[2], parts[3] == "1");
                message.AddBytePayload(Convert.FromBase64String(parts[4]));
                return message;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
