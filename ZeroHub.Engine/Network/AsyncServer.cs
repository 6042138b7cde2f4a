/*
 * Accepts TCP clients on the configured endpoint and drives each connection with
 * SocketAsyncEventArgs. Start fills a stack with one receive args per allowed connection, each
 * with its own BufferManager region, then binds, listens and posts the first accept. A semaphore
 * of MaxConnections slots is taken before every accept and given back when a connection closes or
 * an accept fails. As a result, no more than MaxConnections connections hold a pooled args, and
 * Pop never meets an empty stack. Connects, received bytes and disconnects are reported through
 * the three events with the connection's SocketUserToken; each send uses a fresh args.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NLog;
using ZeroHub.Engine.Network.Events;

namespace ZeroHub.Engine.Network
{
    public partial class AsyncServer : IAsyncServer
    {
        private readonly Logger _logger = LogManager.GetLogger("Network.Server");
        private readonly IList<SocketUserToken> _connections = new List<SocketUserToken>();
        /// <summary>
        /// Pool of receive args filled by Start; one is popped per accepted connection and pushed
        /// back when that connection closes.
        /// </summary>
        private readonly Stack<SocketAsyncEventArgs> _asyncEventsArgsStack;
        private readonly Semaphore _maxConnectionsSemaphore;

        public event EventHandler<AsyncSocketEventArgs> OnClientConnected;
        public event EventHandler<DataReceivedSocketEventArgs> OnDataReceived;
        public event EventHandler<AsyncSocketEventArgs> OnClientDisconnected;

        public BufferManager BufferManager { get; private set; }
        public IPEndPoint ListeningEndPoint { get; private set; }
        public Socket Socket { get; private set; }
        public int MaxConnections { get; private set; }

        /// <summary>
        /// IPAddress.Parse throws on text that is not an IP address. Buffers are sized here for
        /// maxClients, but no args is created and nothing is bound until Start.
        /// </summary>
        public AsyncServer(INetworkConfiguration config, int maxClients)
        {
            this.ListeningEndPoint = new IPEndPoint(IPAddress.Parse(config.IP), config.Port);

            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Listening {0} endpoint", ListeningEndPoint);
            }

            BufferManager = new BufferManager(config.RecieveBuffer, maxClients);

            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Preparing buffers of {0} bytes for {1} clients", config.RecieveBuffer, maxClients);
            }

            Socket = new Socket(ListeningEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            this.MaxConnections = maxClients;

            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Maximum number of active connections: {0}", MaxConnections);
            }

            // Initial and maximum counts are equal, so every Release must follow a WaitOne; a
            // Release beyond the maximum throws SemaphoreFullException.
            _maxConnectionsSemaphore = new Semaphore(MaxConnections, MaxConnections);

            _asyncEventsArgsStack = new Stack<SocketAsyncEventArgs>(MaxConnections);
        }

        public void Start()
        {
            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Preparing event stack for {0} connections", MaxConnections);
            }

            // The stack must be filled before the first accept is posted, because an accept can
            // complete at once and pop from it.
            for (Int32 i = 0; i < MaxConnections; i++)
            {
                var asyncEventArgs = new SocketAsyncEventArgs();

                var buffer = BufferManager.AssociateBuffer();

                asyncEventArgs.SetBuffer(buffer.Array, buffer.Offset, buffer.Count);

                asyncEventArgs.Completed += AsyncEventCompleted;

                _asyncEventsArgsStack.Push(asyncEventArgs);
            }

            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Prepared event stack. Binding to IpEndPoint & starting listening");
            }


            Socket.Bind(ListeningEndPoint);

            Socket.Listen(100);

            _startAccept(null);
        }

        /// <summary>
        /// Called with null once from Start to create the accept args; after that, ProcessAccept
        /// passes the same args back in after each accept.
        /// </summary>
        private void _startAccept(SocketAsyncEventArgs asyncEventArgs)
        {
            if (asyncEventArgs == null)
            {
                asyncEventArgs = new SocketAsyncEventArgs();

                asyncEventArgs.Completed += AsyncEventCompleted;
            }
            else
            {
                // AcceptAsync needs AcceptSocket to be null or unconnected; the old value is the
                // accepted socket, which a pooled args now owns.
                asyncEventArgs.AcceptSocket = null;
            }

            // Blocks the calling thread while all MaxConnections slots are in use, until
            // ProcessClose or a failed accept releases one.
            _maxConnectionsSemaphore.WaitOne();

            // AcceptAsync returns false when it finished synchronously; Completed is then not
            // raised, so the result is handled here.
            if (!Socket.AcceptAsync(asyncEventArgs))
            {
                ProcessAccept(asyncEventArgs);
            }
        }

        /// <summary>
        /// Single Completed handler for the accept args, the pooled receive args and the per-send
        /// args; it routes on LastOperation.
        /// </summary>
        private void AsyncEventCompleted(object sender, SocketAsyncEventArgs e)
        {
            // determine which type of operation just completed and call the associated handler
            switch (e.LastOperation)
            {
                case SocketAsyncOperation.Accept:
                    {
                        ProcessAccept(e);
                        break;
                    }
                case SocketAsyncOperation.Disconnect:
                    {
                        ProcessClose(e);
                        break;
                    }
                case SocketAsyncOperation.Receive:
                    {
                        ProcessReceive(e);
                        break;
                    }
                case SocketAsyncOperation.Send:
                    {
                        ProcessSend(e);
                        break;
                    }
                default:
                    {
                        throw new ArgumentException("The last operation completed on the socket was not a receive or send");
                    }
            }
        }

        public void SendDataTo(SocketUserToken user, byte[] data)
        {
            // Each send gets its own args rather than one from the pool, and ProcessSend disposes
            // it once the send has completed.
            var e = new SocketAsyncEventArgs();
            e.UserToken = user;
            e.SetBuffer(data, 0, data.Length);
            e.Completed += AsyncEventCompleted;

            if (!user.Socket.SendAsync(e))
            {
                ProcessSend(e);
            }
        }

        private void ProcessSend(SocketAsyncEventArgs socketAsyncEventArgs)
        {
            socketAsyncEventArgs.Dispose();
        }

        private void ProcessReceive(SocketAsyncEventArgs socketAsyncEventArgs)
        {
            Int32 byteTransferred = socketAsyncEventArgs.BytesTransferred;

            _logger.Info("{0} => readed {1} bytes", socketAsyncEventArgs.UserToken, byteTransferred);

            if (socketAsyncEventArgs.SocketError == SocketError.Success && byteTransferred > 0)
            {
                Byte[] result;

                // Available counts bytes already queued on the socket beyond those that filled the
                // buffer. Example: 512 bytes received and 300 more queued gives an 812-byte
                // result; Receive writes the 300 from index 512 on, and BlockCopy below puts the
                // first 512 at index 0.
                if (socketAsyncEventArgs.AcceptSocket.Available > 0)
                {
                    Int32 additionalAvailable = socketAsyncEventArgs.AcceptSocket.Available;

                    result = new Byte[byteTransferred + additionalAvailable];

                    Int32 readed = socketAsyncEventArgs.AcceptSocket.Receive(result, byteTransferred, additionalAvailable, SocketFlags.None);

                    _logger.Info("{0} => read additionaly {1} bytes", socketAsyncEventArgs.AcceptSocket.RemoteEndPoint, readed);
                }
                else
                {
                    result = new Byte[byteTransferred];
                }

                Buffer.BlockCopy(socketAsyncEventArgs.Buffer, socketAsyncEventArgs.Offset, result, 0, byteTransferred);

                _logger.Info("{0} => data of length {1}", socketAsyncEventArgs.AcceptSocket.RemoteEndPoint, result.Length);

                InvokeOnDataRead(result, socketAsyncEventArgs.UserToken);

                // Re-arms the receive on the same args. A synchronous completion is handed to the
                // thread pool, so the stack does not grow with reads that complete synchronously.
                // A socket that the hub closed while handling the data is torn down here.
                if (!socketAsyncEventArgs.AcceptSocket.Connected)
                {
                    ProcessClose(socketAsyncEventArgs);
                }
                else if (!socketAsyncEventArgs.AcceptSocket.ReceiveAsync(socketAsyncEventArgs))
                {
                    ThreadPool.QueueUserWorkItem(state => ProcessReceive(socketAsyncEventArgs));
                }
            }
            else
            {
                // A zero-byte receive means the peer closed its side; it and any socket error both
                // end the connection.
                ProcessClose(socketAsyncEventArgs);
            }
        }

        private void InvokeOnDataRead(byte[] result, object userToken)
        {
            if (OnDataReceived != null)
            {
                OnDataReceived.Invoke(null, new DataReceivedSocketEventArgs((SocketUserToken)userToken, result));
            }
        }

        /// <summary>
        /// Runs for a failed or empty receive and for a socket the hub closed. Shutdown errors are
        /// ignored and Close always runs. The args returns to the pool before its slot is released,
        /// so a waiting accept finds one; it keeps its old AcceptSocket and token until
        /// ProcessAccept overwrites them.
        /// </summary>
        private void ProcessClose(SocketAsyncEventArgs socketAsyncEventArgs)
        {
            _logger.Info("{0} => disconnected", socketAsyncEventArgs.UserToken);

            var token = (SocketUserToken)socketAsyncEventArgs.UserToken;

            try
            {
                token.Socket.Shutdown(SocketShutdown.Both);
            }
            catch
            {
            }
            finally
            {
                token.Socket.Close();
            }

            InvokeOnClientDisconnected(token);

            lock (_asyncEventsArgsStack)
            {
                _asyncEventsArgsStack.Push(socketAsyncEventArgs);
            }
            _maxConnectionsSemaphore.Release();
        }

        private void InvokeOnClientDisconnected(object userToken)
        {
            if (OnClientDisconnected != null)
            {
                OnClientDisconnected.Invoke(null, new AsyncSocketEventArgs((SocketUserToken)userToken));
            }
        }

        private void ProcessAccept(SocketAsyncEventArgs socketAsyncEventArgs)
        {
            // A failed accept takes no pooled args: its slot is given back and the next accept is
            // posted.
            if (socketAsyncEventArgs.SocketError != SocketError.Success)
            {
                _maxConnectionsSemaphore.Release();
                _startAccept(socketAsyncEventArgs);
                return;
            }

            _logger.Info("{0} => connected", socketAsyncEventArgs.AcceptSocket.RemoteEndPoint);

            SocketAsyncEventArgs asyncEventArgs;

            // The pop is locked, as the push in ProcessClose is, because accept and close
            // completions can run on different threads.
            lock (_asyncEventsArgsStack)
            {
                asyncEventArgs = _asyncEventsArgsStack.Pop();
            }

            asyncEventArgs.AcceptSocket = socketAsyncEventArgs.AcceptSocket;
            // A new token per connection; this same object is what the connected, data and
            // disconnected events carry.
            asyncEventArgs.UserToken = new SocketUserToken(asyncEventArgs.AcceptSocket);

            // Raised before the first receive is posted, so handlers see the connection before any
            // data for it.
            InvokeOnClientConnected(asyncEventArgs.UserToken);

            if (!asyncEventArgs.AcceptSocket.ReceiveAsync(asyncEventArgs))
            {
                ProcessReceive(asyncEventArgs);
            }

            // The next accept is posted only after this connection's receive has started, and it
            // may block on the semaphore.
            _startAccept(socketAsyncEventArgs);
        }

        private void InvokeOnClientConnected(object userToken)
        {
            if (OnClientConnected != null)
            {
                OnClientConnected.Invoke(null, new AsyncSocketEventArgs((SocketUserToken)userToken));
            }
        }


        public void Stop()
        {
        }
    }
}
