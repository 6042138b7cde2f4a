/*
 * Holds the list of user commands, with adding and removing, and processes a message from a user
 * against them, returning a UserCommandProcessResult.
 */
using System.Collections.Generic;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic.Commands
{
	public interface IUserCommandsManager
	{
		void AddCommand(UserCommand command);

		void RemoveCommand(UserCommand command);

		IList<UserCommand> Commands { get; }

		UserCommandProcessResult Process(UserEntity user, ProtocolMessage message);
	}
}
