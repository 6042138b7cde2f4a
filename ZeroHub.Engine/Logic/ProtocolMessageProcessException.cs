/*
 * Parameterless serializable exception, internal because its class has no access modifier.
 */
using System;

namespace ZeroHub.Engine.Logic
{
    [Serializable]
    class ProtocolMessageProcessException: Exception
    {
       public ProtocolMessageProcessException() { }
    }
}
