/*
 * Protocol message types; Incorrect is zero, so an unset value reads as Incorrect.
 */
namespace ZeroHub.Engine.Logic.Protocol
{
    public enum ProtocolMessageType
    {
        Incorrect = 0,
        Broadcast = 1,
        Client = 2,
        Direct = 3,
        Echo = 4,
        Feature = 5,
        Hub = 6,
        Info = 7,
        UDP = 8
    }
}
