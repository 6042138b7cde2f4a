/*
 * A dictionary from a string key to a MessageHandler, with no members of its own.
 */
using System.Collections.Generic;

namespace ZeroHub.Engine.Logic
{
	public class MessageHandlersDictionary : Dictionary<string, MessageHandler>
	{
	}
}
