/*
 * Hooks for a view appearing on screen and disappearing from it.
 */
namespace ralnoVel.Core.Interfaces
{
    public interface ILifecycle
    {
        void OnAppearing();
        void OnDisappearing();
    }
}
