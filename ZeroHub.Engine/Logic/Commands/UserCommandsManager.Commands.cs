/*
 * Keeps the hub's chat commands in one ordered list and dispatches a chat message to the first
 * command that has the message's command word among its aliases. The same list backs AddCommand,
 * RemoveCommand and the Commands property, so a change made through any of them changes what
 * Process finds. Process calls at most one handler and reports Ok whether or not a command
 * matched.
 */
using System.Collections.Generic;
using System.Linq;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic.Commands
{
    internal partial class UserCommandsManager
    {
        /// <summary>
        /// Order matters: when two commands share an alias, the one added earlier wins in Process.
        /// </summary>
        private readonly IList<UserCommand> _commands = new List<UserCommand>();

        public void AddCommand(UserCommand command)
        {
            _commands.Add(command);
        }

        public void RemoveCommand(UserCommand command)
        {
            _commands.Remove(command);
        }

        public IList<UserCommand> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// The chat text starts with ! or +; the word after it names the command whose handler
        /// runs.
        /// </summary>
        public UserCommandProcessResult Process(UserEntity user, ProtocolMessage message)
        {
            // Field 0 is read whole (positional fields have an empty name) and already unescaped,
            // so "!kick\sbob" on the wire becomes "!kick bob", then "kick bob" after dropping the
            // sign, and the name is "kick". The field must hold at least one character.
            string name = message.GetField(0).Substring(1).Split(' ')[0];

            // Alias matching is exact and case-sensitive.
            var command = _commands.FirstOrDefault(c => c.Aliases.Contains(name));
            if (command != null)
            {
                command.Handler(user, message);
            }

            return UserCommandProcessResult.Ok;
        }
    }
}
