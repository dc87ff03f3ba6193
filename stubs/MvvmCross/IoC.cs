// Stand-in for MvvmCross 8 (core): the IoC container (MvvmCross.IoC) with constructor injection,
// singletons, lazy singletons, factory registrations and open generic registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve(Type type);
        bool CanResolve<T>() where T : class;
        object Resolve(Type type);
        T Resolve<T>() where T : class;
        bool TryResolve<T>(out T resolved) where T : class;
        T GetSingleton<T>() where T : class;
        object IoCConstruct(Type type);
        T IoCConstruct<T>() where T : class;

        void RegisterType(Type interfaceType, Type implementationType);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<T>(Func<T> constructor) where T : class;
        void RegisterSingleton<T>(T instance) where T : class;
        void RegisterSingleton<T>(Func<T> constructor) where T : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void LazyConstructAndRegisterSingleton<T>(Func<T> constructor) where T : class;
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message)
        {
        }
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        /// <summary>
        /// Both maps are plain dictionaries with no lock, so registering and resolving from several
        /// threads at once is unguarded here, unlike the MvvmCross container, which locks around
        /// them.
        /// </summary>
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, Type> _openGenerics = new Dictionary<Type, Type>();

        /// <summary>
        /// Makes a fresh container the one behind Mvx.IoCProvider, registered as IMvxIoCProvider,
        /// with ILogger&lt;T&gt; served as Logger&lt;T&gt; over the ILoggerFactory registered later.
        /// </summary>
        public static IMvxIoCProvider Initialize()
        {
            var provider = new MvxIoCProvider();
            provider.RegisterSingleton<IMvxIoCProvider>(provider);
            provider.RegisterType(typeof(ILogger<>), typeof(Logger<>));
            Mvx.IoCProvider = provider;
            return provider;
        }

        public bool CanResolve(Type type) =>
            _resolvers.ContainsKey(type) ||
            type.IsGenericType && _openGenerics.TryGetValue(type.GetGenericTypeDefinition(), out var open) &&
            FindConstructor(open.MakeGenericType(type.GetGenericArguments())) != null;

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public object Resolve(Type type)
        {
            if (_resolvers.TryGetValue(type, out var resolver))
            {
                return resolver();
            }
            if (type.IsGenericType && _openGenerics.TryGetValue(type.GetGenericTypeDefinition(), out var open))
            {
                return IoCConstruct(open.MakeGenericType(type.GetGenericArguments()));
            }
            throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public bool TryResolve<T>(out T resolved) where T : class
        {
            resolved = CanResolve(typeof(T)) ? Resolve<T>() : null;
            return resolved != null;
        }

        public T GetSingleton<T>() where T : class => Resolve<T>();

        /// <summary>
        /// Builds the type through the public constructor with the most parameters whose
        /// parameters can all be resolved (or have a default value).
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = FindConstructor(type) ?? throw new MvxIoCResolveException(
                $"Failed to construct {type.FullName}: no public constructor whose parameters can all be resolved " +
                $"(missing: {string.Join(", ", type.GetConstructors().SelectMany(c => c.GetParameters()).Where(p => !CanFill(p)).Select(p => p.ParameterType.Name).Distinct())})");
            var arguments = constructor.GetParameters()
                .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                .ToArray();
            return constructor.Invoke(arguments);
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        private System.Reflection.ConstructorInfo FindConstructor(Type type) =>
            type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(CanFill));

        private bool CanFill(System.Reflection.ParameterInfo parameter) =>
            CanResolve(parameter.ParameterType) || parameter.HasDefaultValue;

        public void RegisterType(Type interfaceType, Type implementationType)
        {
            if (interfaceType.IsGenericTypeDefinition)
            {
                _openGenerics[interfaceType] = implementationType;
                return;
            }
            // No loop check here: if a registered type's constructor needs that same type,
            // building it recurses until the stack overflows, where the MvvmCross container can
            // detect such loops and throws.
            _resolvers[interfaceType] = () => IoCConstruct(implementationType);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom =>
            RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<T>(Func<T> constructor) where T : class =>
            _resolvers[typeof(T)] = constructor;

        public void RegisterSingleton<T>(T instance) where T : class =>
            _resolvers[typeof(T)] = () => instance;

        public void RegisterSingleton<T>(Func<T> constructor) where T : class =>
            LazyConstructAndRegisterSingleton(constructor);

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface =>
            LazyConstructAndRegisterSingleton<TInterface>(() => IoCConstruct<TType>());

        public void LazyConstructAndRegisterSingleton<T>(Func<T> constructor) where T : class
        {
            // Lazy<T> in its default thread-safe mode throws InvalidOperationException when the
            // constructor reaches this same singleton again, so a singleton that needs itself
            // fails there instead of the MvvmCross circular-reference exception.
            var instance = new Lazy<T>(constructor);
            _resolvers[typeof(T)] = () => instance.Value;
        }
    }

    /// <summary>Linker shell: only constructed by LinkerPleaseInclude.</summary>
    public class MvxStringToTypeParser
    {
    }
}
