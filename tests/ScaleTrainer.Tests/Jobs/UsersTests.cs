/*
 * Drives the started program's user screen. It adds two users through the new-user popup, renames
 * one through its edit action, chooses one, deletes one, and then deletes the current user too.
 * Each step is checked on the list the page shows and in the database, and the Home view model is
 * read afterwards. The user that was current before is saved first and put back in finally, and
 * Home is shown again, so later tests in the "App" collection start from the same state.
 */
using System;
using System.Linq;
using ralnoVel.Core.Resources;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// Tests in the "App" collection share one StartedApp fixture and do not run in parallel, so
    /// any state a test changes must be put back.
    /// </summary>
    [Collection("App")]
    public class UsersTests
    {
        readonly StartedApp _app;

        public UsersTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void AddTwoUsers_RenameOne_ChooseOne_DeleteOne_TheListAndHomeFollow()
        {
            var db = DatabaseService.Instance();
            var before = db.GetCurrentUser();
            // Each name carries a new Guid, so the test never matches a user left in the database
            // by an earlier run or another test.
            string ann = "Ann " + Guid.NewGuid(), bob = "Bob " + Guid.NewGuid(), anna = "Anna " + Guid.NewGuid();
            try
            {
                // Tapping the user label on Home is expected to open the UserPage, which the next
                // line checks.
                _app.Tap(((HomeViewModel)_app.Home().BindingContext).User);
                var page = Assert.IsType<UserPage>(_app.Page);
                var vm = (UserViewModel)page.BindingContext;
                foreach (var name in new[] { ann, bob })
                {
                    _app.Toolbar(Strings.NewUser);
                    Assert.True(vm.IsPopupVisible);
                    Assert.Equal(Strings.UserNamePrompt, vm.PopupTitle);
                    _app.Type(name);
                    _app.Tap(CoreStrings.BtnDone);
                    Assert.False(vm.IsPopupVisible);
                    // Adding a user also makes it the current user, so Bob is current after the
                    // loop.
                    Assert.Equal(name, db.GetCurrentUser().Username);
                }
                Assert.Contains(ann, _app.Items<UserPrefs>().Select(u => u.Username));

                // The edit action opens the popup filled with the old name, and the typed text
                // replaces it.
                _app.ContextAction<UserPrefs>(u => u.Username == ann, CoreStrings.BtnEdit);
                Assert.Equal(ann, vm.PopupEditText);
                _app.Type(anna);
                _app.Tap(CoreStrings.BtnDone);
                var users = _app.Items<UserPrefs>().Select(u => u.Username).ToList();
                Assert.Contains(anna, users);
                Assert.DoesNotContain(ann, users);

                // Selecting a row is what changes the database's current user.
                _app.Select<UserPrefs>(u => u.Username == anna);
                Assert.Equal(anna, db.GetCurrentUser().Username);

                _app.ContextAction<UserPrefs>(u => u.Username == bob, Strings.BtnDelete);
                Assert.DoesNotContain(bob, _app.Items<UserPrefs>().Select(u => u.Username));
                // Deletion is checked in the database as well as on the list.
                Assert.DoesNotContain(bob, db.GetAllUsers().Select(u => u.Username));

                var home = (HomeViewModel)_app.Home().BindingContext;
                // Anna has no instrument or syllabus set, so Home shows the two "none" strings and
                // IsLoggedIn is expected to be false.
                Assert.Equal((anna, Strings.InstrumentNone, Strings.SyllabusNone, false), (home.User, home.Instrument, home.Syllabus, home.IsLoggedIn));

                // Deleting the current user leaves none chosen: Home asks for one.
                _app.Tap(anna);
                _app.ContextAction<UserPrefs>(u => u.Username == anna, Strings.BtnDelete);
                Assert.Null(db.GetCurrentUser());
                home = (HomeViewModel)_app.Home().BindingContext;
                Assert.Equal((Strings.CurrentUserSelect, Strings.CurrentUserSelect, false), (home.User, home.Syllabus, home.HasUser));
            }
            finally
            {
                // Puts back the user that was current before the test, even if an assert above
                // failed.
                db.SetCurrentUser(before);
                _app.HomeAgain();
            }
        }
    }
}
