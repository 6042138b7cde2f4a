/*
 * Hub engine contract. It has the lifecycle methods Init, Start and Stop, and the shared client
 * dictionary. It also has events for connections and disconnections, received messages, SUP and
 * INF receipt and processing, MSG receipt, and users joining the hub.
 */
using System;

namespace ZeroHub.Engine.Logic
{
    public interface IHubEngine
    {
        event HubNetworkEventHandler OnConnected;
        event HubNetworkEventHandler OnDisconnected;

        event EventHandler<ProtocolMessageEventArgs> OnMessageRecieved;
        event EventHandler<ProtocolMessageEventArgs> OnSUPMessageRecieved;
        event EventHandler<ProtocolMessageEventArgs> OnSUPMessageProcessed;

        event EventHandler<ProtocolMessageEventArgs> OnINFMessageRecieved;
        event EventHandler<ProtocolMessageEventArgs> OnINFMessageProcessed;

        event EventHandler<ProtocolMessageEventArgs> OnMSGMessageRecieved;

        event HubCausedEventHandler OnUserJoinedHub;

        void Init();

        void Start();

        void Stop();

        IEntitiesDictionary Clients { get; }
    }
}
