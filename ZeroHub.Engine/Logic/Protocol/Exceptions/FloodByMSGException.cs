/*
 * Flood exception for MSG messages; its sender, user and message go to FloodByCommandException.
 */
using System;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol.Messages;

namespace ZeroHub.Engine.Logic.Protocol.Exceptions
{
    [Serializable]
    class FloodByMSGException : FloodByCommandException
    {
    	public FloodByMSGException(object sender, UserEntity user, ProtocolMessage message) : base(sender, user, message)
		{
		}
	}
}
