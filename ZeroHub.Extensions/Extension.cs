/*
 * Supplies the engine with this plugin's fixed metadata strings and its protocol extensions, which
 * here are a single UCMD extension.
 */
using System;
using ZeroHub.Engine.Extensions;
using ZeroHub.Extensions.Protocol;

namespace ZeroHub.Extensions
{
    public class Extension : IExtension
    {
        public string Author
        {
            get { return "Jane Example"; }
        }

        public string Description
        {
            get
            {
                return "Provides basic protocol extensions: UCMD ...";
            }
        }

        public string SmallDescription
        {
            get
            {
                return "UCMD provider";
            }
        }

        public string Version
        {
            get { return "0.0.0"; }
        }

        public IProtocolExtension[] ProtocolExtensions
        {
            get
            {
                // A new array and extension object are built on every read, so repeated reads
                // never share an instance.
                return new IProtocolExtension[] { new UCMDProtocolExtension() };
            }
        }
    }
}
