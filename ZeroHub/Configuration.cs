/*
 * Supplies the engine with a fixed set of settings, each value hard-coded in a getter rather than
 * read from a file or arguments. The outer class holds the general limits and flags. Its
 * constructor builds one instance of each nested section class and exposes them through
 * interface-typed properties. Because the nested classes are private, code outside this class
 * reaches the network, persistence, logging and extension settings only through those engine
 * interfaces.
 */
using System.Net;

namespace ZeroHub
{
    class Configuration : Engine.IEngineConfiguration
    {
        /// <summary>
        /// Returns a new instance on each call, so callers never share one object; since all values
        /// are constant, any two instances give the same answers.
        /// </summary>
        public static Configuration Default()
        {
            return new Configuration();
        }

        /// <summary>
        /// The sections are created once here and their setters are private, so the references
        /// cannot change after construction.
        /// </summary>
        public Configuration()
        {
            this.Network = new NetworkConfiguration();
            this.Logging = new LoggingConfiguration();
            this.Extensions = new ExtensionsConfiguration();
            this.Persistance = new PersistanceConfiguration();
        }

        public bool Debug
        {
            get
            {
                return true;
            }
        }

        public int MaxClients
        {
            get
            {
                return 100;
            }
        }

        public int MaxCommandLength
        {
            get
            {
                return 4096;
            }
        }

        public bool RegisteredOnly
        {
            get
            {
                return false;
            }
        }

        public Engine.INetworkConfiguration Network
        {
            get;
            private set;
        }

        public Engine.IPersistanceConfiguration Persistance
        {
            get;
            private set;
        }

        public Engine.ILoggingConfiguration Logging
        {
            get;
            private set;
        }

        public Engine.IExtensionsConfiguration Extensions
        {
            get;
            private set;
        }

        class PersistanceConfiguration : Engine.IPersistanceConfiguration
        {
            public bool Enabled
            {
                get
                {
                    return true;
                }
            }

            public bool AutoRepairStructure
            {
                get
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Its members are explicit interface implementations, reachable only through an
        /// Engine.INetworkConfiguration reference such as the Network property.
        /// </summary>
        class NetworkConfiguration : Engine.INetworkConfiguration
        {
            bool Engine.INetworkConfiguration.Secure
            {
                get
                {
                    return false;
                }
            }

            int Engine.INetworkConfiguration.RecieveBuffer
            {
                get
                {
                    return 8192;
                }
            }

            int Engine.INetworkConfiguration.SendBuffer
            {
                get
                {
                    return 8192;
                }
            }

            string Engine.INetworkConfiguration.IP
            {
                get
                {
                    return IPAddress.Any.ToString();
                }
            }

            int Engine.INetworkConfiguration.Port
            {
                get
                {
                    return 412;
                }
            }
        }

        class LoggingConfiguration : Engine.ILoggingConfiguration
        {
        }

        class ExtensionsConfiguration : Engine.IExtensionsConfiguration
        {
            class ExtensionConfiguration : Engine.IExtensionConfiguration
            {
                public string Path
                {
                    get;
                    set;
                }
            }

            /// <summary>
            /// Each read builds a new array and a new entry, so a Path set on a returned entry is
            /// not kept for later reads.
            /// </summary>
            public Engine.IExtensionConfiguration[] Extensions
            {
                get
                {
                    return new Engine.IExtensionConfiguration[] { new ExtensionConfiguration { Path = "ZeroHub.Extensions.dll" } };
                }
            }
        }
    }
}
