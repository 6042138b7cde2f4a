/*
 * Engine settings exposed as get-only properties: debug mode, client limits, registration and
 * command length rules, and sections for network, persistence, logging and extensions.
 */
namespace ZeroHub.Engine
{
    public interface IEngineConfiguration
    {
        bool Debug { get; }

        int MaxClients { get; }

        bool RegisteredOnly { get; }

        int MaxCommandLength { get; }

        INetworkConfiguration Network { get; }

        IPersistanceConfiguration Persistance { get; }

        ILoggingConfiguration Logging { get; }

        IExtensionsConfiguration Extensions { get; }
    }
}
