namespace RS232_Display_Controller.Classes
{
    /// <summary>
    /// One row of the RS232 command set: the key typed after "rs", the message (hex bytes: a
    /// command and its fixed data, or a whole frame when FullorMessageCommand is "Full") and the
    /// operation ("Read" or "Write").
    /// </summary>
    public class RSFormat
    {
        public string key;
        public string message;
        public string FullorMessageCommand;
        public string operation;
    }
}
