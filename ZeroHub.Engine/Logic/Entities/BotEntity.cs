/*
 * Abstract entity for hub-side bots: passes the Sid to AbstractEntity and keeps the IHubEngine for
 * subclasses.
 */
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic.Entities
{
    public abstract class BotEntity : AbstractEntity
    {
        protected readonly IHubEngine HubEngine;

        public BotEntity(IHubEngine hubEngine, Sid sid)
            : base(sid)
        {
            HubEngine = hubEngine;
        }
    }
}
