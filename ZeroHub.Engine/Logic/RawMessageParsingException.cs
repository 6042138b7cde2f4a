/*
 * Exception for raw data that fails parsing, carrying a text message.
 */
using System;

namespace ZeroHub.Engine.Logic
{
    [Serializable]
    class RawMessageParsingException : Exception
    {
    	public RawMessageParsingException(string message) : base(message)
		{
		}
	}
}
