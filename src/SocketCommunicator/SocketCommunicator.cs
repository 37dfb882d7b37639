/*
 * Keeps a TCP link to the command server named CENTRAL and carries its messages. The constructor
 * starts a listener thread and a timer whose first tick fires at once. On each tick, if there is
 * no connection and no connect thread is running, the timer replaces the TcpClient and starts a
 * handshake thread. The handshake waits for a PING, answers with CONNECT carrying the PC name, and
 * reports through the stored callback. While connected, the listener reads END_BYTE-terminated
 * messages, stores the latest and passes each to SocketMessageHandler. Send and read failures come
 * back as SocketResult values and clear the connected flag, so the next tick reconnects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Reflection;
using Unity_Common_Lib;
using Unity.Classes;
using Unity.Config;

using System.Security.Principal;
using System.Management;
using System.Net.NetworkInformation;

namespace Unity.SocketCommunicator {
    /// <summary>
    /// Outcome of a connect, send or read. errorCode holds either one of SocketManager's negative
    /// codes or a socket error code, and response is set only by a successful read.
    /// </summary>
    public struct SocketResult {
        public bool success;
        public int errorCode;
        public string errorMessage;
        public Exception ex;
        public Message response;

        /// <summary>
        /// A boxed value matches only when it is a SocketResult. The exception and message are
        /// compared by reference, so two reads of identical content are not equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj != null && obj.GetType().IsAssignableFrom(typeof(SocketResult))) {
                SocketResult other = (SocketResult)obj;
                return success == other.success && errorCode == other.errorCode && errorMessage == other.errorMessage
                    && ex == other.ex && ReferenceEquals(response, other.response);
            }
            return false;
        }

        public override int GetHashCode() {
            // XOR of the field hashes with null counted as 0. Equal values, which share the same
            // references, always hash the same.
            return success.GetHashCode() ^ errorCode.GetHashCode()
                ^ (errorMessage != null ? errorMessage.GetHashCode() : 0)
                ^ (ex != null ? ex.GetHashCode() : 0)
                ^ (response != null ? response.GetHashCode() : 0);
        }

        public static bool operator ==(SocketResult left, SocketResult right) {
            return left.Equals(right);
        }

        public static bool operator !=(SocketResult left, SocketResult right) {
            return !left.Equals(right);
        }
    }

    public sealed class SocketManager : IDisposable {
        // for error codes see: http://msdn.microsoft.com/en-us/library/windows/desktop/ms740668(v=vs.85).aspx
        private static readonly string ERROR_SOCKET_EXCEPTION_MSG = "Look up error code at http://msdn.microsoft.com/en-us/library/windows/desktop/ms740668(v=vs.85).aspx";
        /// <summary>
        /// The class's own codes are negative, while socket error codes are positive Winsock
        /// numbers, so the two cannot collide.
        /// </summary>
        private static readonly int ERROR_CLIENT_CLOSED = -1;
        private static readonly string ERROR_CLIENT_CLOSED_MSG = "Tcp Client has been closed and cannot be reopened.";
        private static readonly int ERROR_NOT_CONNECTED = -2;
        private static readonly string ERROR_NOT_CONNECTED_MSG = "You are not connected";
        private static readonly int ERROR_CANT_WRITE = -3;
        private static readonly string ERROR_CANT_WRITE_MSG = "Stream not writable";
        private static readonly int ERROR_CANT_READ = -4;
        private static readonly string ERROR_CANT_READ_MSG = "Stream not readable";
        private static readonly int ERROR_NO_HELLO = -5;
        private static readonly string ERROR_NO_HELLO_MSG = "Central did not say hello properly";
        public static readonly string SERVER_NAME = "CENTRAL";

        public LogDelegate Log;
        /// <summary>
        /// Set by AsyncConnect and called by both the handshake thread and the listener's ping
        /// timeout. It stays null until the first connect.
        /// </summary>
        private ConnectionCallback m_callback;

        public ConnectionCallback Callback { get { return m_callback; } }

        private Thread messageListenerThread, connectThread;
        private System.Threading.Timer _timer;
        private TcpClient client;
        private string serverHost;
        private int serverPort;
        /// <summary>
        /// Set only after the handshake succeeds. Send and read failures and SyncClose clear it,
        /// and the listener reads only while it is true.
        /// </summary>
        private bool connected;
        /// <summary>
        /// Set when a ping is sent (SetExpectingPing), so that its reply is timed. The listener
        /// clears it while the link is down: Central sends PING unasked only in the handshake.
        /// </summary>
        private bool expectingPing = true;
        /// <summary>
        /// The listener loop's condition. Dispose clears it so the loop can end.
        /// </summary>
        private bool readIncoming = true;

        /// <summary>
        /// ConnectionUpdate sets this true on every tick.
        /// </summary>
        public bool IsUnitActive;

        /// <summary>
        /// The most recent message read by the listener, returned by GetMessage. It is null until
        /// the first message arrives.
        /// </summary>
        private Message _message;

        /// <summary>
        /// Gates the per-message log lines in SyncReadMessage.
        /// </summary>
        readonly bool LOG_MESSAGES = false;
        /*
         * Constructor does NOT make a connection
         */
        public SocketManager(LogDelegate Log) {
            this.Log = Log;
            // The client must exist before the listener and the timer start, because both use it.
            Reset();

            serverHost = Settings.commandServerHost;
            serverPort = Settings.commandServerPort;
            // The listener runs from construction, sleeping 200 ms per pass until a connection
            // exists.
            messageListenerThread = new Thread(thread_ReadIncoming);
            messageListenerThread.Name = "Incoming Message Listener";
            messageListenerThread.Start();

            Program.Controller.Log("Unity Central Interval: " + Settings.centralInterval, LOG_TYPE.NORMAL);
            // Each tick re-arms the timer as one-shot through Change, so the 60 s period applies
            // only until the first tick. After that the gap is centralInterval seconds; for
            // example, 30 gives 30000 ms.
            _timer = new System.Threading.Timer(ConnectionUpdate, null, 0, 60000);
        }

        /// <summary>
        /// Callers set this when they send a ping, and the listener starts timing the reply on its
        /// next pass.
        /// </summary>
        public void SetExpectingPing() {
            expectingPing = true;
        }

        /// <summary>
        /// Creates a fresh TcpClient because a closed one cannot be reused. The old client is
        /// closed here.
        /// </summary>
        public void Reset() {
            if (client != null) {
                client.Close();
            }
            client = new TcpClient();
            // SyncReadMessage also uses ReceiveTimeout as its own idle limit.
            client.SendTimeout = 10000;
            client.ReceiveTimeout = 10000;
        }

        /// <summary>
        /// The handshake thread reports through the stored callback, which stays in place for later
        /// ping timeouts.
        /// </summary>
        public void AsyncConnect(ConnectionCallback callback) {
            m_callback = callback;
            connectThread = new Thread(thread_AsyncConnect);
            connectThread.Name = "Socket Connection Thread";
            connectThread.Start(callback);
        }

        private void thread_AsyncConnect(object param) {
            SocketResult result = new SocketResult();
            try {
                // Cleared first so that the listener stays idle and the handshake's own read
                // receives the PING.
                connected = false;
                client.SendTimeout = 10000;
                client.ReceiveTimeout = 10000;
                // Blocks until connected. A refused or unreachable host raises a SocketException,
                // handled below.
                client.Connect(serverHost, serverPort);

                // expecting ping from central server
                SocketResult response = SyncReadMessage();
                // The first message must be PING. Any other message, or none within the idle
                // timeout, throws and is reported as ERROR_NO_HELLO by the general catch.
                if (!response.success || response.response.Type() != "PING") {
                    throw new Exception(SocketManager.ERROR_NO_HELLO_MSG);
                }

                // respond with connect
                Message connect = CreateMessage(SERVER_NAME, "CONNECT", false);
                List<byte> payload = new List<byte>();
                // The payload is byte 101 followed by the PC name in UTF-8; for example, the name
                // "PC1" gives 101, 0x50, 0x43, 0x31.
                payload.Add((byte)101);
                payload.AddRange(Encoding.UTF8.GetBytes(Program.Controller.Unit.PCName).ToList());
                connect.AddBytePayload(payload.ToArray());
                // A CONNECT that cannot be sent fails the handshake with the send's error.
                result = SyncSendMessage(connect);

                // The listener starts reading on its next pass once this is true.
                connected = result.success;
                // The callback runs on this worker thread, not on the UI thread.
                Callback(result);
            }
            catch (SocketException se) {
                UnityController.ExceptionToConsole(se);
                result.success = false;
                result.errorCode = se.ErrorCode;
                result.errorMessage = ERROR_SOCKET_EXCEPTION_MSG;
                result.ex = se;
                Callback(result);
            }
            catch (ObjectDisposedException ode) {
                UnityController.ExceptionToConsole(ode);
                result.success = false;
                result.errorCode = ERROR_CLIENT_CLOSED;
                result.errorMessage = ERROR_CLIENT_CLOSED_MSG;
                result.ex = ode;
                Callback(result);
            }
            catch (Exception e) {
                UnityController.ExceptionToConsole(e);
                result.success = false;
                result.errorCode = ERROR_NO_HELLO;
                result.errorMessage = ERROR_NO_HELLO_MSG;
                result.ex = e;
                Callback(result);
            }
            // Cleared so that Dispose skips the join and ConnectionUpdate may start a new
            // handshake.
            connectThread = null;
        }

        /*
         * Clean up resources/terminate threads - poor man's destructor
         */
        public void Dispose() {
            // Amounts to a permanent close: the DISCONNECT carries no RESTARTING payload.
            Dispose(false);
        }

        /// <summary>
        /// Waits up to 30 s for each worker thread to finish, and kills the whole process if one is
        /// still alive after that. The reconnect timer is disposed and readIncoming is cleared
        /// first, so that nothing connects again and the listener loop can exit.
        /// </summary>
        public void Dispose(bool temporary) {
            // The timer goes first so that no new handshake can start during shutdown.
            _timer.Dispose();
            readIncoming = false;
            if (connectThread != null && connectThread.IsAlive) {
                connectThread.Join(30000);
                if (connectThread != null && connectThread.IsAlive) {
                    Process.GetCurrentProcess().Kill();
                }
            }
            if (messageListenerThread != null && messageListenerThread.IsAlive) {
                messageListenerThread.Join(30000);
                if (messageListenerThread != null && messageListenerThread.IsAlive) {
                    Process.GetCurrentProcess().Kill();
                }
            }
            // Runs after both threads have stopped, so that no read competes with sending
            // DISCONNECT.
            SyncClose(temporary);
            readIncoming = false;
        }

        public void SyncClose(bool temporary) {
            // DISCONNECT is sent only when the handshake had completed, but the socket is closed
            // whenever it is connected at TCP level.
            if (client.Connected) {
                Message disconnect = CreateMessage(SERVER_NAME, "DISCONNECT", false);

                if (temporary) {
                    disconnect.AddStringPayload("RESTARTING");
                }
                if (connected) {
                    // The send result is ignored and the close goes ahead regardless.
                    SyncSendMessage(disconnect);
                }

                client.Close();
                connected = false;
            }
        }

        /// <summary>
        /// Writes the serialized message in one call and flushes it. A missing connection maps to
        /// -2, a closed client to -1, and an IOException to the wrapped socket error code. Each
        /// exception clears connected, so the next timer tick reconnects.
        /// </summary>
        public SocketResult SyncSendMessage(Message message) {
            SocketResult result = new SocketResult();
            NetworkStream stream = null;
            try {
                stream = client.GetStream();
                byte[] payload = message.ToBytes();
                if (stream.CanWrite) {
                    stream.Write(payload, 0, payload.Length);
                    stream.Flush();
                    result.success = true;
                }
                else {
                    // An unwritable stream gives -3 and leaves connected unchanged.
                    result.success = false;
                    result.errorCode = ERROR_CANT_WRITE;
                    result.errorMessage = ERROR_CANT_WRITE_MSG;
                    return result;
                }
                return result;
            }
            catch (ObjectDisposedException ode) {
                UnityController.ExceptionToConsole(ode);
                result.success = false;
                result.errorCode = ERROR_CLIENT_CLOSED;
                result.errorMessage = ERROR_CLIENT_CLOSED_MSG;
                result.ex = ode;
                connected = false;
                return result;
            }
            catch (InvalidOperationException ioe) {
                UnityController.ExceptionToConsole(ioe);
                result.success = false;
                result.errorCode = ERROR_NOT_CONNECTED;
                result.errorMessage = ERROR_NOT_CONNECTED_MSG;
                result.ex = ioe;
                connected = false;
                return result;
            } catch(IOException ioe) {
                UnityController.ExceptionToConsole(ioe);
                result.success = false;
                result.ex = ioe;
                // Stream writes wrap the underlying socket failure in an IOException, and its
                // error code is taken from there.
                if(ioe.InnerException.GetType() == typeof(SocketException)) {
                    SocketException se = (SocketException)ioe.InnerException;
                    result.errorCode = se.ErrorCode;
                    result.errorMessage = ERROR_SOCKET_EXCEPTION_MSG;
                    result.ex = se;
                }
                connected = false;
                return result;
            }
        }

        /// <summary>
        /// Reads one byte at a time until END_BYTE, polling every 200 ms while no data is waiting.
        /// The stopwatch restarts after each byte, so ReceiveTimeout limits idle time, not total
        /// time: with 10000 ms, a sender that sends a byte every second never times out. Failures
        /// map as in SyncSendMessage.
        /// </summary>
        public SocketResult SyncReadMessage() {
            SocketResult result = new SocketResult();
            NetworkStream stream = null;
            List<byte> bytes = new List<byte>();
            try {
                stream = client.GetStream();
                if (stream.CanRead) {
                    Stopwatch timer = Stopwatch.StartNew();
                    int value = -2;
                    bool end = false;
                    while (timer.ElapsedMilliseconds < client.ReceiveTimeout) {
                        if (stream.DataAvailable) {
                            value = stream.ReadByte();
                            // -1 means the peer has closed the stream.
                            if (value < 0) {
                                break;
                            }
                            // END_BYTE is dropped and not handed to Message.FromBytes.
                            if (value == Message.END_BYTE) {
                                end = true;
                                break;
                            }

                            timer.Restart();
                            bytes.Add((byte)value);
                        }
                        else {
                            Thread.Sleep(200);
                        }
                    }

                    try {
                        // There are three outcomes: a full frame gives success; bytes without
                        // END_BYTE or an unparsable frame are invalid; and no bytes at all means
                        // no message.
                        if (bytes.Count > 0) {
                            if (!end) {
                                throw new Exception();
                            }
                            Message msg = Message.FromBytes(bytes.ToArray());
                            if (msg == null) {
                                throw new Exception();
                            }

                            if (LOG_MESSAGES) {
                                Log("Received message from " + msg.From(), LOG_TYPE.WARNING);
                            }

                            result.success = true;
                            result.response = msg;
                            return result;
                        }
                        else {
                            string str = "No message received";
                            // An empty wait has error code 0 and keeps connected, so an idle link
                            // is not treated as broken.
                            result.success = false;
                            result.errorMessage = str;
                            return result;
                        }
                    }
                    catch (Exception e) {
                        UnityController.ExceptionToConsole(e);
                        string str = "Invalid message received from " + SERVER_NAME;
                        if (LOG_MESSAGES) {
                            Log(str, LOG_TYPE.ERROR);
                        }
                        // The consumed bytes are discarded and connected stays true, so the next
                        // read starts after the bad frame.
                        result.success = false;
                        result.errorMessage = str;
                        return result;
                    }
                }
                else {
                    // An unreadable stream gives -4.
                    result.success = false;
                    result.errorCode = ERROR_CANT_READ;
                    result.errorMessage = ERROR_CANT_READ_MSG;
                }
            }
            catch (ObjectDisposedException ode) {
                UnityController.ExceptionToConsole(ode);
                result.success = false;
                result.errorCode = ERROR_CLIENT_CLOSED;
                result.errorMessage = ERROR_CLIENT_CLOSED_MSG;
                result.ex = ode;
                connected = false;
                return result;
            }
            catch (InvalidOperationException ioe) {
                UnityController.ExceptionToConsole(ioe);
                result.success = false;
                result.errorCode = ERROR_NOT_CONNECTED;
                result.errorMessage = ERROR_NOT_CONNECTED_MSG;
                result.ex = ioe;
                connected = false;
                return result;
            }
            catch (IOException ioe) {
                UnityController.ExceptionToConsole(ioe);
                result.success = false;
                result.ex = ioe;
                if (ioe.InnerException.GetType() == typeof(SocketException)) {
                    SocketException se = (SocketException)ioe.InnerException;
                    result.errorCode = se.ErrorCode;
                    result.errorMessage = ERROR_SOCKET_EXCEPTION_MSG;
                    result.ex = se;
                }
                connected = false;
                return result;
            } 
            return result;
        }

        /// <summary>
        /// Returns the handshake flag, not the live socket state.
        /// </summary>
        public bool IsConnected() {
            return connected;
        }

        /// <summary>
        /// Every message is sent from the unit MAC held by Program.Controller, so the controller
        /// must exist before this is called.
        /// </summary>
        public static Message CreateMessage(string to, string type, bool expectingResponse) {
            return new Message((Program.Controller.Unit.macFilter.mac), to, type, expectingResponse);
        }

        /// <summary>
        /// Each connected pass reads one message, which can take up to the idle timeout, and then
        /// sleeps 200 ms.
        /// </summary>
        private void thread_ReadIncoming() {
            Stopwatch pingTimer = new Stopwatch();
            while (readIncoming) {
                if (connected) {
                    SocketResult messageResult = SyncReadMessage();
                    // The first pass after a ping is sent starts the stopwatch. A later pass that
                    // finds more than ReceiveTimeout elapsed without a PING reports a failed
                    // result with code 0 and stops expecting. Because each empty read waits about
                    // 10 s, this is usually the second empty pass.
                    if (expectingPing) {
                        if (pingTimer.IsRunning) {
                            if (pingTimer.ElapsedMilliseconds > client.ReceiveTimeout) {
                                SocketResult result = new SocketResult();
                                result.success = false;
                                // Null until AsyncConnect has been called.
                                if (Callback != null) {
                                    Callback(result);
                                }
                                expectingPing = false;
                                pingTimer.Stop();
                            }
                        }
                        else {
                            pingTimer.Restart();
                        }
                        if (messageResult.success && messageResult.response != null) {
                            if (messageResult.response.Type() == "PING") {
                                pingTimer.Stop();
                                expectingPing = false;
                            }
                        }
                    }

                    // Every successful message, PING included, is logged, stored and dispatched.
                    if (messageResult.success && messageResult.response != null) {
                        Log("Message received from Central: " + messageResult.response.Type() + (messageResult.response.PayloadAsString().Length > 0 ? " - " + messageResult.response.PayloadAsString() : ""), LOG_TYPE.SUCCESS);
                        _message = messageResult.response;
                        SocketMessageHandler.AsyncHandle(messageResult.response);
                    }
                }
                else {
                    expectingPing = false;
                    pingTimer.Stop();
                }
                Thread.Sleep(200);
            }
            // Cleared so that Dispose skips joining a thread that has already ended.
            messageListenerThread = null;
        }//thread_read

        /// <summary>
        /// Runs on a thread-pool thread. Its catch keeps exceptions from escaping, since an
        /// unhandled exception on a pool thread ends the process.
        /// </summary>
        private void ConnectionUpdate(object param)
        {
            try {
                Program.Controller.Log("SocketManager. Checking if Unit is active...", LOG_TYPE.NORMAL);

                IsUnitActive = true;

                // Reset replaces the client before connecting, because a client that has failed or
                // closed cannot connect again. A connect still under way is left to finish.
                if (!IsConnected() && (connectThread == null || !connectThread.IsAlive))
                {
                    Reset();
                    AsyncConnect(Program.Controller.SocketConnectionStateChange);
                }
                _timer.Change(Settings.centralInterval * 1000, -1);
            }
            catch (Exception eee)
            {
                Program.Controller.Log("ConnectionUpdate. Exception: " + eee.Message, LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// Returns the latest message, which the listener may replace at any moment.
        /// </summary>
        public Message GetMessage() {
            return _message;
        }
    }
}
