/*
 * Declares a delegate that returns the container gateway, along with the container contract
 * itself. Registering by class, by key or by instance returns an ILifetime, which chooses
 * singleton or multi-instance behaviour. Types resolve by generic parameter, by Type or by key,
 * and ResolveAll returns every match for a type.
 */
using System;
using System.Collections.Generic;

namespace ralnoVel.Core
{
    public delegate Interfaces.IIoCGateway GatewayDelegate();
}

namespace ralnoVel.Core.Interfaces
{
    public interface IIoCGateway
    {
        ILifetime Register<TClass>() where TClass : class;
        ILifetime Register<TClass>(string key) where TClass : class;
        ILifetime Register<TClass>(TClass instance) where TClass : class;
        /// <summary>
        /// The constraint requires TClass to implement TInterface.
        /// </summary>
        ILifetime Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface;
        ILifetime Register<TInterface, TClass>(string key) where TInterface : class where TClass : class, TInterface;
        ILifetime Register<TInterface, TClass>(TClass instance) where TInterface : class where TClass : class, TInterface;
        /// <summary>
        /// Registers several implementation types under one interface in a single call.
        /// </summary>
        ILifetime RegisterMultiple<TInterface>(IEnumerable<Type> implementationTypes);
        TClass Resolve<TClass>() where TClass : class;
        TClass Resolve<TClass>(string key) where TClass : class;
        object Resolve(Type type);
        object Resolve(Type type, string key);
        IEnumerable<object> ResolveAll(Type type);
        IEnumerable<TClass> ResolveAll<TClass>() where TClass : class;
        bool Unregister<TClass>() where TClass : class;
    }
}
