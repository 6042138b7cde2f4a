/*
 * Listening settings: a secure flag, buffer sizes, an IP address and a port.
 */
namespace ZeroHub.Engine 
{
    public interface INetworkConfiguration
    {
        bool Secure { get; }

		int RecieveBuffer { get; }

		int SendBuffer { get; }

        string IP { get; }

        int Port { get; }
    }
}
