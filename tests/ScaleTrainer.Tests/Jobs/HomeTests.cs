/*
 * Checks that Home's first three buttons show the current user, their instrument and their
 * syllabus, read from the database. It then opens each of seven pages from Home in turn and checks
 * that the expected page type appears, going back Home before every step and once more at the end.
 */
using System;
using System.Linq;
using ScaleTrainer.Resources;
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

        [Fact]
        public void HomeShowsTheCurrentUserInstrumentAndSyllabus_EachButtonOpensItsPage()
        {
            var vm = (HomeViewModel)_app.Home().BindingContext;
            var db = DatabaseService.Instance();
            var user = db.GetCurrentUser();
            // The order matters: user name, instrument name, then syllabus name.
            var shown = _app.Shown<Button>().Select(b => b.Text).Take(3);
            Assert.Equal(new[] { user.Username, db.InstrumentById(user.Instrument).Name, db.SyllabusById(user.CurrentSyllabusId).Name }, shown);
            Assert.True(vm.IsLoggedIn);

            // Each pair holds how to open a page, by tapping a button by its view model text or a
            // tile by its label, and the page type expected.
            var opens = new (Action open, Type page)[]
            {
                (() => _app.Tap(vm.User), typeof(UserPage)),
                (() => _app.Tap(vm.Instrument), typeof(InstrumentListPage)),
                (() => _app.Tap(vm.Syllabus), typeof(SyllabusPage)),
                (() => _app.TapTile(Strings.QuickStart), typeof(QuickStartPage)),
                (() => _app.TapTile(Strings.SelectAScaleTitle), typeof(ScaleListPage)),
                (() => _app.TapTile(Strings.HistoryButton), typeof(HistoryPage)),
                (() => _app.TapTile(Strings.HomeTestMe), typeof(TestMePage)),
            };
            foreach (var (open, page) in opens)
            {
                // Each open starts from Home, so one page's navigation cannot leave the next on a
                // different page.
                _app.Home();
                open();
                Assert.IsType(page, _app.Page);
            }
            _app.Home();
        }
    }
}
