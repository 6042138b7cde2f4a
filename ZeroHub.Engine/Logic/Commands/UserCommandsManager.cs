/*
 * Command manager that keeps the IHubEngine given to its constructor in a readonly field.
 */
using ZeroHub.Engine.Logic.Entities;
using ZeroHub.Engine.Logic.Protocol;

namespace ZeroHub.Engine.Logic.Commands
{
    internal partial class UserCommandsManager : IUserCommandsManager
    {
        private readonly IHubEngine _hubEngine;

        public UserCommandsManager(IHubEngine hubEngine)
        {
            _hubEngine = hubEngine;
        }
    }
}
