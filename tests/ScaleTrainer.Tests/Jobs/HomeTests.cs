using System;
using System.Linq;
using ralnoVel.Core.Control;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class HomeTests
    {
        readonly StartedApp _app;

        public HomeTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>Taps the shown tile (icon and label) whose label has the translated text.</summary>
        void TapTile(string key)
        {
            var text = Translator.Instance[key];
            var tile = _app.Shown<ClickableStackLayout>().Single(t => t.Children.OfType<Label>().Any(l => l.Text == text));
            _app.Run(() => tile.ClickCommand.Execute(null));
        }

        [Fact]
        public void HomeShowsTheCurrentUserInstrumentAndSyllabus_EachButtonOpensItsPage()
        {
            var vm = (HomeViewModel)_app.Home().BindingContext;
            var db = DatabaseService.Instance();
            var user = db.GetCurrentUser();
            var shown = _app.Shown<Button>().Select(b => b.Text).Take(3);
            Assert.Equal(new[] { user.Username, db.InstrumentById(user.Instrument).Name, db.SyllabusById(user.CurrentSyllabusId).Name }, shown);
            Assert.True(vm.IsLoggedIn);

            var opens = new (Action open, Type page)[]
            {
                (() => _app.Tap(vm.User), typeof(UserPage)),
                (() => _app.Tap(vm.Instrument), typeof(InstrumentListPage)),
                (() => _app.Tap(vm.Syllabus), typeof(SyllabusPage)),
                (() => TapTile("QuickStart"), typeof(QuickStartPage)),
                (() => TapTile("SelectAScaleTitle"), typeof(ScaleListPage)),
                (() => TapTile("HistoryButton"), typeof(HistoryPage)),
                (() => TapTile("HomeTestMe"), typeof(TestMePage)),
            };
            foreach (var (open, page) in opens)
            {
                _app.Home();
                open();
                Assert.IsType(page, _app.Page);
            }
            _app.Home();
        }
    }
}
