// Stand-in for Prism.Ioc and Prism.DryIoc's container: registrations and constructor injection.
using System;
using System.Collections.Concurrent;
using System.Linq;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry Register(Type from, Type to);
        bool IsRegistered(Type type);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) => registry.RegisterInstance(typeof(T), instance);
        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static IContainerRegistry Register<T>(this IContainerRegistry registry) => registry.Register(typeof(T), typeof(T));
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        /// <summary>
        /// The page is found by this name (its class name when none is given); its view model by
        /// Prism's naming convention.
        /// </summary>
        public static void RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            registry.Register(typeof(TView), typeof(TView));
            Navigation.PageNavigationRegistry.Register(name ?? typeof(TView).Name, typeof(TView));
        }

        public static void RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null) where TView : Page where TViewModel : class
        {
            registry.RegisterForNavigation<TView>(name);
            ViewModelLocationProvider.Register(typeof(TView).ToString(), typeof(TViewModel));
        }
    }
}

namespace Prism.DryIoc
{
    using Prism.Ioc;

    /// <summary>
    /// Resolves registered types, and unregistered concrete classes too, through their largest
    /// public constructor, as DryIoc does with Prism's rules.
    /// </summary>
    public class DryIocContainerExtension : IContainerExtension
    {
        readonly ConcurrentDictionary<Type, (Type To, bool Singleton)> _registrations = new ConcurrentDictionary<Type, (Type, bool)>();
        readonly ConcurrentDictionary<Type, object> _instances = new ConcurrentDictionary<Type, object>();
        readonly object _lock = new object();

        public IContainerRegistry RegisterInstance(Type type, object instance) { _instances[type] = instance; return this; }
        public IContainerRegistry RegisterSingleton(Type from, Type to) { _registrations[from] = (to, true); return this; }
        public IContainerRegistry Register(Type from, Type to) { _registrations[from] = (to, false); return this; }
        public bool IsRegistered(Type type) => _registrations.ContainsKey(type) || _instances.ContainsKey(type);

        public object Resolve(Type type) => Resolve(type, Array.Empty<(Type, object)>());

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            foreach (var parameter in parameters)
                if (parameter.Type == type) return parameter.Instance;
            if (_instances.TryGetValue(type, out var instance)) return instance;
            if (_registrations.TryGetValue(type, out var registration))
            {
                if (!registration.Singleton) return Create(registration.To, parameters);
                lock (_lock)
                    return _instances.TryGetValue(type, out instance) ? instance : _instances[type] = Create(registration.To, parameters);
            }
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException($"No registration for {type.FullName}.");
            return Create(type, parameters);
        }

        /// <summary>
        /// The largest constructor whose parameters are all registered (or handed in) is used.
        /// </summary>
        object Create(Type type, (Type Type, object Instance)[] parameters)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length)
                .First(c => c.GetParameters().All(p => IsRegistered(p.ParameterType) || parameters.Any(x => x.Type == p.ParameterType)));
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType, parameters)).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}
