/*
 * Binds the persistence manager interface to the in-memory implementation, one shared instance per
 * kernel.
 */
using Ninject.Modules;

namespace ZeroHub.Engine.Persistant
{
    class PersistanceModule: NinjectModule
    {
        public override void Load()
        {
            Bind<IPersistanceManager>().To<InMemoryPersistanceManager>().InSingletonScope();
        }
    }
}
