// Stand-in for the DryIoc dependency-injection container (not served by the package registry):
// registrations by type with transient or singleton reuse, ready instances, and constructor
// injection through the public constructor with the most parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DryIoc
{
    public interface IReuse
    {
    }

    public static class Reuse
    {
        public static readonly IReuse Singleton = new SingletonReuse();

        private class SingletonReuse : IReuse
        {
        }
    }

    public enum IfUnresolved
    {
        Throw
    }

    public class Container
    {
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();
        private readonly object _sync = new object();

        public void UseInstance<T>(T instance)
        {
            lock (_sync)
                _registrations[typeof(T)] = new Registration { Instance = instance, HasInstance = true };
        }

        public void Register<TService, TImplementation>(IReuse reuse = null) where TImplementation : TService
        {
            lock (_sync)
                _registrations[typeof(TService)] = new Registration { Implementation = typeof(TImplementation), Singleton = reuse == Reuse.Singleton };
        }

        public void Register<TService>(IReuse reuse = null)
        {
            Register<TService, TService>(reuse);
        }

        public T Resolve<T>(IfUnresolved ifUnresolved = IfUnresolved.Throw)
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type serviceType)
        {
            Registration reg;
            lock (_sync)
                _registrations.TryGetValue(serviceType, out reg);

            if (reg == null)
                throw new InvalidOperationException("Unable to resolve " + serviceType);

            if (reg.HasInstance)
                return reg.Instance;

            if (!reg.Singleton)
                return Create(reg.Implementation);

            // One instance per container; built outside the lock so that its own dependencies
            // can be resolved, then the first one stored wins.
            var created = Create(reg.Implementation);
            lock (_sync)
            {
                if (!reg.HasInstance)
                {
                    reg.Instance = created;
                    reg.HasInstance = true;
                }
                return reg.Instance;
            }
        }

        private object Create(Type implementation)
        {
            var ctor = implementation.GetConstructors()
                                     .OrderByDescending(c => c.GetParameters().Length)
                                     .FirstOrDefault();
            if (ctor == null)
                throw new InvalidOperationException("No public constructor for " + implementation);

            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return ctor.Invoke(args);
        }

        private class Registration
        {
            public Type Implementation;
            public bool Singleton;
            public bool HasInstance;
            public object Instance;
        }
    }
}
