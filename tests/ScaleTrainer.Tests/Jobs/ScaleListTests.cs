/*
 * Drives a syllabus's scale list the way a person would, on the one app that every class in the
 * "App" collection shares. AddScales goes from the list's Add button through the type page and the
 * key page and then back to the list. The test uses it to fill an empty syllabus and checks the
 * list against the database. It then flips one scale's octave start in edit mode, deletes one
 * scale and opens another for practice. Each step checks both the screen and DatabaseService, so
 * the list order has to match the stored order.
 */
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// Classes in one xUnit collection never run in parallel, so this class and the other job tests
    /// take turns on the same started app and its database.
    /// </summary>
    [Collection("App")]
    public class ScaleListTests
    {
        readonly StartedApp _app;

        public ScaleListTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>Add on the scale list, then the type row, then each key row with its octaves; back to the list.</summary>
        void AddScales(ScaleType type, params (NoteEnum tonic, string octaves)[] keys)
        {
            _app.Toolbar(Translator.Instance["ScaleListAdd"]);
            Assert.IsType<ScaleTypePage>(_app.Page);
            _app.Select<ScaleItem>(i => i.Type == type);
            // The key page's view model is kept so that the popup picker's title and visibility
            // can be read after each key.
            var vm = (ScaleKeyViewModel)Assert.IsType<ScaleKeyPage>(_app.Page).BindingContext;
            foreach (var (tonic, octaves) in keys)
            {
                _app.Select<ScaleKeyViewModel.KeyItem>(k => k.Note == tonic);
                Assert.Equal(CoreStrings.OctavePrompt, vm.PopupPickerTitle);
                // A null octave text stands for a key tapped by mistake: Cancel closes the picker
                // and no toast is expected.
                if (octaves == null)
                    _app.Tap(CoreStrings.BtnCancel);
                else
                    Assert.Contains("[toast] " + string.Format(Strings.ScaleAdded, new SyllabusScale { Tonic = tonic, Type = type }.Summary),
                        _app.Printed(() => _app.Choose(octaves)));
                Assert.False(vm.IsPopupPickerVisible);
            }
            // Two pops go from the key page to the type page and then to the scale list. Each runs
            // in its own Run, so the second reads the page that the first one left.
            _app.Run(() => _app.Page.Navigation.PopAsync(false));
            _app.Run(() => _app.Page.Navigation.PopAsync(false));
        }

        [Fact]
        public void AddScalesThroughTheTypeAndKeyPages_SwitchOctaveStart_DeleteOne_OpenLearn()
        {
            var db = DatabaseService.Instance();
            _app.WithSyllabus(syllabus =>
            {
                _app.Run(() => ((HomeViewModel)_app.Page.BindingContext).SelectScaleCommand.Execute(null));
                var vm = (ScaleListViewModel)Assert.IsType<ScaleListPage>(_app.Page).BindingContext;
                Assert.Equal(syllabus.Name, vm.Title);
                Assert.Empty(vm.ScaleList);
                Assert.Contains(Translator.Instance["SyllabusScalesEmpty"], _app.Shown<Xamarin.Forms.Label>().Select(l => l.Text));

                // A key tapped by mistake is let go with Cancel: nothing is added for it.
                AddScales(ScaleType.MajorScale, (NoteEnum.D, string.Format(CoreStrings.MoreOctaves, "2")), (NoteEnum.F, null), (NoteEnum.A, CoreStrings.OneOctave));
                AddScales(ScaleType.MinorHarmonicScale, (NoteEnum.E, CoreStrings.OneOctave));
                // The list keeps the order the scales were added in: D major (two octaves), A
                // major (one) and E harmonic minor (one). The cancelled F is absent, and the
                // MoreOctaves text formatted with "2" is stored as Octave2.
                var listed = _app.Items<SyllabusScale>().Select(s => (s.Type, s.Tonic, s.NumOctaves)).ToList();
                Assert.Equal(new[] { (ScaleType.MajorScale, NoteEnum.D, OctaveType.Octave2), (ScaleType.MajorScale, NoteEnum.A, OctaveType.Octave1),
                    (ScaleType.MinorHarmonicScale, NoteEnum.E, OctaveType.Octave1) }, listed);
                // Comparing against the stored syllabus checks that the list shows the scales in
                // storage order.
                Assert.Equal(listed, db.GetSyllabusById(syllabus.Id).Scales.Select(s => (s.Type, s.Tonic, s.NumOctaves)));

                _app.Toolbar(Translator.Instance["ScaleListEdit"]);
                Assert.True(vm.IsEdit);
                Assert.Contains(Strings.ScaleListEditPrompt + " " + Strings.ScaleListEditPromptAndroid, _app.Shown<Xamarin.Forms.Label>().Select(l => l.Text));
                var major = _app.Items<SyllabusScale>().First(s => s.Tonic == NoteEnum.D);
                var row = (Xamarin.Forms.ViewCell)_app.Row<SyllabusScale>(s => s == major);
                // The row's view tree is walked inside Run, on the main thread. In edit mode
                // exactly one visible button is expected in the row: the octave-start toggle.
                var toggle = _app.Run(() => StartedApp.Descendants(row.View).OfType<Xamarin.Forms.Button>().Single(StartedApp.IsShown));
                Assert.Equal(Translator.Instance["ScaleOctaveLowest"], toggle.Text);
                _app.Run(() => toggle.Command.Execute(toggle.CommandParameter));
                // One tap moves the start from the lowest octave to one higher, read back from the
                // database by syllabus id and scale id.
                Assert.Equal(OctaveStart.OneHigher, db.GetScale(major.SyllabusId, major.Id).OctaveStart);

                _app.ContextAction<SyllabusScale>(s => s.Type == ScaleType.MinorHarmonicScale, Strings.BtnDelete);
                // After E harmonic minor is deleted, D and A keep their order both on screen and
                // in storage.
                var kept = new[] { NoteEnum.D, NoteEnum.A };
                Assert.Equal(kept, _app.Items<SyllabusScale>().Select(s => s.Tonic));
                Assert.Equal(kept, db.GetSyllabusById(syllabus.Id).Scales.Select(s => s.Tonic));

                // Back leaves edit mode, which the practice prompt label shows.
                _app.Toolbar(Translator.Instance["ScaleListBack"]);
                Assert.Contains(Strings.ScaleListPractice, _app.Shown<Xamarin.Forms.Label>().Select(l => l.Text));
                _app.Select<SyllabusScale>(s => s.Id == major.Id);
                // Outside edit mode, tapping a row opens its LearnPage, titled with the scale's
                // summary.
                Assert.Equal(major.Summary, Assert.IsType<LearnPage>(_app.Page).Title);
            });
        }
    }
}
