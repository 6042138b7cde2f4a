using System;

namespace ZeroHub.Engine.Logic
{
	/// <summary>
	/// Has no constructors of its own, so it carries only the default exception message.
	/// </summary>
	class ProtocolMessageVerificationException : Exception
	{
	}
}
