using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZeroHub.Engine;
using ZeroHub.Engine.Utilities;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZeroHub.Tests
{
    /// <summary>
    /// The engine as the program starts it, on a free port of 127.0.0.1, with the built
    /// ZeroHub.Extensions.dll.
    /// </summary>
    public class HubFixture : IEngineConfiguration, INetworkConfiguration, IPersistanceConfiguration,
        ILoggingConfiguration, IExtensionsConfiguration, IExtensionConfiguration
    {
        public HubFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Engine = new global::ZeroHub.Engine.Engine(this);
            Engine.Start();
        }

        public global::ZeroHub.Engine.Engine Engine { get; private set; }

        public bool Debug { get { return true; } }
        public int MaxClients { get { return 50; } }
        public bool RegisteredOnly { get { return false; } }
        public int MaxCommandLength { get { return 4096; } }
        public INetworkConfiguration Network { get { return this; } }
        public IPersistanceConfiguration Persistance { get { return this; } }
        public ILoggingConfiguration Logging { get { return this; } }
        IExtensionsConfiguration IEngineConfiguration.Extensions { get { return this; } }

        public bool Secure { get { return false; } }
        public int RecieveBuffer { get { return 8192; } }
        public int SendBuffer { get { return 8192; } }
        public string IP { get { return "127.0.0.1"; } }
        public int Port { get; private set; }

        public bool Enabled { get { return true; } }
        public bool AutoRepairStructure { get { return true; } }

        IExtensionConfiguration[] IExtensionsConfiguration.Extensions { get { return new IExtensionConfiguration[] { this }; } }
        public string Path { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "ZeroHub.Extensions.dll"); } }

        public AdcClient Connect(string supports = "HSUP ADBASE ADTIGR")
        {
            var client = new AdcClient(Port);
            client.Send(supports);
            return client;
        }

        /// <summary>
        /// Handshake and INF with a PID whose Tiger hash is the CID (unless told otherwise); waits
        /// for the hub's INF, not for the user's own.
        /// </summary>
        public AdcClient Identify(string nick, string supports = "HSUP ADBASE ADTIGR", bool wrongPid = false)
        {
            var client = Connect(supports);
            client.Sid = client.Expect("ISID ").Substring(5);
            client.Expect("IINF ");

            var pid = RandomNumberGenerator.GetBytes(24);
            var cid = new Tiger().ComputeHash(wrongPid ? RandomNumberGenerator.GetBytes(24) : pid);
            client.Send(string.Format("BINF {0} ID{1} PD{2} NI{3} SL1", client.Sid, Base32.Encode(cid, false),
                                      Base32.Encode(pid, false), nick));
            return client;
        }
    }

    [CollectionDefinition("Hub")]
    public class HubCollection : ICollectionFixture<HubFixture>
    {
    }

    /// <summary>
    /// An ADC client over TCP that reads the hub's lines one by one.
    /// </summary>
    public class AdcClient : IDisposable
    {
        private readonly TcpClient _tcp;
        private readonly StreamReader _reader;

        public AdcClient(int port)
        {
            _tcp = new TcpClient("127.0.0.1", port);
            _tcp.ReceiveTimeout = 5000;
            _reader = new StreamReader(_tcp.GetStream(), Encoding.UTF8);
        }

        public string Sid { get; set; }

        public void Send(string line)
        {
            var bytes = Encoding.UTF8.GetBytes(line + "\n");
            _tcp.GetStream().Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads up to the first line that starts with the prefix and returns it; the lines before
        /// it are skipped.
        /// </summary>
        public string Expect(string prefix)
        {
            string line;
            while ((line = _reader.ReadLine()) != null)
            {
                if (line.StartsWith(prefix))
                    return line;
            }
            throw new EndOfStreamException("Closed before a line starting with " + prefix);
        }

        /// <summary>
        /// The next line that is not an INF or QUI, which other clients' coming and going send.
        /// </summary>
        public string Next()
        {
            string line;
            do
            {
                line = _reader.ReadLine();
            } while (line != null && (line.Substring(1, 3) == "INF" || line.Substring(1, 3) == "QUI"));
            return line;
        }

        /// <summary>
        /// True when the hub closes the connection (after whatever it still sends).
        /// </summary>
        public bool IsDropped()
        {
            try
            {
                while (_reader.ReadLine() != null)
                {
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            _tcp.Close();
        }
    }
}
