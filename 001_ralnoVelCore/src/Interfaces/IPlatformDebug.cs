/*
 * Platform debug output that logs messages, reports errors and shows toasts.
 */
namespace ralnoVel.Core.Interfaces
{
    public interface IPlatformDebug
    {
        void Log(string msg);
        void Error(string msg);
        void Toast(string msg);
    }
}
