/*
 * Adapts TinyIoC registration options to the ILifetime interface, so callers can choose singleton
 * or multi-instance lifetimes without depending on TinyIoC types. ToLifetime wraps single or multi
 * registration options in Lifetime or MultiLifetime. Each wrapper forwards AsSingleton or
 * AsMultiInstance to the options it holds and wraps the result again, so the calls can be chained.
 */
using ralnoVel.Core.Interfaces;
using TinyIoC;

namespace ralnoVel.Droid.Extensions
{
	public static class RegisterOptionsExtensions
    {
        public static ILifetime ToLifetime(this TinyIoCContainer.RegisterOptions options)
        {
            return new Lifetime(options);
        }
        /// <summary>
        /// Multi-registration options are a separate TinyIoC type, so they need their own wrapper.
        /// </summary>
        public static ILifetime ToLifetime(this TinyIoCContainer.MultiRegisterOptions options)
        {
            return new MultiLifetime(options);
        }
    }

    public class Lifetime : ILifetime
    {
        /// <summary>
        /// Options every lifetime call is forwarded to; set once in the constructor.
        /// </summary>
        TinyIoCContainer.RegisterOptions _options;
        public Lifetime(TinyIoCContainer.RegisterOptions options)
        {
            _options = options;
        }

        public ILifetime AsMultiInstance()
        {
            return _options.AsMultiInstance().ToLifetime();
        }

        public ILifetime AsSingleton()
        {
            return _options.AsSingleton().ToLifetime();
        }
    }

    public class MultiLifetime : ILifetime
    {
        TinyIoCContainer.MultiRegisterOptions _options;

        public MultiLifetime(TinyIoCContainer.MultiRegisterOptions options)
        {
            _options = options;
        }

        public ILifetime AsMultiInstance()
        {
            return _options.AsMultiInstance().ToLifetime();
        }

        public ILifetime AsSingleton()
        {
            return _options.AsSingleton().ToLifetime();
        }
    }
}
