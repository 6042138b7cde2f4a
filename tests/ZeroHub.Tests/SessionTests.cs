/*
 * End-to-end tests that connect ADC clients to a shared hub fixture and check line by line what
 * each client receives. Join identifies a user and consumes that user's own INF and the hub
 * greeting, so each test starts reading right after login. The tests cover broadcast, echo and
 * direct routing, several commands arriving in one chunk, a user who has not finished identifying,
 * chat commands, an extension reply and a refused login. Every test reads replies in the order the
 * hub must send them, so a missing or extra line shows up as a mismatch on the next read.
 */
using Xunit;
using ZeroHub.Engine.Logic;
using ZeroHub.Engine.Logic.Commands;
using ZeroHub.Engine.Logic.Protocol.Messages;

namespace ZeroHub.Tests
{
    /// <summary>
    /// xUnit gives every class in the "Hub" collection the same HubFixture instance and does not
    /// run them in parallel, so users from other tests may still be connected.
    /// </summary>
    [Collection("Hub")]
    public class SessionTests
    {
        private readonly HubFixture _hub;

        public SessionTests(HubFixture hub)
        {
            _hub = hub;
        }

        /// <summary>
        /// Waits for the user's own BINF, then checks the greeting sent from SID AAAB, where ADC
        /// escapes spaces as \s.
        /// </summary>
        private AdcClient Join(string nick, string supports = "HSUP ADBASE ADTIGR")
        {
            var client = _hub.Identify(nick, supports);
            client.Expect("BINF " + client.Sid + " ");
            Assert.Equal("BMSG AAAB HEllo\\s" + nick + "\\sat\\sZeroHub!", client.Expect("BMSG AAAB "));
            return client;
        }

        [Fact]
        public void TwoUsersIdentifyChatSearchConnectAndLeave()
        {
            using (var alice = Join("alice"))
            {
                var bob = _hub.Identify("bob");
                // Bob joins after alice, so bob is told about alice and alice then gets bob's INF.
                Assert.Contains(" NIalice", bob.Expect("BINF " + alice.Sid));
                Assert.Contains(" NIbob", alice.Expect("BINF " + bob.Sid));
                bob.Expect("BMSG AAAB HEllo\\sbob");

                var chat = "BMSG " + alice.Sid + " hi\\sall";
                alice.Send(chat);
                Assert.Equal(chat, bob.Next());
                // A BMSG broadcast is also delivered back to its sender.
                Assert.Equal(chat, alice.Next());

                // EMSG goes to the target and is echoed to the sender; the trailing PM field
                // carries the sender's SID.
                var pm = string.Format("EMSG {0} {1} secret PM{0}", alice.Sid, bob.Sid);
                alice.Send(pm);
                Assert.Equal(pm, bob.Next());
                Assert.Equal(pm, alice.Next());

                // The line after a search in the same chunk is handled too.
                var search = "BSCH " + alice.Sid + " ANfoo TOt1";
                // Both commands go out in one write, separated only by a newline.
                alice.Send(search + "\n" + chat);
                Assert.Equal(search, bob.Next());
                Assert.Equal(chat, bob.Next());
                Assert.Equal(search, alice.Next());
                Assert.Equal(chat, alice.Next());

                var result = string.Format("DRES {0} {1} FNfoo SI1 SL1 TOt1", bob.Sid, alice.Sid);
                bob.Send(result);
                // D-type messages go only to the target SID, so bob's DRES reaches just alice.
                Assert.Equal(result, alice.Next());

                var connect = string.Format("DCTM {0} {1} ADC/1.0 4000 tok", alice.Sid, bob.Sid);
                alice.Send(connect);
                Assert.Equal(connect, bob.Next());

                var reverse = string.Format("DRCM {0} {1} ADC/1.0 tok", bob.Sid, alice.Sid);
                bob.Send(reverse);
                Assert.Equal(reverse, alice.Next());

                // Had the hub sent any of the three back to its sender, it would come first here.
                var end = "BMSG " + alice.Sid + " end";
                alice.Send(end);
                Assert.Equal(end, bob.Next());
                Assert.Equal(end, alice.Next());

                // Closing bob's connection must make the hub announce his quit to alice.
                bob.Dispose();
                alice.Expect("IQUI " + bob.Sid);
            }
        }

        [Fact]
        public void UserStillIdentifyingDoesNotKeepOthersOut()
        {
            // This connection gets the hub's IINF but never sends its own INF, so it stays
            // mid-login while peggy joins.
            using (var waiting = _hub.Connect())
            {
                waiting.Expect("IINF ");
                Join("peggy").Dispose();
            }
        }

        [Fact]
        public void BurstLongerThanTheReceiveBufferArrivesWhole()
        {
            using (var grace = Join("grace"))
            {
                // Each line carries 3000 payload characters, and four of them are sent in a single
                // write.
                var chat = "BMSG " + grace.Sid + " " + new string('x', 3000);
                grace.Send(chat + "\n" + chat + "\n" + chat + "\n" + chat);

                for (int i = 0; i < 4; i++)
                {
                    Assert.Equal(chat, grace.Next());
                }
            }
        }

        [Fact]
        public void ChatCommandRunsItsHandlerAndIsNotBroadcast()
        {
            // The cast reaches UserCommands, which is declared on ADCHubEngine.
            var hub = (ADCHubEngine)_hub.Engine.Hub;
            // The handler answers only the caller and returns true; "ping" and "p" are both
            // registered as names.
            hub.UserCommands.AddCommand(new UserCommand((user, message) =>
                {
                    user.SendMessage(new STAProtocolMessage(Severity.Success, ErrorCode.Generic, "pong"));
                    return true;
                }, "ping", "p"));

            using (var carol = Join("carol"))
            using (var dave = Join("dave"))
            {
                carol.Send("BMSG " + carol.Sid + " +p\\snow");
                Assert.Equal("ISTA 000 pong", carol.Next());

                var plain = "BMSG " + carol.Sid + " plain";
                carol.Send(plain);
                // Dave's first line is the plain chat, which shows the "+p" command line was never
                // relayed to him.
                Assert.Equal(plain, dave.Next());
            }
        }

        [Fact]
        public void ExtensionGreetsUcmdUserOnEachInf()
        {
            // ADUCM0 is added to the supports so the extension treats erin as a UCMD user.
            using (var erin = Join("erin", "HSUP ADBASE ADTIGR ADUCM0"))
            {
                erin.Send("BINF " + erin.Sid + " DEhere");
                Assert.Equal("ISTA 000 HELLO!!!!", erin.Next());
            }
        }

        [Fact]
        public void RefusedPidAndAbsentTargetLeaveTheHubServing()
        {
            using (var frank = Join("frank"))
            using (var mallory = _hub.Identify("mallory", wrongPid: true))
            {
                // The wrong PID gets an ISTA 227 status, after which the hub drops the connection.
                Assert.StartsWith("ISTA 227 ", mallory.Expect("ISTA"));
                Assert.True(mallory.IsDropped());

                // AAZZ is not a connected SID, so this PM has no recipient and frank gets no
                // reply.
                frank.Send(string.Format("EMSG {0} AAZZ lost PM{0}", frank.Sid));
                var chat = "BMSG " + frank.Sid + " still\\shere";
                frank.Send(chat);
                Assert.Equal(chat, frank.Next());

                // A joining user needs the entities' write lock.
                using (var oscar = Join("oscar"))
                {
                    Assert.Contains(" NIoscar", frank.Expect("BINF " + oscar.Sid));
                }
            }
        }
    }
}
