using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ralnoVel.Core.Views;
using ScaleTrainer.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// The program, started once per test run through the host's own launch code, in a HOME of its
    /// own, as on a phone: the job tests act on it one after another.
    /// </summary>
    public class StartedApp : IDisposable
    {
        public string HomeFolder { get; } = Path.Combine(Path.GetTempPath(), "scaletrainer-" + Guid.NewGuid());
        public FormsAppCompatActivity Activity { get; }
        /// <summary>The page shown right after the start.</summary>
        public Page FirstPage { get; }

        public StartedApp()
        {
            Directory.CreateDirectory(HomeFolder);
            Environment.SetEnvironmentVariable("HOME", HomeFolder);
            Activity = (FormsAppCompatActivity)AndroidHost.Host.Launch();
            FirstPage = Activity.CurrentPage;
        }

        public void Dispose()
        {
            Directory.Delete(HomeFolder, true);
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

        /// <summary>True when the view and everything it sits in are visible.</summary>
        public static bool IsShown(Element e)
        {
            for (; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return false;
            return true;
        }

        /// <summary>The views of the type a person sees on the current page.</summary>
        public List<T> Shown<T>() where T : Element
        {
            return Run(() => Descendants(Activity.CurrentPage).OfType<T>().Where(IsShown).ToList());
        }

        /// <summary>Taps the shown button with the text, as a person would.</summary>
        public void Tap(string text)
        {
            var button = Shown<Button>().Last(b => b.Text == text);
            Run(() => button.Command.Execute(button.CommandParameter));
        }

        /// <summary>Types the text into the shown entry (e.g. a popup's name field).</summary>
        public void Type(string text)
        {
            var entry = Shown<Entry>().Last();
            Run(() => entry.Text = text);
        }

        /// <summary>Taps through the intro if it is still shown.</summary>
        void FinishIntro()
        {
            while (Page is IntroPage)
            {
                var button = Shown<Button>().Last();
                Run(() => button.Command.Execute(null));
            }
        }

        /// <summary>
        /// Back to Home on the root page, with the intro finished and the menu closed: where each
        /// job starts.
        /// </summary>
        public HomePage Home()
        {
            FinishIntro();
            Run(() =>
            {
                var root = (RootPage)Application.Current.MainPage;
                root.IsPresented = false;
                while (root.Navigation.ModalStack.Count > 0)
                    root.Navigation.PopModalAsync(false);
                ((NavigationPage)root.Detail).PopToRootAsync(false);
            });
            return (HomePage)Page;
        }

        /// <summary>Starts the program again in a process of its own, in the same HOME; what it prints up to its first page.</summary>
        public List<string> SecondStart()
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            start.Environment["HOME"] = HomeFolder;
            using var process = Process.Start(start);
            var lines = new List<string>();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                lines.Add(line);
                if (line.StartsWith("[page]"))
                    break;
            }
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(0, process.ExitCode);
            return lines;
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<StartedApp>
    {
    }
}
