namespace ZeroHub.Engine.Logic.Protocol
{
    /// <summary>
    /// Connection stages in ADC order; new users start at Protocol.
    /// </summary>
    public enum ProtocolState
    {
        Protocol,
        Identify,
        Verify,
        Normal
    }
}
