// Stands in for the outside MinimalisticTelnet library: the small telnet client that
// Command_BroadsignPush uses to talk to the BroadSign player's console on 127.0.0.1:2323.
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MinimalisticTelnet
{
    public class TelnetConnection
    {
        // How long Read waits for the first bytes, then how long the line must stay quiet.
        private const int FirstByteTimeoutMs = 2000;
        private const int QuietMs = 100;

        private readonly TcpClient tcpSocket;

        // Throws SocketException when nothing listens there.
        public TelnetConnection(string host, int port)
        {
            tcpSocket = new TcpClient(host, port);
        }

        public bool IsConnected
        {
            get { return tcpSocket.Connected; }
        }

        public void WriteLine(string cmd)
        {
            byte[] buf = Encoding.ASCII.GetBytes(cmd + "\n");
            tcpSocket.GetStream().Write(buf, 0, buf.Length);
        }

        // What arrives until the line goes quiet ("" when nothing comes).
        public string Read()
        {
            StringBuilder sb = new StringBuilder();
            int waited = 0;
            while (tcpSocket.Available == 0 && waited < FirstByteTimeoutMs)
            {
                Thread.Sleep(10);
                waited += 10;
            }
            while (tcpSocket.Available > 0)
            {
                byte[] buf = new byte[tcpSocket.Available];
                int n = tcpSocket.GetStream().Read(buf, 0, buf.Length);
                sb.Append(Encoding.ASCII.GetString(buf, 0, n));
                Thread.Sleep(QuietMs);
            }
            return sb.ToString();
        }
    }
}
