using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// The program, started once per test run through the host's own launch code, in a HOME of its
    /// own, as on a phone: the job tests act on it one after another.
    /// </summary>
    public class StartedApp
    {
        public string Home { get; } = Path.Combine(Path.GetTempPath(), "scaletrainer-" + Guid.NewGuid());
        public FormsAppCompatActivity Activity { get; }
        /// <summary>The page shown right after the start.</summary>
        public Page FirstPage { get; }

        public StartedApp()
        {
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Activity = (FormsAppCompatActivity)AndroidHost.Host.Launch();
            FirstPage = Activity.CurrentPage;
        }

        /// <summary>The page a person sees now.</summary>
        public Page Page => Run(() => Activity.CurrentPage);

        /// <summary>Runs the action on the main thread, then lets what it posted run too.</summary>
        public void Run(Action action)
        {
            AndroidHost.Host.MainThread.PostAndWait(action);
            AndroidHost.Host.MainThread.PostAndWait(() => { });
        }

        public T Run<T>(Func<T> func)
        {
            T result = default;
            Run(() => { result = func(); });
            return result;
        }

        /// <summary>The views under the element, as the page holds them.</summary>
        public static IEnumerable<Element> Descendants(Element root)
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                yield return child;
                foreach (var d in Descendants(child))
                    yield return d;
            }
            if (root is ContentView cv && cv.Content != null && !((IElementController)root).LogicalChildren.Contains(cv.Content))
            {
                yield return cv.Content;
                foreach (var d in Descendants(cv.Content))
                    yield return d;
            }
        }

        /// <summary>Taps the visible button with the text, as a person would.</summary>
        public void Tap(string text)
        {
            Run(() =>
            {
                var button = Descendants(Activity.CurrentPage).OfType<Button>().First(b => b.Text == text && b.IsVisible);
                button.Command.Execute(button.CommandParameter);
            });
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<StartedApp>
    {
    }
}
