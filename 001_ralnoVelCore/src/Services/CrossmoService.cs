/*
 * Exposes one shared service object through the static Instance property.
 */
using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core.Services
{
    public class CrossmoService : ICrossmoService
    {
        public static ICrossmoService Instance { get; } = new CrossmoService();
    }
}
