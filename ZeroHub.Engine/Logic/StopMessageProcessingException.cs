/*
 * Exception that ends message processing, carrying a text reason.
 */
using System;

namespace ZeroHub.Engine.Logic
{
    [Serializable]
    class StopMessageProcessingException : Exception
    {
        public StopMessageProcessingException(string message) : base(message)
        {
        }
    }
}
