/*
 * Builds and runs the hub engine. The constructor wires a Ninject kernel from the logger, logic
 * and persistence modules and resolves the persistence manager, hub and extensions manager from
 * it. Start processes extensions, then optionally connects and checks persistence, and only
 * afterwards initializes and starts the hub, so a persistence failure ends startup before the hub
 * runs.
 */
using NLog;
using Ninject;
using Ninject.Modules;
using ZeroHub.Engine.Extensions;
using ZeroHub.Engine.Logic;
using ZeroHub.Engine.Persistant;

namespace ZeroHub.Engine
{
    public class Engine
    {
        private readonly Logger _logger;

        public IHubEngine Hub { get; private set; }
        public IKernel Kernel { get; private set; }
        public ExtensionsManager ExtensionsManager { get; private set; }
        public IPersistanceManager PersistanceManager { get; private set; }
        public IEngineConfiguration EngineConfiguration { get; private set; }

        public Engine(IEngineConfiguration config)
        {
            EngineConfiguration = config;
            NLog.LogManager.Configuration = NLog.LogManager.Configuration;

            Kernel = new StandardKernel(new LoggerModule());
            // The configuration is bound as a constant, so every service resolved from the kernel
            // receives this same instance.
            Kernel.Bind<IEngineConfiguration>().ToConstant(config);

            _logger = LogManager.GetLogger("Engine");
            Kernel.Load(new LogicModule(), new PersistanceModule());
            
            PersistanceManager = Kernel.Get<IPersistanceManager>();
            Hub = Kernel.Get<IHubEngine>();
            ExtensionsManager = Kernel.Get<ExtensionsManager>();
        }

        public void Start()
        {
            ExtensionsManager.ProcessExtensions();
            if (EngineConfiguration.Persistance.Enabled)
            {
                _logger.Info("Persistance is enabled");
                try
                {
                    PersistanceManager.Connect();
                    // When the structure check fails but auto repair is off, startup continues
                    // without any repair.
                    if (!PersistanceManager.VerifyStructure() && EngineConfiguration.Persistance.AutoRepairStructure)
                    {
                        _logger.Info("The structure is broken. Auto repair is ON");
                        if (!PersistanceManager.InitStructure())
                        {
                            _logger.Error("The repair of db structure went wrong.");
                            // The plain exception is caught just below, logged and rethrown.
                            throw new System.Exception();
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    _logger.ErrorException("Error while connection to perstance...!!!",exception);
                    // Rethrowing keeps Hub.Init and Hub.Start from running when persistence fails.
                    throw;
                }
            }
            Hub.Init();
            Hub.Start();
            _logger.Info("Starting engine");
        }

        /// <summary>
        /// Stop only writes a log entry.
        /// </summary>
        public void Stop()
        {
            _logger.Info("Stopping engine");
        }

        private class LoggerModule: NinjectModule
        {
            public override void Load()
            {
                // Unnamed Logger requests get the "Engine" logger, and requests named "Extensions"
                // or "Extension" get the matching logger.
                Bind<Logger>().ToConstant(LogManager.GetLogger("Engine"));
                Bind<Logger>().ToConstant(LogManager.GetLogger("Extensions")).Named("Extensions");
                Bind<Logger>().ToConstant(LogManager.GetLogger("Extension")).Named("Extension");
            }
        }
    }
}
