/*
 * Builds the hub's own entity. The constructor fills the identity fields, then caches an INF
 * message made from them and a SUP message that lists the supported features. Both messages are
 * built once, in the constructor, so they hold only the fields and features present at that point.
 */
using System.Collections;
using ZeroHub.Engine.Logic.Protocol;
using ZeroHub.Engine.Logic.Protocol.Messages;
using ZeroHub.Engine.Utilities;

namespace ZeroHub.Engine.Logic.Entities
{
    class HubEntitiy : AbstractEntity
    {
        public const string HubVersion = "0.00";
        private ProtocolMessage _supports;

        public HubEntitiy(Sid sid) : base(sid)
        {
            InformationFields.Add("NI", "zerohub");
            InformationFields.Add("HI", "1");
            InformationFields.Add("HU", "1");
            InformationFields.Add("DE", string.Format("ZeroHub v.{0} by Galnotix", HubVersion));
            InformationFields.Add("VE", HubVersion);
            // Marks this entity as the hub itself rather than a user.
            Flags = EntityType.Hub;

            _cachedInformationMessage = new ProtocolMessage(ProtocolMessageType.Info, "INF");
            foreach (DictionaryEntry field in InformationFields)
                _cachedInformationMessage.AddField(field.Key.ToString(), field.Value.ToString());

            Supports.AddRange(new[] { "BAS0", "BASE", "TIGR" });

            SupportsMessage = new ProtocolMessage(ProtocolMessageType.Info, "SUP");
            // Each feature adds one AD field, so the three features here give three AD fields.
            foreach (var support in Supports)
                SupportsMessage.AddField("AD", support);
        }

        public ProtocolMessage SupportsMessage
        {
            get { return _supports; }
            set { _supports = value; }
        }
    }
}
