using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core
{
    /// <summary>
    /// The IoC gateway the app resolves its services from; set by BaseApp.SetServiceLocator.
    /// </summary>
    public static class ServiceLocator
    {
        public static IIoCGateway Current { get; set; }
    }
}
