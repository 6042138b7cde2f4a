using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZeroHub.Engine.Utilities;

namespace ZeroHub.Engine.Logic.Protocol
{
    /// <summary>
    /// One ADC line: "&lt;type letter&gt;&lt;command&gt;[ &lt;sid&gt;][ &lt;target sid&gt;][ &lt;field&gt;...]\n".
    /// A field whose first two characters are an upper-case letter and a letter or digit is a
    /// named one (e.g. "NIzerohub" is NI with "zerohub"); any other is positional with an empty
    /// name. Values are kept unescaped and escaped again when the line is written.
    /// </summary>
    public class ProtocolMessage
    {
        private const string TypeLetters = " BCDEFHIU";

        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly string _sid;
        private readonly string _targetSid;

        public static bool IsDebugging { get; set; }

        public static int MaxCommandLength { get; set; }

        public ProtocolMessage(ProtocolMessageType type, string command)
        {
            Type = type;
            Command = command;
        }

        public ProtocolMessage(ProtocolMessageType type, string command, Sid sid)
            : this(type, command, (string)sid)
        {
        }

        public ProtocolMessage(ProtocolMessageType type, string command, string sid)
            : this(type, command)
        {
            _sid = sid;
        }

        private ProtocolMessage(ProtocolMessageType type, string command, string sid, string targetSid)
            : this(type, command, sid)
        {
            _targetSid = targetSid;
        }

        public ProtocolMessageType Type { get; private set; }

        public string Command { get; private set; }

        public bool HasSid
        {
            get { return _sid != null; }
        }

        public bool HasTargetSid
        {
            get { return _targetSid != null; }
        }

        public Sid TargetSid
        {
            get { return new Sid(_targetSid); }
        }

        public IList<KeyValuePair<string, string>> Fields
        {
            get { return _fields; }
        }

        public string this[string name]
        {
            get { return GetField(name); }
        }

        public void AddField(string text)
        {
            _fields.Add(new KeyValuePair<string, string>("", text));
        }

        /// <summary>
        /// ADC field names are upper case; the name is written so whatever case it is given in.
        /// </summary>
        public void AddField(string name, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(name.ToUpperInvariant(), value));
        }

        /// <summary>
        /// The whole text of the field at that position, name included; null past the end.
        /// </summary>
        public string GetField(int index)
        {
            return index < _fields.Count ? _fields[index].Key + _fields[index].Value : null;
        }

        /// <summary>
        /// The value of the first field of that name; null where there is none.
        /// </summary>
        public string GetField(string name)
        {
            return _fields.Where(f => f.Key == name).Select(f => f.Value).FirstOrDefault();
        }

        public bool ContainsField(string name)
        {
            return _fields.Any(f => f.Key == name);
        }

        public void RemoveField(string name)
        {
            _fields.RemoveAll(f => f.Key == name);
        }

        public override string ToString()
        {
            var line = new StringBuilder();
            line.Append(TypeLetters[(int)Type]).Append(Command);
            if (HasSid)
                line.Append(' ').Append(_sid);
            if (HasTargetSid)
                line.Append(' ').Append(_targetSid);
            foreach (var field in _fields)
                line.Append(' ').Append(field.Key).Append(field.Value.Escape());
            return line.Append('\n').ToString();
        }

        /// <summary>
        /// Reads every line of one received chunk; an empty line is a keep-alive and yields no
        /// message. A line that can't be read, or is longer than MaxCommandLength, throws
        /// RawMessageParsingException.
        /// </summary>
        public static IList<ProtocolMessage> Parse(string text)
        {
            var messages = new List<ProtocolMessage>();
            foreach (var line in text.Split('\n'))
            {
                if (line.Length == 0)
                    continue;

                if (line.Length > MaxCommandLength)
                    throw new RawMessageParsingException(Describe("Line is longer than " + MaxCommandLength, line));

                messages.Add(ParseLine(line));
            }
            return messages;
        }

        private static ProtocolMessage ParseLine(string line)
        {
            var tokens = line.Split(' ');
            if (tokens[0].Length != 4 || TypeLetters.IndexOf(tokens[0][0]) < 1)
                throw new RawMessageParsingException(Describe("Unknown message header", line));

            var type = (ProtocolMessageType)TypeLetters.IndexOf(tokens[0][0]);
            int sids = type == ProtocolMessageType.Direct || type == ProtocolMessageType.Echo ? 2
                : type == ProtocolMessageType.Broadcast || type == ProtocolMessageType.Feature ? 1 : 0;
            if (tokens.Length <= sids)
                throw new RawMessageParsingException(Describe("Missing SID", line));

            try
            {
                for (int i = 1; i <= sids; i++)
                    new Sid(tokens[i]);
            }
            catch (FormatException ex)
            {
                throw new RawMessageParsingException(Describe(ex.Message, line));
            }

            var message = new ProtocolMessage(type, tokens[0].Substring(1), sids > 0 ? tokens[1] : null,
                                              sids > 1 ? tokens[2] : null);
            foreach (var token in tokens.Skip(sids + 1))
            {
                if (IsFieldName(token))
                    message.AddField(token.Substring(0, 2), token.Substring(2).Unescape());
                else
                    message.AddField(token.Unescape());
            }
            return message;
        }

        private static bool IsFieldName(string token)
        {
            return token.Length >= 2 && char.IsAsciiLetterUpper(token[0]) &&
                   (char.IsAsciiLetterUpper(token[1]) || char.IsAsciiDigit(token[1]));
        }

        private static string Describe(string problem, string line)
        {
            return IsDebugging ? problem + ": " + line : problem;
        }
    }
}
