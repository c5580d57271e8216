/*
 * Adapts a TinyIoC container to the app's IIoCGateway, so shared code can register and resolve
 * services without depending on TinyIoC. Each gateway object owns its own container. The object
 * that DependencyService returns is the one the bootstrap fills. Each Register call returns the
 * TinyIoC registration converted by ToLifetime into an ILifetime, which lets callers pick a
 * lifetime such as a singleton afterwards. Resolve calls pass straight through to the container.
 */
using System;
using System.Collections.Generic;
using ralnoVel.Core.Interfaces;
using ralnoVel.Droid.Extensions;
using TinyIoC;

[assembly: Xamarin.Forms.Dependency(typeof(ralnoVel.Droid.TinyIoCGateway))]
namespace ralnoVel.Droid
{
	public class TinyIoCGateway : IIoCGateway
	{
		#region Private Variables

		/// <summary>
		/// This is a private container, not TinyIoC's static Current, so registrations made on
		/// TinyIoCContainer.Current are not visible through this gateway.
		/// </summary>
		private TinyIoCContainer _container = new TinyIoCContainer();

		#endregion

		#region Register

		public ILifetime Register<TClass>(string key) where TClass : class
		{
			return _container.Register<TClass>(key).ToLifetime();
		}

		public ILifetime Register<TClass>() where TClass : class
		{
			return _container.Register<TClass>().ToLifetime();
		}

		public ILifetime Register<TClass>(TClass instance) where TClass : class
		{
			return _container.Register<TClass>(instance).ToLifetime();
		}

		public ILifetime Register<TInterface, TClass>() where TInterface : class where TClass : class, TInterface
		{
			return _container.Register<TInterface, TClass>().ToLifetime();
		}

		public ILifetime Register<TInterface, TClass>(string key) where TInterface : class where TClass : class, TInterface
		{
			return _container.Register<TInterface, TClass>(key).ToLifetime();
		}

		public ILifetime Register<TInterface, TClass>(TClass instance) where TInterface : class where TClass : class, TInterface
		{
			// Casting through object lets a TClass instance be registered under TInterface, and
			// the constraint TClass : TInterface keeps that cast valid.
			return _container.Register<TInterface>((TInterface)(object)instance).ToLifetime();
		}

		public ILifetime RegisterMultiple<TInterface>(IEnumerable<Type> implementationTypes)
		{
			// Every listed type is registered under TInterface, so ResolveAll can return them
			// together.
			return _container.RegisterMultiple<TInterface>(implementationTypes).ToLifetime();
		}

		#endregion

		#region Resolve

		public TClass Resolve<TClass>() where TClass : class
		{
			return _container.Resolve<TClass>();
		}

		public TClass Resolve<TClass>(string key) where TClass : class
		{
			return _container.Resolve<TClass>(key);
		}

		public object Resolve(Type type)
		{
			return _container.Resolve(type);
		}

		public object Resolve(Type type, string key)
		{
			return _container.Resolve(type, key);
		}

		public IEnumerable<object> ResolveAll(Type type)
		{
			return _container.ResolveAll(type);
		}

		public IEnumerable<TClass> ResolveAll<TClass>() where TClass : class
		{
			return _container.ResolveAll<TClass>();
		}

		#endregion

		#region Unregister

		public bool Unregister<TClass>() where TClass : class
		{
			return false;
		}

		#endregion
	}
}
