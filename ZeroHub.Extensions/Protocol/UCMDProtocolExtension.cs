/*
 * Listens for INF messages from the hub engine and replies to qualifying users with a success
 * status. RegisterExtension must run first, since it keeps the engine and attaches the handler.
 */
using System;
using System.Linq;
using ZeroHub.Engine.Extensions;
using ZeroHub.Engine.Logic;
using ZeroHub.Engine.Logic.Protocol;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol.Messages;

namespace ZeroHub.Extensions.Protocol
{
    public class UCMDProtocolExtension : IProtocolExtension
    {
        private IHubEngine _hubEngine = null;

        public void RegisterExtension(IHubEngine engine)
        {
            _hubEngine = engine;
            _hubEngine.OnINFMessageRecieved += OnINFMessageRecieved;
        }

        private void OnINFMessageRecieved(object sender, ProtocolMessageEventArgs args)
        {
            var user = args.User;
            // Replies only to users in the Normal state whose supports list names UCMD or UCM0.
            if (user.State == ProtocolState.Normal &&
                (user.Supports.Contains("UCMD") || user.Supports.Contains("UCM0")))
            {
                user.SendMessage(new STAProtocolMessage(Severity.Success, ErrorCode.Generic, "HELLO!!!!"));
            }
        }
    }
}
