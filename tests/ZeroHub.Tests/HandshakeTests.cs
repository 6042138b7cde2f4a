/*
 * Checks the hub's side of the opening handshake against a live hub, using the fixture that the
 * "Hub" collection shares. The first test reads the three lines the hub sends to a client that
 * supports BASE and TIGR. The second test refuses clients without TIGR and then shows that the hub
 * still serves other clients.
 */
using Xunit;

namespace ZeroHub.Tests
{
    [Collection("Hub")]
    public class HandshakeTests
    {
        private readonly HubFixture _hub;

        public HandshakeTests(HubFixture hub)
        {
            _hub = hub;
        }

        [Fact]
        public void SupWithBaseAndTigerGetsHubSupportsSidAndInformation()
        {
            using (var client = _hub.Connect())
            {
                // Expect skips every line up to the first one that starts with I, so this must be
                // the hub's first info line.
                Assert.Equal("ISUP ADBAS0 ADBASE ADTIGR", client.Expect("I"));
                Assert.Matches("^ISID [A-Z2-7]{4}$", client.Expect("I"));

                var inf = client.Expect("I");
                Assert.StartsWith("IINF ", inf);
                Assert.Contains(" NIzerohub", inf);
                Assert.Contains(" CT32", inf);
            }
        }

        /// <summary>
        /// Each refused client gives its slot back, so more of them than MaxClients still leave
        /// room for the next one.
        /// </summary>
        [Fact]
        public void SupWithoutTigerIsRefusedAndTheHubGoesOn()
        {
            using (var first = _hub.Connect())
            {
                // Runs MaxClients + 1 times (51 with the fixture's 50) while first holds a slot of
                // its own, so the next connection succeeds only if each refused client's slot was
                // released.
                for (int i = 0; i <= _hub.MaxClients; i++)
                {
                    using (var refused = _hub.Connect("HSUP ADBASE"))
                    {
                        Assert.StartsWith("ISTA 240 ", refused.Expect("ISTA"));
                        Assert.True(refused.IsDropped());
                    }
                }

                // A reply to first shows that the hub kept serving the connection it already had.
                first.Expect("ISID ");
                using (var next = _hub.Connect())
                {
                    Assert.StartsWith("ISUP ", next.Expect("I"));
                }
            }
        }
    }
}
