using System.Net;

namespace ZeroHub.Engine.Logic.Protocol
{
    /// <summary>
    /// Says which client a connection event is about: its session id and its remote address.
    /// </summary>
    public class ClientEndPoint
    {
        public ClientEndPoint(Sid sid, IPEndPoint remoteEndPoint)
        {
            Sid = sid;
            RemoteEndPoint = remoteEndPoint;
        }

        public Sid Sid { get; private set; }

        public IPEndPoint RemoteEndPoint { get; private set; }
    }
}
