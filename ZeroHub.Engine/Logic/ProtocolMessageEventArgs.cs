/*
 * Carries a user and a protocol message to event handlers; IsMessageProccessed starts false and
 * stays writable so a handler can mark the message handled.
 */
using System;
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic
{
    public class ProtocolMessageEventArgs : EventArgs
    {
        public UserEntity User { get; private set; }
        public ProtocolMessage Message { get; private set; }
        public bool IsMessageProccessed { get; set; }

        public ProtocolMessageEventArgs(UserEntity user, ProtocolMessage message)
        {
            User = user;
            Message = message;
            IsMessageProccessed = false;
        }
    }
}
