/*
 * Exception for raw flooding on a socket token, derived from ApplicationException rather than
 * FloodByCommandException.
 */
using System;
using ZeroHub.Engine.Network;

namespace ZeroHub.Engine.Logic.Protocol.Exceptions
{
    [Serializable]
    class RawFloodException : ApplicationException
    {
    	public RawFloodException(object sender, SocketUserToken userToken)
		{
		}
	}
}
