/*
 * Flood checks for new connections and for user messages, overall and for MSG, SUP and INF. Each
 * check returns false whatever its arguments, so a caller that acts on a true result does not act.
 */
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;
using ZeroHub.Engine.Logic.Protocol.Exceptions;
using ZeroHub.Engine.Logic.Protocol.Messages;
using ZeroHub.Engine.Network.Events;

namespace ZeroHub.Engine.Utilities
{
	class FloodProtector
	{
        public FloodProtector(IEngineConfiguration configuration)
		{
		}

		public bool IsConnectionsFlood(AsyncSocketEventArgs eventArgs)
		{
            return false;
		}

		public bool IsMessagesFlood(UserEntity user, ProtocolMessage message)
		{
            return false;
		}

		public bool IsMSGFlood(UserEntity user, ProtocolMessage message)
		{
            return false;
		}

		public bool IsSUPFlood(UserEntity user, ProtocolMessage message)
		{
            return false;
		}

		public bool IsINFFlood(UserEntity user, ProtocolMessage message)
		{
		    return false;
		}
	}
}
