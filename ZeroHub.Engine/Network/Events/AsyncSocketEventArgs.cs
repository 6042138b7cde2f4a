/*
 * Event data that carries the SocketUserToken of the connection a server event concerns.
 */
using System;

namespace ZeroHub.Engine.Network.Events
{
    public class AsyncSocketEventArgs : EventArgs
    {
        public SocketUserToken UserToken { get; private set; }

        public AsyncSocketEventArgs(SocketUserToken socketUserToken)
        {
            UserToken = socketUserToken;
        }        
    }
}
