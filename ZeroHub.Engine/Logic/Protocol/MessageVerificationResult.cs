/*
 * Message verification outcomes; Normal is zero, so it is the enum's default.
 */
namespace ZeroHub.Engine.Logic.Protocol
{
    enum MessageVerificationResult
    {
        Normal = 0,
        Incore = 1
    }
}
