using System;
using System.Threading;

namespace ZeroHub.Engine.Logic.Protocol
{
    /// <summary>
    /// ADC session id: 20 bits written as four Base32 characters. Sid(0) is the hub (AAAA); new
    /// Sid() hands out the next value of a counter that skips the hub's and the bot's. Two Sids of
    /// the same value are equal.
    /// </summary>
    public struct Sid
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        private const int MaxValue = (1 << 20) - 1;

        // 0 and 1 are the hub and the bot, so connecting users start at 2.
        private static int _lastIssued = 1;

        private readonly int _value;

        public Sid()
        {
            int value;
            do
            {
                value = Interlocked.Increment(ref _lastIssued) & MaxValue;
            } while (value < 2);
            _value = value;
        }

        public Sid(int value)
        {
            _value = value & MaxValue;
        }

        /// <summary>
        /// Reads the four characters of a sid as it stands on the wire.
        /// </summary>
        public Sid(string text)
        {
            if (text == null || text.Length != 4)
                throw new FormatException("A SID has four characters");

            _value = 0;
            foreach (char c in text)
            {
                int digit = Alphabet.IndexOf(c);
                if (digit < 0)
                    throw new FormatException("Not a Base32 character in SID: " + text);
                _value = (_value << 5) | digit;
            }
        }

        public static explicit operator string(Sid sid)
        {
            return new string(new[]
                {
                    Alphabet[(sid._value >> 15) & 31], Alphabet[(sid._value >> 10) & 31],
                    Alphabet[(sid._value >> 5) & 31], Alphabet[sid._value & 31]
                });
        }

        public override string ToString()
        {
            return (string)this;
        }
    }
}
