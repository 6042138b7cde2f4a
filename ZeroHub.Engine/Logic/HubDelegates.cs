/*
 * Delegate types for engine events about an entity or a client endpoint, and for message handlers
 * that return a bool.
 */
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic
{
    public delegate void HubCausedEventHandler(AbstractEntity entity);

    public delegate void HubDataRecievedEventHandler(ClientEndPoint clientEndPoint, byte[] data);

    public delegate void HubNetworkEventHandler(ClientEndPoint clientEndPoint);

    public delegate bool MessageHandler(UserEntity user, ProtocolMessage message);
}
