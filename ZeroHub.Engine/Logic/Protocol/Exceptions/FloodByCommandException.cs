using System;
using ZeroHub.Engine.Logic.Entities;

namespace ZeroHub.Engine.Logic.Protocol.Exceptions
{
	/// <summary>
	/// A user sent a command more often than the flood protector allows.
	/// </summary>
	[Serializable]
	class FloodByCommandException : ProtocolMessageProcessException
	{
		public FloodByCommandException(object sender, UserEntity user, ProtocolMessage message)
		{
		}
	}
}
