/*
 * Builds a STA status message whose first field joins the severity digit to the error code padded
 * to two digits.
 */
namespace ZeroHub.Engine.Logic.Protocol.Messages
{
    public class STAProtocolMessage : ProtocolMessage
    {
        public STAProtocolMessage(Severity severity,ErrorCode code) : base(ProtocolMessageType.Info, "STA")
        {
    		// For example, Error (2) with NickTaken (22) gives 222, and Recoverable (1) with
    		// HubFull (11) gives 111.
    		AddField(string.Format("{0}{1:00}", (int)severity, (int)code));
        }

		public STAProtocolMessage(Severity severity, ErrorCode code, string description)
			: this(severity, code)
		{
			AddField(description);
		}

		public STAProtocolMessage(Severity severity, ErrorCode code, params string[] notes)
			: this(severity, code)
		{
			foreach(var note in notes)
                AddField(note);
		}
    }
}
