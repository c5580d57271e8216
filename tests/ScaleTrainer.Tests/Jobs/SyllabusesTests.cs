/*
 * Works the syllabus page through its toolbar, popups and context actions. It adds one name twice,
 * opens the scale list of the newer syllabus and makes the first one current. It then deletes the
 * second after first answering No, and finally deletes the current one. A random name keeps these
 * syllabuses apart from the others in the shared database. The page's view model is kept for its
 * popup title and message, and Home's view model for the current syllabus name.
 */
using System;
using System.Linq;
using ralnoVel.Core.Resources;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class SyllabusesTests
    {
        readonly StartedApp _app;

        public SyllabusesTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void AddTwice_Open_ChooseCurrent_DeleteAfterTheConfirmPopup()
        {
            var db = DatabaseService.Instance();
            var name = "Grade " + Guid.NewGuid();
            _app.WithSyllabus(_ =>
            {
                // The syllabus name on Home is a button, and tapping it opens the syllabus page.
                _app.Tap(((HomeViewModel)_app.Home().BindingContext).Syllabus);
                var vm = (SyllabusViewModel)Assert.IsType<SyllabusPage>(_app.Page).BindingContext;

                // The same name twice: the second is stored under a name of its own.
                foreach (var stored in new[] { name, name + "(1)" })
                {
                    _app.Toolbar("add");
                    Assert.Equal(Strings.SyllabusNamePrompt, vm.PopupTitle);
                    _app.Type(name);
                    _app.Tap(CoreStrings.BtnDone);
                    // Each added syllabus becomes the current one and is ticked in the list; the
                    // second is stored as the name plus "(1)".
                    Assert.Equal(stored, db.GetCurrentSyllabus().Name);
                    Assert.True(_app.Ticked<Syllabus>(s => s.Name == stored));
                }

                _app.Toolbar("edit");
                // Edit opens the scale list of the current syllabus, the "(1)" one just added,
                // which has no scales.
                var scales = (ScaleListViewModel)Assert.IsType<ScaleListPage>(_app.Page).BindingContext;
                Assert.Equal(name + "(1)", scales.Title);
                Assert.Empty(scales.ScaleList);
                Assert.Contains(Strings.SyllabusScalesEmpty, _app.Shown<Label>().Select(l => l.Text));
                _app.Run(() => _app.Page.Navigation.PopAsync(false));

                // Selecting a row makes that syllabus current and moves the tick off the other
                // one.
                _app.Select<Syllabus>(s => s.Name == name);
                Assert.Equal(name, db.GetCurrentSyllabus().Name);
                Assert.False(_app.Ticked<Syllabus>(s => s.Name == name + "(1)"));

                foreach (var answer in new[] { CoreStrings.BtnNo, CoreStrings.BtnYes })
                {
                    _app.ContextAction<Syllabus>(s => s.Name == name + "(1)", Strings.BtnDelete);
                    Assert.Equal((CoreStrings.Confirm, string.Format(Strings.SyllabusDeletePrompt, name + "(1)")), (vm.PopupTitle, vm.PopupMessage));
                    _app.Tap(answer);
                    // No leaves the syllabus stored and Yes removes it, so the lookup by name is
                    // non-null only after No.
                    Assert.Equal(answer == CoreStrings.BtnNo, db.GetSyllabusByName(name + "(1)") != null);
                }
                Assert.DoesNotContain(name + "(1)", _app.Items<Syllabus>().Select(s => s.Name));

                var home = (HomeViewModel)_app.Home().BindingContext;
                // Deleting the syllabus that was not current leaves the first one as Home's
                // syllabus.
                Assert.Equal(name, home.Syllabus);

                // The current syllabus deleted: Home shows none, and the scale list opens empty.
                _app.Tap(home.Syllabus);
                _app.ContextAction<Syllabus>(s => s.Name == name, Strings.BtnDelete);
                _app.Tap(CoreStrings.BtnYes);
                _app.Home();
                // home is the view model read before the delete, so this relies on Home updating
                // that same instance when shown again; with no syllabus it shows SyllabusNone.
                Assert.Equal(Strings.SyllabusNone, home.Syllabus);
                _app.Run(() => home.SelectScaleCommand.Execute(null));
                Assert.Empty(((ScaleListViewModel)Assert.IsType<ScaleListPage>(_app.Page).BindingContext).ScaleList);
            });
        }
    }
}
