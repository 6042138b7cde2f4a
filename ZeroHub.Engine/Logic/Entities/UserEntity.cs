/*
 * A connected user, tied to the socket token it arrived on. Messages to the user are sent through
 * that token, and disconnecting acts on the same token. A new user starts in the Protocol state.
 */
using System.Security.Cryptography;
using System.Text;
using ZeroHub.Engine.Logic.Protocol;
using ZeroHub.Engine.Network;
using ZeroHub.Engine.Utilities;

namespace ZeroHub.Engine.Logic.Entities
{
    public class UserEntity : AbstractEntity
    {
        private readonly SocketUserToken _token;
        
        public SocketUserToken Token
        {
            get { return _token; }
        }

        public string IpAddress
        {
            get
            {
                return "";
            }
        }

        public UserEntity(Sid sid, SocketUserToken token) : base(sid)
        {
            _token = token;
            State = ProtocolState.Protocol;
        }

        public override bool Equals(SocketUserToken other)
        {
            // True when the given token is this user's token, as compared with ==.
            return _token == other;
        }

		public override void SendMessage(ProtocolMessage message)
		{
			// The message is turned into text with ToString, and that text is encoded as UTF-8
			// bytes for the token.
			_token.SendData(Encoding.UTF8.GetBytes(message.ToString()));
		}

    	public override void Disconnect()
        {
            _token.Disconnect();            
        }

        public override void Disconnect(ProtocolMessage message)
        {
    		// With a null message this only disconnects; otherwise the message is handed to the
    		// token before the disconnect.
    		if (message != null)
				SendMessage(message);

    		Disconnect();
        }

		public override string ToString()
		{
			return string.Format("{0}/{1}", _token, Sid);
		}

    	public HashAlgorithm GetHashAlgorithm()
		{
            // Each call returns a new Tiger instance, so no two callers share hash state.
            return new Tiger();
		}
    }
}
