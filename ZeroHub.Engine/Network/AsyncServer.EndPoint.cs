/*
 * Builds a TCP server bound to one address and port. The connection limit sets both the semaphore
 * that admits clients and the capacity of the stack of reusable socket event args.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZeroHub.Engine.Network
{
    public partial class AsyncServer
    {
        private const Int32 DefaultBufferSize = 8192;
        private const Int32 DefaultMaxConnections = 100;

        /// <summary>
        /// Listens on the given address and port with 8192-byte buffers for up to 100 clients.
        /// </summary>
        public AsyncServer(IPAddress ipAddress, Int32 port)
        {
            ListeningEndPoint = new IPEndPoint(ipAddress, port);
            BufferManager = new BufferManager(DefaultBufferSize, DefaultMaxConnections);
            // The socket takes the endpoint's address family, so an IPv6 address gives an IPv6
            // socket.
            Socket = new Socket(ListeningEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            MaxConnections = DefaultMaxConnections;
            // Starts full at 100, so 100 clients can hold a permit before the next one has to wait
            // for a release.
            _maxConnectionsSemaphore = new Semaphore(MaxConnections, MaxConnections);
            _asyncEventsArgsStack = new Stack<SocketAsyncEventArgs>(MaxConnections);
        }
    }
}
