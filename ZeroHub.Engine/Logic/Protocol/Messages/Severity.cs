/*
 * Severity digit that STAProtocolMessage puts first in a status code.
 */
namespace ZeroHub.Engine.Logic.Protocol.Messages
{
    public enum Severity
    {
        Success = 0,
        Recoverable = 1,
        Error = 2
    }
}
