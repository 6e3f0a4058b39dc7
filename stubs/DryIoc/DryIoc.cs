// Stand-in for the DryIoc container, which is not served here: the members that the two programs call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace DryIoc
{
    /// <summary>
    /// How long a resolved instance lives: Transient builds a new one on every Resolve, Singleton
    /// builds one and hands it out from then on.
    /// </summary>
    public sealed class Reuse
    {
        public static readonly Reuse Transient = new Reuse();
        public static readonly Reuse Singleton = new Reuse();

        private Reuse()
        {
        }
    }

    /// <summary>
    /// Builds registered types through their constructors: the one with the most parameters that
    /// are all registered (or Func&lt;T&gt; of a registered T, which resolves T on each call).
    /// </summary>
    public class Container
    {
        private readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();

        public void Register<TService>(Reuse reuse = null)
        {
            Register<TService, TService>(reuse);
        }

        public void Register<TService, TImplementation>(Reuse reuse = null)
            where TImplementation : TService
        {
            lock (registrations)
            {
                // A second registration for the same service replaces the first here; DryIoc by
                // default keeps both, and resolving that service then fails because it has more
                // than one default registration.
                registrations[typeof(TService)] = new Registration(typeof(TImplementation), reuse ?? Reuse.Transient);
            }
        }

        public TService Resolve<TService>()
        {
            return (TService)Resolve(typeof(TService));
        }

        private object Resolve(Type serviceType)
        {
            if (IsFactory(serviceType))
            {
                var resultType = serviceType.GetGenericArguments()[0];
                return GetType().GetMethod(nameof(CreateFactory), BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(resultType).Invoke(this, null);
            }

            Registration registration;
            lock (registrations)
            {
                // An unregistered type throws InvalidOperationException in this stub, whereas
                // DryIoc throws its own ContainerException.
                if (!registrations.TryGetValue(serviceType, out registration))
                    throw new InvalidOperationException($"Unable to resolve {serviceType}: it is not registered.");
            }

            if (registration.Reuse != Reuse.Singleton)
                return Create(registration.ImplementationType);

            lock (registration)
            {
                return registration.Instance ?? (registration.Instance = Create(registration.ImplementationType));
            }
        }

        private object Create(Type implementationType)
        {
            // The stub picks the longest constructor whose parameters are all registered; by
            // default, DryIoc requires a single public constructor unless a constructor-selection
            // rule is set.
            var constructor = implementationType.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));

            if (constructor == null)
                throw new InvalidOperationException($"Unable to resolve {implementationType}: no constructor has only registered parameters.");

            try
            {
                return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        private bool CanResolve(Type type)
        {
            if (IsFactory(type))
                type = type.GetGenericArguments()[0];

            lock (registrations)
            {
                return registrations.ContainsKey(type);
            }
        }

        private static bool IsFactory(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Func<>);
        }

        private Func<T> CreateFactory<T>()
        {
            return () => Resolve<T>();
        }

        private class Registration
        {
            public readonly Type ImplementationType;
            public readonly Reuse Reuse;
            public object Instance;

            public Registration(Type implementationType, Reuse reuse)
            {
                ImplementationType = implementationType;
                Reuse = reuse;
            }
        }
    }
}
