/*
 * AsyncServer subclass that adds no behavior; each constructor passes its arguments unchanged to a
 * base constructor.
 */
using System;
using System.Net;

namespace ZeroHub.Engine.Network
{
    public class SecureAsyncServer : AsyncServer
    {
        public SecureAsyncServer(IPAddress ipAddress, Int32 port)
            : base(ipAddress, port)
        {
        }

        public SecureAsyncServer(INetworkConfiguration config, Int32 maxClients)
            : base(config, maxClients)
        {
        }
    }
}
