// Stands in for MvvmLight's SimpleIoc: the container behind CommonServiceLocator's ServiceLocator. Each registered
// class is created once, when first asked for, through its one public constructor or the one marked
// [PreferredConstructor] (or by the factory it was registered with); that constructor's parameters are resolved from
// the other registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CommonServiceLocator;

namespace GalaSoft.MvvmLight.Ioc
{
    public class SimpleIoc : IServiceLocator
    {
        private readonly HashSet<Type> _registered = new HashSet<Type>();
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, Dictionary<string, object>> _instances = new Dictionary<Type, Dictionary<string, object>>();

        public static SimpleIoc Default { get; } = new SimpleIoc();

        public void Register<TClass>() where TClass : class
        {
            lock (_registered)
            {
                _registered.Add(typeof(TClass));
            }
        }

        public void Register<TClass>(Func<TClass> factory) where TClass : class
        {
            lock (_registered)
            {
                _registered.Add(typeof(TClass));
                // A second factory for the same class replaces the first here and any instance
                // already made is still returned, unlike MvvmLight, which throws
                // InvalidOperationException.
                _factories[typeof(TClass)] = factory;
            }
        }

        public object GetInstance(Type serviceType, string key)
        {
            lock (_registered)
            {
                if (!_registered.Contains(serviceType))
                {
                    throw new ActivationException($"Type not found in cache: {serviceType.FullName}.");
                }
                if (!_instances.TryGetValue(serviceType, out var byKey))
                {
                    _instances[serviceType] = byKey = new Dictionary<string, object>();
                }
                if (!byKey.TryGetValue(key ?? string.Empty, out var instance))
                {
                    byKey[key ?? string.Empty] = instance = _factories.TryGetValue(serviceType, out var factory)
                        ? factory()
                        : Construct(serviceType);
                }
                return instance;
            }
        }

        public object GetInstance(Type serviceType) => GetInstance(serviceType, null);

        public object GetService(Type serviceType) => GetInstance(serviceType, null);

        public TService GetInstance<TService>() => (TService)GetInstance(typeof(TService), null);

        public TService GetInstance<TService>(string key) => (TService)GetInstance(typeof(TService), key);

        public IEnumerable<object> GetAllInstances(Type serviceType)
        {
            lock (_registered)
            {
                return _instances.TryGetValue(serviceType, out var byKey) ? byKey.Values.ToList() : new List<object>();
            }
        }

        public IEnumerable<TService> GetAllInstances<TService>() => GetAllInstances(typeof(TService)).Cast<TService>();

        private object Construct(Type serviceType)
        {
            var constructor = GetConstructor(serviceType);
            return constructor.Invoke(constructor.GetParameters().Select(p => GetInstance(p.ParameterType, null)).ToArray());
        }

        private static ConstructorInfo GetConstructor(Type serviceType)
        {
            var constructors = serviceType.GetConstructors();
            if (constructors.Length == 1)
            {
                return constructors[0];
            }
            return constructors.FirstOrDefault(c => c.IsDefined(typeof(PreferredConstructorAttribute), false))
                   ?? throw new ActivationException($"{serviceType.FullName} has several public constructors and none is marked [PreferredConstructor].");
        }
    }

    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class PreferredConstructorAttribute : Attribute
    {
    }
}
