using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core
{
    /// <summary>
    /// The bootstrap process is a description of what services and APIs will be implemented for use in your application.
    /// </summary>
    public abstract class BootstrapBase
    {
        IIoCGateway _gateway;
        /// <summary>
        /// Derived start-up classes must supply the gateway used to set up services.
        /// </summary>
        public BootstrapBase(IIoCGateway gateway)
        {
            _gateway = gateway;
        }

    }
}
