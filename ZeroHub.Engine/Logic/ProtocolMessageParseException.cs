/*
 * Exception for a protocol message that fails to parse; it takes no details.
 */
using System;

namespace ZeroHub.Engine.Logic
{
    [Serializable]
    class ProtocolMessageParseException : Exception
    {
        public ProtocolMessageParseException()
        {
        }
    }
}
