/*
 * Tests ProtocolMessage parsing, escaping, field lookup and writing, and Sid conversion and
 * equality, without starting a hub.
 */
using System.Collections.Generic;
using Xunit;
using ZeroHub.Engine.Logic;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Tests
{
    public class ProtocolMessageTests
    {
        public ProtocolMessageTests()
        {
            // MaxCommandLength is static and Parse rejects longer lines. Setting it to 4096 before
            // each test keeps a value left by other code from rejecting short lines.
            ProtocolMessage.MaxCommandLength = 4096;
        }

        [Fact]
        public void LineParsesIntoHeaderAndFieldsAndPrintsBackTheSame()
        {
            // Echo carries two sids: AAAC is the sender and AAAD the target. Unescaping turns \s
            // into a space, \\ into a backslash and \n into a newline. PMAAAC is the field PM with
            // the value AAAC.
            const string line = "EMSG AAAC AAAD hello\\sthere\\\\you\\nall PMAAAC\n";

            var message = Assert.Single(ProtocolMessage.Parse(line));

            Assert.Equal(ProtocolMessageType.Echo, message.Type);
            Assert.Equal("MSG", message.Command);
            Assert.True(message.HasSid);
            Assert.Equal(new Sid("AAAD"), message.TargetSid);
            // GetField(0) joins the empty name of the positional field with its value, giving just
            // the unescaped text.
            Assert.Equal("hello there\\you\nall", message.GetField(0));
            Assert.Equal("AAAC", message["PM"]);
            Assert.Null(message["NI"]);
            // Writing escapes the values again, so the output matches the input line exactly.
            Assert.Equal(line, message.ToString());
        }

        [Fact]
        public void FieldNamesAreWrittenInUpperCase()
        {
            var message = new ProtocolMessage(ProtocolMessageType.Info, "INF");
            message.AddField("ni", "zero hub");

            // "ni" is written as NI, and the space in the value is escaped as \s.
            Assert.Equal("IINF NIzero\\shub\n", message.ToString());
        }

        [Fact]
        public void ChunkYieldsEachLineAndSkipsKeepAlives()
        {
            // The empty line between the two messages is a keep-alive, so it yields no message.
            // ADBASE is read as the field AD with the value BASE.
            var messages = ProtocolMessage.Parse("HSUP ADBASE ADTIGR\n\nBINF AAAC NIme\n");

            Assert.Equal(2, messages.Count);
            Assert.Equal(new[] { "BASE", "TIGR" }, new[] { messages[0].Fields[0].Value, messages[0].Fields[1].Value });
            Assert.False(messages[0].HasSid);
            Assert.Equal("me", messages[1]["NI"]);
        }

        /// <summary>
        /// Each case fails a different check: X is not a type letter, HSUPX is five characters,
        /// BMSG lacks its sid, D needs two sids but has one, and 1 is not in the Base32 alphabet.
        /// </summary>
        [Theory]
        [InlineData("XSUP ADBASE\n")]
        [InlineData("HSUPX ADBASE\n")]
        [InlineData("BMSG\n")]
        [InlineData("DCTM AAAC\n")]
        [InlineData("BMSG AA1C hello\n")]
        public void UnreadableLineIsRefused(string line)
        {
            Assert.Throws<RawMessageParsingException>(() => ProtocolMessage.Parse(line));
        }

        [Fact]
        public void LineLongerThanMaxCommandLengthIsRefused()
        {
            // After the newline is split off the line has 10 + 4096 = 4106 characters, which is
            // more than 4096.
            Assert.Throws<RawMessageParsingException>(() => ProtocolMessage.Parse("BMSG AAAC " + new string('x', 4096) + "\n"));
        }

        [Fact]
        public void SidsOfOneValueAreEqualAndNewSidsDiffer()
        {
            // 33 is 1·32 + 1, so its four Base32 digits are 0, 0, 1, 1, which is "AABB".
            var clients = new Dictionary<Sid, string> { { new Sid(33), "user" } };

            Assert.Equal("user", clients[new Sid("AABB")]);
            Assert.Equal("AAAA", (string)new Sid(0));
            Assert.Equal("AAAB", (string)new Sid(1));
            // Each new Sid() takes the next value of a shared counter, so two in a row differ.
            Assert.NotEqual(new Sid(), new Sid());
        }
    }
}
