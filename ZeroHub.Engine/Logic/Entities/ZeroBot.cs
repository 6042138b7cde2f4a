/*
 * Bot entity whose constructor fills fixed ID, NI, DE and EM fields, then sets Flags, which also
 * writes CT and clears the cached INF, and sets State to Normal.
 */
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic.Entities
{
    internal class ZeroBot : BotEntity
    {
        public ZeroBot(IHubEngine hubEngine, Sid sid)
            : base(hubEngine, sid)
        {
            this.InformationFields["ID"] = "ZEROBOTZEROBOTZEROBOTZEROBOTZEROBOTZERO";
            this.InformationFields["NI"] = "ZeroBot";
            this.InformationFields["DE"] = "ZeroBot v0.01 for ZeroHub";
            this.InformationFields["EM"] = "test@example.com";

            this.Flags = (EntityType.Bot | EntityType.Operator | EntityType.SuperUser | EntityType.HubOwner);
            this.State = ProtocolState.Normal;
        }
    }
}
