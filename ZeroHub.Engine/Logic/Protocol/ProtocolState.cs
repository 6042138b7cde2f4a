namespace ZeroHub.Engine.Logic.Protocol
{
    /// <summary>
    /// Connection stages in ADC order; new users start at Protocol. Unknown is the state nobody
    /// has set, as on the hub's own entity.
    /// </summary>
    public enum ProtocolState
    {
        Unknown,
        Protocol,
        Identify,
        Verify,
        Normal
    }
}
