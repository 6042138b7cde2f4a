using System;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic
{
	/// <summary>
	/// A message from a user failed the checks of its command.
	/// </summary>
	class ProtocolMessageVerificationException : Exception
	{
		public ProtocolMessageVerificationException(UserEntity user, ProtocolMessage message)
			: base(string.Format("Malformed {0} from {1}", message.Command, user))
		{
		}
	}
}
