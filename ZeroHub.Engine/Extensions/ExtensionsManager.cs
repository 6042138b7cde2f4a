/*
 * Reads the configured extension paths, loads each existing file as an assembly and creates one
 * instance of every exported, non-abstract class in it that implements IExtension. Each instance
 * is kept in an ExtensionContainer in _scannedAssemblies. After all paths are scanned, the
 * ProtocolExtensions of every instance are registered with the injected IHubEngine and kept in
 * _extensions. Ninject supplies the configuration, the hub and a logger named "Extensions". A
 * missing file is logged and skipped, while a load or construction failure is rethrown and ends
 * ProcessExtensions before any registration takes place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NLog;
using Ninject;
using ZeroHub.Engine.Logic;

namespace ZeroHub.Engine.Extensions
{
    /// <summary>
    /// Loads configured assemblies, creates every exported class that implements IExtension, and
    /// collects the protocol extensions they expose, registering each with the hub.
    /// </summary>
    public class ExtensionsManager
    {
        #region ExtensionContainer

        /// <summary>
        /// Pairs a found type with its assembly and the instance made from it; the instance is
        /// created at once, so building a container runs the extension's own constructor.
        /// </summary>
        private class ExtensionContainer
        {
            public Assembly AssemblySource { get; private set; }
            public Type ExtensiontType { get; private set; }
            public IExtension Instance { get; private set; }

            /// <summary>
            /// Only a public parameterless constructor is looked up; for a type without one
            /// GetConstructor returns null and the Invoke call throws, which ProcessExtensions
            /// rethrows.
            /// </summary>
            public ExtensionContainer(Assembly assembly, Type type)
            {
                AssemblySource = assembly;
                ExtensiontType = type;
                // Creating instance
                Instance = (IExtension)this.ExtensiontType.GetConstructor(Type.EmptyTypes).Invoke(new object[0]);
            }
        }

        #endregion

        private readonly IEngineConfiguration _engineConfiguration;
        private readonly IHubEngine _hubEngine;
        private readonly Logger _logger;
        /// <summary>
        /// Holds one container per matching type, not per assembly, so an assembly with two
        /// IExtension classes adds two entries.
        /// </summary>
        private readonly IList<ExtensionContainer> _scannedAssemblies;
        private readonly IList<IProtocolExtension> _extensions;

        [Inject]
        public ExtensionsManager(IEngineConfiguration engineConfiguration, IHubEngine hubEngine, [Named("Extensions")]Logger logger)
        {
            _engineConfiguration = engineConfiguration;
            _hubEngine = hubEngine;
            _logger = logger;
            _scannedAssemblies = new List<ExtensionContainer>();
            _extensions = new List<IProtocolExtension>();
        }

        public void ProcessExtensions()
        {
            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Processing Extensions");
            }

            if (_engineConfiguration.Extensions.Extensions == null || _engineConfiguration.Extensions.Extensions.Length == 0)
            {
                _logger.Info("No extensions to process");
                // no extensions found
            }
            else
            {
                foreach (IExtensionConfiguration extensionConfiguration in _engineConfiguration.Extensions.Extensions)
                {
                    if (_logger.IsInfoEnabled)
                    {
                        _logger.Info("Processing ({0}) extension.", extensionConfiguration.Path);
                    }

                    if (File.Exists(extensionConfiguration.Path))
                    {
                        try
                        {
                            Assembly assembly = Assembly.LoadFrom(extensionConfiguration.Path);

                            _logger.Info("Scanning ({0}) assembly for extension.", assembly.Location);

                            foreach (Type type in assembly.GetExportedTypes())
                            {
                                // GetInterfaces also lists interfaces inherited from base classes,
                                // so subclasses of an IExtension class match too; IsAbstract also
                                // excludes static classes.
                                if (type.IsClass && !type.IsAbstract && type.GetInterfaces().Contains(typeof(IExtension)))
                                {
                                    _scannedAssemblies.Add(new ExtensionContainer(assembly, type));
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Cant find extnesion type object, or type cannot be created, or problems in invocation.
                            throw;
                        }
                    }
                    else
                    {
                        _logger.Warn("Extension file ({0}) is't accsessable.", extensionConfiguration.Path);
                    }
                }
            }

            // Registration runs only after every configured path has been scanned; the count
            // logged below is of protocol extensions, not of IExtension classes.
            foreach (ExtensionContainer scannedAssembly in _scannedAssemblies)
            {
                foreach (IProtocolExtension protocolExtension in scannedAssembly.Instance.ProtocolExtensions)
                {
                    protocolExtension.RegisterExtension(_hubEngine);
                    _extensions.Add(protocolExtension);
                }
            }

            if (_logger.IsInfoEnabled)
            {
                _logger.Info("Processed {0} extensions.", _extensions.Count);
            }
        }
    }
}
