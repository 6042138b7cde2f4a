namespace ZeroHub.Engine.Logic.Commands
{
	/// <summary>
	/// Ok is the only outcome defined.
	/// </summary>
	public enum UserCommandProcessResult
	{
		/// <summary>
		/// This result indicates that the command was processed successfully
		/// </summary>
		Ok,
	}
}
