/*
 * Declares a callback signature that is handed one SocketResult value.
 */
using System.Net.Sockets;
using Unity.SocketCommunicator;
using Unity_Common_Lib;

namespace Unity.SocketCommunicator
{
    public delegate void ConnectionCallback(SocketResult result);
}
