// Stand-in for the Ninject dependency injector, which no served package registry has. Written from
// the engine's own calls only: kernels, modules, Bind<T>().To<U>().InSingletonScope(),
// Bind<T>().ToConstant(x).Named(name), Get<T>(), [Inject] constructors and [Named] parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Modules;

namespace Ninject
{
    [AttributeUsage(AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class NamedAttribute : Attribute
    {
        public NamedAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Binding
    {
        internal Type Service;
        internal Type Implementation;
        internal string Name;
        internal bool IsSingleton;
        internal object Instance;
    }

    public class BindingSyntax<T>
    {
        private readonly Binding _binding;

        internal BindingSyntax(Binding binding)
        {
            _binding = binding;
        }

        public BindingSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Implementation = typeof(TImplementation);
            return this;
        }

        public BindingSyntax<T> ToConstant(T value)
        {
            _binding.Instance = value;
            return this;
        }

        public BindingSyntax<T> InSingletonScope()
        {
            _binding.IsSingleton = true;
            return this;
        }

        public BindingSyntax<T> Named(string name)
        {
            _binding.Name = name;
            return this;
        }
    }

    public interface IKernel
    {
        BindingSyntax<T> Bind<T>();

        void Load(params NinjectModule[] modules);

        T Get<T>();
    }

    /// <summary>
    /// Builds each requested object through its [Inject] constructor (else its widest public one),
    /// resolving every parameter by type and, where [Named] asks, by name. A class with no binding
    /// is built anew on each request.
    /// </summary>
    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        public StandardKernel(params NinjectModule[] modules)
        {
            Load(modules);
        }

        public BindingSyntax<T> Bind<T>()
        {
            var binding = new Binding { Service = typeof(T), Implementation = typeof(T) };
            _bindings.Add(binding);
            return new BindingSyntax<T>(binding);
        }

        public void Load(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        public T Get<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        private object Resolve(Type service, string name)
        {
            // When several bindings match, this stub takes the first one added, whereas Ninject
            // throws because the request is ambiguous.
            var binding = _bindings.FirstOrDefault(b => b.Service == service && b.Name == name);
            if (binding == null)
            {
                // A missing binding throws InvalidOperationException in this stub, whereas Ninject
                // throws its ActivationException.
                if (name != null || service.IsAbstract)
                    throw new InvalidOperationException(string.Format("No binding for {0} named {1}", service, name));
                return Create(service);
            }

            if (binding.Instance != null)
                return binding.Instance;

            // A cycle of constructor dependencies recurses here without end, whereas Ninject
            // detects it and throws an ActivationException.
            var instance = Create(binding.Implementation);
            if (binding.IsSingleton)
                binding.Instance = instance;
            return instance;
        }

        private object Create(Type type)
        {
            var constructors = type.GetConstructors();
            var constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? constructors.OrderByDescending(c => c.GetParameters().Length).First();

            var arguments = constructor.GetParameters()
                .Select(p =>
                {
                    var named = p.GetCustomAttribute<NamedAttribute>();
                    return Resolve(p.ParameterType, named == null ? null : named.Name);
                })
                .ToArray();

            return constructor.Invoke(arguments);
        }
    }
}

namespace Ninject.Modules
{
    public abstract class NinjectModule
    {
        internal IKernel Kernel { get; set; }

        public abstract void Load();

        protected BindingSyntax<T> Bind<T>()
        {
            return Kernel.Bind<T>();
        }
    }
}
