/*
 * Adds the received bytes to the connection's token for AsyncServer's OnDataReceived event.
 */
namespace ZeroHub.Engine.Network.Events
{
    public class DataReceivedSocketEventArgs : AsyncSocketEventArgs
    {
        public byte[] Data { get; private set; }

        public DataReceivedSocketEventArgs(SocketUserToken userToken, byte[] data)
            : base(userToken)
        {
            Data = data;
        }
    }
}
