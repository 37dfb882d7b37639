using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Unity_Common_Lib;

namespace Unity.SocketCommunicator.SocketClient
{
    internal class SynchronousSocketClient
    {
        public SynchronousSocketClient()
        {
        }

        /// <summary>
        ///     Sends a single message to one specific ip/port and returns the response message
        /// </summary>
        /// <returns>Return the received response message</returns>
        public static string SendOneoffSocketMessage(string ip, int port, string message, out bool error)
        {
            try
            {
                // One receive fills at most 4096 bytes, so a longer reply comes back truncated.
                var bytes = new byte[4096];

                // Connect to a Remote server
                try
                {
                    Program.Controller.Log("Connecting to: " + ip + " on Port: " + port);
                    // Parse accepts only a literal address, not a host name; a bad string throws
                    // before any socket exists and lands in the outer catch.
                    IPAddress ipAddress = IPAddress.Parse(ip);
                    var remoteEP = new IPEndPoint(ipAddress, port);
                    // Create a TCP/IP  socket.
                    var sender = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    try
                    {
                        // Increased to allow for recovery of devices 
                        sender.SendTimeout = 10000;
                        sender.ReceiveTimeout = 10000;
                        // Connect the socket to the remote endpoint. Catch any errors.              
                        sender.Connect(remoteEP);
                        Program.Controller.Log("Socket connected to: " + sender.RemoteEndPoint.ToString(), LOG_TYPE.SUCCESS);
                        Program.Controller.Log("Message sent: " + message);
                        var packet = Encoding.ASCII.GetBytes(message);
                        // Text is ASCII encoded, so characters outside that range are sent as '?'.
                        var msgResult = sender.Send(packet);
                        Program.Controller.Log("Bytes Sent: " + msgResult);
                        // Only one Receive is made; the reply is whatever arrives first, and
                        // bytesReceived holds its byte count, not the data.
                        var bytesReceived = sender.Receive(bytes);
                        Program.Controller.Log("Bytes Received: " + bytesReceived);
                        var result = Encoding.ASCII.GetString(bytes, 0, bytesReceived);
                        Program.Controller.Log("Response: " + result);
                        // Release the socket.
                        sender.Shutdown(SocketShutdown.Both);
                        sender.Close();
                        // error is the only way to tell a reply from failure text, since both come
                        // back as the string result.
                        error = false;
                        return result;
                    }
                    catch (ArgumentNullException ae)
                    {
                        error = true;
                        return ae.Message;
                    }
                    catch (SocketException se)
                    {
                        // Socket errors return the message without logging it, unlike the other
                        // catches.
                        error = true;
                        return se.Message;
                    }
                    catch (Exception e)
                    {
                        Program.Controller.Log("SynchronousSocketClient. Exception: " + e.ToString(), LOG_TYPE.ERROR);
                        error = true;
                        return e.Message;
                    }
                    finally
                    {
                        // Released on failure too
                        sender.Close();
                    }
                }
                catch (Exception e)
                {
                    Program.Controller.Log("SynchronousSocketClient 1. Exception: " + e.ToString(), LOG_TYPE.ERROR);
                    error = true;
                    return e.Message;
                }
            }
            catch (Exception e)
            {
                Program.Controller.Log("Unable to Send One Off Socket Command. ERR: " + e.Message, LOG_TYPE.ERROR);
                error = true;
                return e.Message;
            }
        }
    }
}
