/*
 * Persistence manager that keeps users in an InMemoryUserRepository it creates in its constructor.
 * Structure checks, setup and the connection state all return true, and Connect and Disconnect do
 * nothing.
 */
using Ninject;

namespace ZeroHub.Engine.Persistant
{
    class InMemoryPersistanceManager : IPersistanceManager
    {
        private readonly IEngineConfiguration _engineConfiguration;

        private IUsersRepository _usersRepository;

        [Inject]
        public InMemoryPersistanceManager(IEngineConfiguration engineConfiguration)
        {
            _engineConfiguration = engineConfiguration;

            // The setter is private and is used only here, so this repository stays the same for
            // the life of the manager.
            UsersRepository = new InMemoryUserRepository();
        }

        #region Implementation of IPersistanceManager

        public bool VerifyStructure()
        {
            return true;
        }

        public bool InitStructure()
        {
            return true;
        }

        public void Connect()
        {
            
        }

        public void Disconnect()
        {
        }

        public bool IsConnected()
        {
            return true;
        }

        public IUsersRepository UsersRepository
        {
            get { return _usersRepository; }

            private set { _usersRepository = value; }
        }

        #endregion
    }
}
