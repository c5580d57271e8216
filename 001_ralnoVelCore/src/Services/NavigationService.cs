/*
 * Forwards push and pop calls to the INavigation of the NavigationPage given at construction.
 */
using System.Threading.Tasks;

using Xamarin.Forms;

namespace ralnoVel.Core.Services
{
    public class NavigationService
    {
        private INavigation _navigation;

        public NavigationService(NavigationPage page)
        {
            _navigation = page.Navigation;
        }

        /* Navigation */
        public async Task PushAsync(Page page)
        {
            await _navigation.PushAsync(page);
        }

        public async Task PushModalAsync(Page page, bool animated = true)
        {
            await _navigation.PushModalAsync(page, animated);
        }

        public async Task PopAsync()
        {
            await _navigation.PopAsync();
        }

        public void PopToRoot()
        {
            // The returned task is not awaited, so this method returns before the pop finishes.
            _navigation.PopToRootAsync();
        }

        /// <summary>
        /// Returns the last entry of the non-modal stack, which is the top page, or null when the
        /// stack is empty.
        /// </summary>
        public Page PeekTopPage()
        {
            if (_navigation.NavigationStack.Count == 0)
                return null;
            return _navigation.NavigationStack[_navigation.NavigationStack.Count - 1];
        }
    }
}
