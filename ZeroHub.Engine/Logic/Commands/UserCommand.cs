/*
 * A user command: one handler reached through one or more alias names, with a minimum user level
 * and help text that stay settable after construction.
 */
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol.Exceptions;
using ZeroHub.Engine.Logic.Protocol.Messages;

namespace ZeroHub.Engine.Logic.Commands
{
	public class UserCommand
	{
		private readonly string[] _aliases;

		private UserLevel _minLevel;
		private string _help;
		private MessageHandler _handler;

		public UserCommand(string command, MessageHandler handler)
			: this(handler, new[] { command })
		{
		}

		public UserCommand(MessageHandler handler, params string[] alises)
		{
			// The array is kept as passed, so later changes to it by the caller show in Aliases.
			_aliases = alises;
			Handler = handler;
		}

		/// <summary>
		/// Until set, this is NotRegistered, the zero value of UserLevel.
		/// </summary>
		public UserLevel MinLevel
		{
			get { return _minLevel; }
			set { _minLevel = value; }
		}

		public string Help
		{
			get { return _help; }
			set { _help = value; }
		}

		public MessageHandler Handler
		{
			get { return _handler; }
			private set { _handler = value; }
		}

		public System.Collections.Generic.IEnumerable<string> Aliases
		{
			get { return _aliases; }
		}
	}
}
