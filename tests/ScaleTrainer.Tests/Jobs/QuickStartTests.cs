/*
 * Walks Quick Start inside a throwaway syllabus from WithSyllabus. It picks a note, scale type and
 * octaves through popup pickers, checks the scale that Learn and Test build from that choice, then
 * adds two versions to the syllabus and checks that the choice is stored. Pickers are opened by
 * running the view model's commands on the main thread and answered with Choose. Learn and Test
 * are left with the activity's back button, so the same Quick Start page and view model carry on
 * to the next steps.
 */
using System;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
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
    public class QuickStartTests
    {
        readonly StartedApp _app;

        public QuickStartTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void QuickStartChoosesAScale_LearnsIt_TestsIt_AndAddsItAndAnotherToTheSyllabus()
        {
            _app.WithSyllabus(syllabus =>
            {
                _app.TapTile(Strings.QuickStart);
                var vm = Assert.IsType<QuickStartViewModel>(_app.Page.BindingContext);
                _app.Tap(vm.NoteString);
                // The note picker shows its title and the twelve notes; a tap chooses one and closes it.
                Assert.Contains(Strings.QuickStartNoteTitle, _app.Shown<Label>().Select(l => l.Text));
                Assert.Equal(12, _app.Shown<RadioButton>().Count);
                _app.Choose("E");
                Assert.Empty(_app.Shown<RadioButton>());
                Assert.Contains(_app.Shown<Button>(), b => b.Text == "E");
                _app.Run(() => vm.ScaleCommand.Execute(null));
                var offered = _app.Shown<RadioButton>().Select(r => (string)r.Content).ToList();
                var settings = DatabaseService.Instance().GetSettings();
                // The scale picker must offer each minor form exactly when the stored settings
                // enable it, compared as a tuple of three flags.
                Assert.Equal((settings.UseMinorHarmonic, settings.UseMinorMelodic, settings.UseMinorNatural),
                    (offered.Contains(ScaleType.MinorHarmonicScale.DisplayableString()), offered.Contains(ScaleType.MinorMelodicScale.DisplayableString()), offered.Contains(ScaleType.MinorNaturalScale.DisplayableString())));
                _app.Choose(ScaleType.MinorHarmonicScale.DisplayableString());
                _app.Run(() => vm.OctaveCommand.Execute(null));
                // Picks the second octave choice offered; the assertion below expects that to be
                // two octaves.
                _app.Choose(_app.Shown<RadioButton>()[1].Content as string);
                // The command runs with no Choose after it; the assertion expects this alone to
                // leave OctaveStart at OneHigher.
                _app.Run(() => vm.OctaveStartCommand.Execute(null));
                Assert.Equal((NoteEnum.E, ScaleType.MinorHarmonicScale, OctaveType.Octave2, OctaveStart.OneHigher), (vm.Note, vm.ScaleType, vm.OctaveType, vm.OctaveStart));

                _app.Tap(Strings.QuickStartLearn);
                var learn = Assert.IsType<LearnViewModel>(_app.Page.BindingContext);
                // Two octaves of E harmonic minor, from E3 up to E5 and back down: 15 notes up and
                // 14 down, 29 in all.
                Assert.Equal("E3 F#3 G3 A3 B3 C4 D#4 E4 F#4 G4 A4 B4 C5 D#5 E5 D#5 C5 B4 A4 G4 F#4 E4 D#4 C4 B3 A3 G3 F#3 E3", Practice.Spelled(learn.Notes));
                _app.Run(() => _app.Activity.OnBackPressed());
                _app.Tap(Strings.QuickStartTest);
                var test = Assert.IsType<TestMeViewModel>(_app.Page.BindingContext);
                // Test holds only the quick-start scale, shown as 1 of 1, under the Quick Start
                // test name and with the same notes as Learn.
                Assert.Equal(string.Format(Strings.TestMeXofY, 1, 1), test.ScaleXofY);
                Assert.Equal(Strings.QuickStartTest, test.SyllabusName);
                Assert.Equal(Practice.Spelled(learn.Notes), Practice.Spelled(test.Notes));
                _app.Run(() => _app.Activity.OnBackPressed());

                Assert.IsType<QuickStartPage>(_app.Page);
                // Adding hides the add button, so the same choice can't be added twice; switching
                // to the first octave choice brings it back for a second add.
                _app.Tap(string.Format(Strings.QuickStartAddToSyllabus, syllabus.Name));
                Assert.DoesNotContain(_app.Shown<Button>(), b => b.Text == vm.AddToSyllabusLabel);
                _app.Run(() => vm.OctaveCommand.Execute(null));
                _app.Choose(_app.Shown<RadioButton>()[0].Content as string);
                _app.Tap(string.Format(Strings.QuickStartAddToSyllabus, syllabus.Name));
                var added = DatabaseService.Instance().GetSyllabusById(syllabus.Id).Scales.OrderBy(s => s.NumOctaves).ToList();
                // Ordered by octaves, the syllabus must hold the one-octave and two-octave
                // versions, both E harmonic minor starting one higher.
                Assert.Equal(new[] { OctaveType.Octave1, OctaveType.Octave2 }, added.Select(s => s.NumOctaves));
                Assert.All(added, s => Assert.Equal((NoteEnum.E, ScaleType.MinorHarmonicScale, OctaveStart.OneHigher), (s.Tonic, s.Type, s.OctaveStart)));

                // Opened again, the page shows the choice as it was left, octave start too, and keeps it stored.
                _app.Home();
                _app.TapTile(Strings.QuickStart);
                // When the page is built again, the octave-start button shows the stored choice.
                Assert.Contains(_app.Shown<Button>(), b => b.Text == Strings.ScaleOctaveHighter);
                Assert.Equal(OctaveStart.OneHigher, DatabaseService.Instance().GetQuickStartRecord().OctaveStart);
            });
        }
    }
}
