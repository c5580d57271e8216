using System;
using System.Diagnostics;
using System.IO;
using ralnoVel.Core.ViewModels;
using ralnoVel.Core.Views;
using ScaleTrainer.Resources;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class StartTests
    {
        readonly StartedApp _app;

        public StartTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void FirstStartShowsTheIntroThenTheRootPage_ALaterStartGoesStraightToTheRootPage()
        {
            var intro = Assert.IsType<IntroPage>(_app.FirstPage);
            Assert.Equal(4, ((IntroViewModel)intro.BindingContext).Pages.Count);
            _app.Home();

            var home = Assert.IsType<HomePage>(_app.Page);
            Assert.IsType<RootPage>(_app.Run(() => Application.Current.MainPage));
            var vm = (HomeViewModel)home.BindingContext;
            Assert.Equal(Strings.UserDefault, vm.User);
            Assert.Equal(Strings.InstrumentGuitar, vm.Instrument);
            Assert.Equal(Strings.SyllabusExample, vm.Syllabus);

            var second = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "AndroidHost.dll"))
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            second.Environment["HOME"] = _app.HomeFolder;
            using var process = Process.Start(second);
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("[page]"))
            {
            }
            process.StandardInput.Close();
            Assert.True(process.WaitForExit(30000));
            Assert.Equal(0, process.ExitCode);
            Assert.StartsWith("[page] HomePage", line);
        }
    }
}
