/*
 * Declares no members, so any class can stand as the logging configuration.
 */
namespace ZeroHub.Engine
{
    public interface ILoggingConfiguration
    {
    }
}
