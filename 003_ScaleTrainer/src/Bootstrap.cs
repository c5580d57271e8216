/*
 * Startup class on the shared bootstrap base; the constructor forwards the IoC gateway to the base
 * and points the core database path at a file under the core base path.
 */
using ralnoVel.Core.Interfaces;
using ScaleTrainer.Interfaces;
using ScaleTrainer;
using ScaleTrainer.Services;
using ScaleTrainer.Config;
using System.IO;
using ralnoVel.Core;
using ralnoVel.Core.Services;

namespace ScaleTrainer
{
    public class Bootstrap : BootstrapBase
    {
        public Bootstrap(IIoCGateway gateway) : base(gateway)
        {
            CoreConfig.DatabasePath = Path.Combine(CoreConfig.BasePath, "scaletrainer.db3");
        }

        public void Start()
        {
        }
    }
}
