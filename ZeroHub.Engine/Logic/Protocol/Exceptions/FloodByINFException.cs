using System;
using ZeroHub.Engine.Logic.Entities;

namespace ZeroHub.Engine.Logic.Protocol.Exceptions
{
	/// <summary>
	/// Adds nothing to the base type; the type itself marks an INF flood.
	/// </summary>
	[Serializable]
	class FloodByINFException : FloodByCommandException
	{
		public FloodByINFException(object sender, UserEntity user, ProtocolMessage message)
			: base(sender, user, message)
		{
		}
	}
}
