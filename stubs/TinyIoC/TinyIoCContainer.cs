// Stand-in for TinyIoC's TinyIoCContainer: registers types, named types and instances, resolves them
// as singletons or new instances built through their greediest constructor whose parameters all
// resolve, and builds unregistered concrete classes the same way. The enums of 002's TinyIoC.cs are
// not repeated here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        /// <summary>
        /// Registrations by type, then by name ("" when unnamed), in the order made.
        /// </summary>
        readonly Dictionary<Type, Dictionary<string, Registration>> _registrations = new Dictionary<Type, Dictionary<string, Registration>>();

        /// <summary>
        /// Types being built or looked at, so that a constructor taking its own type is passed over.
        /// </summary>
        readonly HashSet<Type> _checking = new HashSet<Type>();

        #region Register

        /// <summary>
        /// A registration of a type is a singleton until AsMultiInstance; a later registration of the
        /// same type and name replaces the earlier one.
        /// </summary>
        public RegisterOptions Register<RegisterType>() where RegisterType : class
        {
            // Always a singleton here, even for a concrete class; TinyIoC registers a concrete
            // type as multi-instance and only interfaces and abstract types as singletons.
            return Add(typeof(RegisterType), "", new Registration(typeof(RegisterType), null));
        }

        public RegisterOptions Register<RegisterType>(string name) where RegisterType : class
        {
            return Add(typeof(RegisterType), name, new Registration(typeof(RegisterType), null));
        }

        public RegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            return Add(typeof(RegisterType), "", new Registration(null, instance));
        }

        public RegisterOptions Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType
        {
            return Add(typeof(RegisterType), "", new Registration(typeof(RegisterImplementation), null));
        }

        public RegisterOptions Register<RegisterType, RegisterImplementation>(string name) where RegisterType : class where RegisterImplementation : class, RegisterType
        {
            return Add(typeof(RegisterType), name, new Registration(typeof(RegisterImplementation), null));
        }

        /// <summary>
        /// Each implementation is registered under its full name, so ResolveAll returns them all.
        /// </summary>
        public MultiRegisterOptions RegisterMultiple<RegisterType>(IEnumerable<Type> implementationTypes)
        {
            // Types are not checked against RegisterType here; TinyIoC throws ArgumentException
            // for one that does not implement it.
            return new MultiRegisterOptions(implementationTypes
                .Select(t => Add(typeof(RegisterType), t.FullName, new Registration(t, null)))
                .ToList());
        }

        RegisterOptions Add(Type type, string name, Registration registration)
        {
            lock (_registrations)
            {
                if (!_registrations.TryGetValue(type, out var named))
                {
                    _registrations[type] = named = new Dictionary<string, Registration>();
                }
                named[name] = registration;
            }
            return new RegisterOptions(registration);
        }

        #endregion

        #region Resolve

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType));
        }

        public ResolveType Resolve<ResolveType>(string name) where ResolveType : class
        {
            return (ResolveType)Resolve(typeof(ResolveType), name);
        }

        public object Resolve(Type resolveType)
        {
            return Resolve(resolveType, "");
        }

        /// <summary>
        /// A name with no registration falls back to the unnamed one, then to building the type.
        /// </summary>
        public object Resolve(Type resolveType, string name)
        {
            lock (_registrations)
            {
                if (_registrations.TryGetValue(resolveType, out var named)
                    && (named.TryGetValue(name, out var registration) || named.TryGetValue("", out registration)))
                {
                    return registration.Get(this);
                }
                return Build(resolveType);
            }
        }

        public IEnumerable<object> ResolveAll(Type resolveType)
        {
            lock (_registrations)
            {
                if (!_registrations.TryGetValue(resolveType, out var named))
                {
                    return new List<object>();
                }
                return named.Values.Select(r => r.Get(this)).ToList();
            }
        }

        public IEnumerable<ResolveType> ResolveAll<ResolveType>() where ResolveType : class
        {
            return ResolveAll(typeof(ResolveType)).Cast<ResolveType>();
        }

        object Build(Type type)
        {
            // Unlike TinyIoC, an unregistered IEnumerable<T> or Func<T> is not resolved
            // automatically but throws here.
            if (!type.IsClass || type.IsAbstract || type == typeof(string) || !_checking.Add(type))
            {
                // Here and below the failure is an InvalidOperationException; TinyIoC throws
                // TinyIoCResolutionException.
                throw new InvalidOperationException("TinyIoC cannot resolve " + type.FullName);
            }
            try
            {
                var constructor = type.GetConstructors()
                    .OrderByDescending(c => c.GetParameters().Length)
                    .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
                if (constructor == null)
                {
                    throw new InvalidOperationException("TinyIoC cannot resolve " + type.FullName);
                }
                return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
            }
            finally
            {
                _checking.Remove(type);
            }
        }

        bool CanResolve(Type type)
        {
            if (_registrations.ContainsKey(type))
            {
                return true;
            }
            if (!type.IsClass || type.IsAbstract || type == typeof(string) || !_checking.Add(type))
            {
                return false;
            }
            try
            {
                return type.GetConstructors().Any(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            }
            finally
            {
                _checking.Remove(type);
            }
        }

        #endregion

        internal sealed class Registration
        {
            readonly Type _implementation;
            object _instance;

            public Registration(Type implementation, object instance)
            {
                _implementation = implementation;
                _instance = instance;
                Singleton = true;
            }

            public bool Singleton { get; set; }

            /// <summary>
            /// A registered instance is always returned as it is.
            /// </summary>
            public object Get(TinyIoCContainer container)
            {
                if (_instance != null && (Singleton || _implementation == null))
                {
                    return _instance;
                }
                var instance = container.Build(_implementation);
                if (Singleton)
                {
                    _instance = instance;
                }
                return instance;
            }
        }

        public sealed class RegisterOptions
        {
            readonly Registration _registration;

            internal RegisterOptions(Registration registration)
            {
                _registration = registration;
            }

            public RegisterOptions AsSingleton()
            {
                _registration.Singleton = true;
                return this;
            }

            public RegisterOptions AsMultiInstance()
            {
                // On an instance registration this still returns the same instance each time;
                // TinyIoC throws TinyIoCRegistrationException instead.
                _registration.Singleton = false;
                return this;
            }
        }

        public sealed class MultiRegisterOptions
        {
            readonly List<RegisterOptions> _options;

            internal MultiRegisterOptions(List<RegisterOptions> options)
            {
                _options = options;
            }

            public MultiRegisterOptions AsSingleton()
            {
                _options.ForEach(o => o.AsSingleton());
                return this;
            }

            public MultiRegisterOptions AsMultiInstance()
            {
                _options.ForEach(o => o.AsMultiInstance());
                return this;
            }
        }
    }
}
