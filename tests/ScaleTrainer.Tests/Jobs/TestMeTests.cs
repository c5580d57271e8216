/*
 * Runs Test me on a syllabus built for each test, feeding recorded notes through Practice and
 * tapping Record once to start and once to stop. The first test plays two one-octave arpeggios,
 * one right and one with a wrong note. It checks the note marks, the scores and the two stored
 * test records. The theory checks that silence, or a different arpeggio, gives a message and Try
 * again instead of results and stores nothing. Waits poll view-model state with timeouts sized
 * from the note count.
 */
using System;
using System.Linq;
using System.Threading;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Resources;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.View;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class TestMeTests
    {
        readonly StartedApp _app;

        public TestMeTests(StartedApp app)
        {
            _app = app;
        }

        [Fact]
        public void TestMeMarksEachScalePlayed_OneRightOneWithAWrongNote_AndStoresTheResults()
        {
            _app.WithSyllabus(syllabus =>
            {
                var db = DatabaseService.Instance();
                _app.TapTile(Strings.HomeTestMe);
                var vm = Assert.IsType<TestMeViewModel>(_app.Page.BindingContext);
                // As many scales as the settings ask for (5 at first), of the two the syllabus has.
                Assert.Equal(string.Format(Strings.TestMeXofY, 1, Math.Min(db.GetSettings().NumTestScales, 2)), vm.ScaleXofY);
                var played = new[] { "right", "wrong" }.Select(take =>
                {
                    // The app chooses the order of the scales, so each take finds its scale by the
                    // name on screen.
                    var scale = syllabus.Scales.Single(s => vm.ScaleName == s.DetailString());
                    // The recording is named after the take, and the last argument is true only
                    // for the take that should contain a wrong note.
                    Practice.Hears("test-me-" + take, Practice.Spelled(vm.Notes), take == "wrong");
                    _app.Run(() => vm.RecordCommand.Execute(null));
                    Assert.Equal(CoreStrings.BtnAssess, vm.LeftButtonText);
                    // Waits until every note has been heard, allowing the playing time for that
                    // many notes plus 5.
                    Assert.True(_app.WaitFor(() => Practice.HeardAll(vm.Digests, vm.Notes.Count), Practice.Seconds(vm.Notes.Count) + 5));
                    // The second Record stops the recording and brings up the assessment.
                    _app.Run(() => vm.RecordCommand.Execute(null));
                    Assert.True(_app.WaitFor(() => vm.ResultsPopupVisible, 5), vm.ScaleName);
                    Assert.Equal(scale.DetailString(), vm.ScaleName);
                    var marks = vm.Notes.Select(n => n.State).ToList();
                    var result = vm.TestRecord;
                    // A person reads the results before going on; meanwhile the microphone's last
                    // read (a tenth of a second) ends.
                    Thread.Sleep(300);
                    _app.Tap(CoreStrings.BtnNext);
                    return (scale, marks, result);
                }).ToList();

                Assert.All(played[0].marks, m => Assert.Equal(NoteState.Ok, m));
                Assert.Equal(100, played[0].result.ScoreCorrectNotes);
                Assert.Equal(100, played[0].result.ScoreIntonation);
                // Only the second note is unmarked, so 6 of 7 notes are right: 6/7 is 85.7%, which
                // both scores show as 86.
                Assert.Equal(new[] { NoteState.Ok, NoteState.Undefined, NoteState.Ok, NoteState.Ok, NoteState.Ok, NoteState.Ok, NoteState.Ok }, played[1].marks);
                Assert.Equal(86, played[1].result.ScoreCorrectNotes);
                Assert.Equal(86, played[1].result.ScoreIntonation);
                // Next moved on to the other scale rather than repeating the first.
                Assert.NotEqual(played[0].scale.Id, played[1].scale.Id);
                var stored = db.GetTestRecords();
                // Exactly two records means none can be left over from earlier tests.
                Assert.Equal(2, stored.Count);
                foreach (var (scale, _, result) in played)
                {
                    var record = stored.Single(r => r.ScaleId == scale.Id);
                    // Each record carries the current user, that user's instrument and the
                    // syllabus tested.
                    Assert.Equal((db.GetCurrentUserId(), db.GetCurrentUser().Instrument, syllabus.Id), (record.UserId, record.InstrumentId, record.SyllabusId));
                    Assert.Equal((result.ScoreTotal, result.ScoreCorrectNotes, result.ScoreIntonation), (record.ScoreTotal, record.ScoreCorrectNotes, record.ScoreIntonation));
                }

                // After the last scale, the completion popup is up, and Done returns to Home.
                Assert.Equal(Strings.TestMeComplete, vm.PopupTitle);
                _app.Tap(CoreStrings.BtnDone);
                Assert.IsType<HomePage>(_app.Page);
            },
                new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio, NumOctaves = OctaveType.Octave1 },
                new SyllabusScale { Tonic = NoteEnum.C, Type = ScaleType.MinorArpeggio, NumOctaves = OctaveType.Octave1 });
        }

        /// <summary>
        /// Three cases: silence with an instrument chosen, the E major arpeggio played where D
        /// major is asked for, and silence for a user with no instrument. heard is null for
        /// silence; otherwise it is the scale name the app should report.
        /// </summary>
        [Theory]
        [InlineData("", null, false)]
        [InlineData("E3 G#3 B3 E4 B3 G#3 E3", "E major arpeggio , 1 octave", false)]
        [InlineData("", null, true)]
        public void TestMeHearingNoScaleOrAnother_SaysSo_OffersToTryAgain_AndStoresNothing(string played, string heard, bool noInstrument)
        {
            _app.WithSyllabus(syllabus =>
            {
                if (noInstrument)
                {
                    // As a new user starts, with no instrument chosen yet; WithSyllabus puts the user back.
                    var user = DatabaseService.Instance().GetCurrentUser();
                    user.Instrument = -1;
                    DatabaseService.Instance().UpdateUser(user);
                }
                _app.TapTile(Strings.HomeTestMe);
                var vm = Assert.IsType<TestMeViewModel>(_app.Page.BindingContext);
                // The recording name is picked from the case; played lists its notes and is empty
                // for silence.
                Practice.Hears("test-me-" + (heard == null ? "silence" : "other") + (noInstrument ? "-no-instrument" : ""), played);
                _app.Run(() => vm.RecordCommand.Execute(null));
                // The note count is what played holds, zero for silence. The timeout allows for
                // seven notes, the length of the one-octave arpeggio that is asked for.
                Assert.True(_app.WaitFor(() => Practice.HeardAll(vm.Digests, played.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length), Practice.Seconds(7) + 5));
                _app.Run(() => vm.RecordCommand.Execute(null));
                // The expected message names the syllabus's only scale and, when something was
                // heard, what it was.
                var expected = heard == null ? Strings.ScaleUnheard : string.Format(Strings.ScaleUnexpected, syllabus.Scales[0].DetailString(), heard);
                Assert.True(_app.WaitFor(() => vm.ScaleName == expected, 5), vm.ScaleName);
                // Try again and Next replace the results: no popup is shown and no record is
                // stored.
                Assert.Equal((CoreStrings.BtnTryAgain, CoreStrings.BtnNext), (vm.LeftButtonText, vm.MidButtonText));
                Assert.False(vm.ResultsPopupVisible);
                Assert.Empty(DatabaseService.Instance().GetTestRecords());
            }, new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio, NumOctaves = OctaveType.Octave1 });
        }
    }
}
