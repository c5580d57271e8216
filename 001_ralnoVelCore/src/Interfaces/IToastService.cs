/*
 * Shows a message as either a short or a long toast alert.
 */
namespace ralnoVel.Core.Interfaces
{
    public interface IToastService
    {
        void ShortAlert(string message);
        void LongAlert(string message);
    }
}
