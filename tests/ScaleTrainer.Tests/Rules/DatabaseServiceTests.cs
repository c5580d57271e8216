using System;
using System.IO;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Config;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// DatabaseService on a real sqlite file of its own. The service is built directly rather than
    /// through DatabaseService.Instance(), whose process-wide instance belongs to the started
    /// program; the constructor opens CoreConfig.DatabasePath and needs nothing registered.
    /// </summary>
    public class DatabaseServiceTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public DatabaseServiceTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        DatabaseService Open()
        {
            var previous = CoreConfig.DatabasePath;
            CoreConfig.DatabasePath = Path.Combine(_dir, "scaletrainer.db3");
            try
            {
                return new DatabaseService();
            }
            finally
            {
                CoreConfig.DatabasePath = previous;
            }
        }

        [Fact]
        public void FirstStart_SeedsTheExampleSyllabusDefaultUserAndSettingsOnce()
        {
            Open();
            var db = Open();

            var syllabus = Assert.Single(db.GetAllSyllabus());
            Assert.Equal(Strings.SyllabusExample, syllabus.Name);
            Assert.Equal(9, syllabus.Scales.Count);
            Assert.All(syllabus.Scales, s => Assert.Equal(OctaveType.Octave1, s.NumOctaves));
            Assert.Equal(new[] { ScaleType.MajorScale, ScaleType.MajorArpeggio, ScaleType.MajorArpeggio, ScaleType.MajorScale,
                                 ScaleType.MinorNaturalScale, ScaleType.MinorArpeggio, ScaleType.MinorArpeggio,
                                 ScaleType.DominantSeventh, ScaleType.DominantSeventh },
                         syllabus.Scales.OrderBy(s => s.Id).Select(s => s.Type));

            var user = Assert.Single(db.GetAllUsers());
            Assert.Equal(Strings.UserDefault, user.Username);
            Assert.Equal(user.Id, db.GetCurrentUserId());
            Assert.Equal(syllabus.Id, db.GetCurrentSyllabus().Id);
            Assert.Equal(Strings.InstrumentGuitar, db.InstrumentById(user.Instrument).Name);

            var settings = db.GetSettings();
            Assert.Equal(5, settings.NumTestScales);
            Assert.True(settings.UseMinorHarmonic);
            Assert.False(settings.UseMinorMelodic || settings.UseMinorNatural);
            Assert.False(db.HasIntroShown());
        }

        [Fact]
        public void Syllabus_IsStoredWithItsScalesUnderAUniqueName()
        {
            var db = Open();
            var grade = new Syllabus { Name = Strings.SyllabusExample };
            grade.Scales.Add(new SyllabusScale { Tonic = NoteEnum.B_Flat, Type = ScaleType.MajorScale, NumOctaves = OctaveType.Octave2 });
            grade.Scales.Add(new SyllabusScale { Tonic = NoteEnum.G, Type = ScaleType.MinorMelodicScale, NumOctaves = OctaveType.Octave1, OctaveStart = OctaveStart.OneHigher });

            var id = db.AddNewSyllabus(grade);
            var scaleId = db.AddNewScale(id, new SyllabusScale { Tonic = NoteEnum.D, Type = ScaleType.ChromaticScale, NumOctaves = OctaveType.Octave3 });

            var read = db.GetSyllabusById(id);
            Assert.Equal(Strings.SyllabusExample + "(1)", read.Name);
            Assert.Equal(new[] { "B_Flat MajorScale Octave2 LowestTonic", "G MinorMelodicScale Octave1 OneHigher", "D ChromaticScale Octave3 LowestTonic" },
                         read.Scales.OrderBy(s => s.Id).Select(s => $"{s.Tonic} {s.Type} {s.NumOctaves} {s.OctaveStart}"));
            Assert.Equal(id, db.GetScale(id, scaleId).SyllabusId);

            db.RemoveScale(id, read.Scales.Single(s => s.Id == scaleId));
            Assert.Equal(2, db.GetSyllabusById(id).Scales.Count);

            db.DeleteSyllabus(id);
            Assert.Null(db.GetSyllabusById(id));
            Assert.Single(db.GetAllSyllabus());
        }

        [Fact]
        public void CurrentUser_FollowsTheChoiceAndIsGoneWithTheUser()
        {
            var db = Open();
            var first = db.GetCurrentUser();
            var added = new UserPrefs { Username = "Ann", Instrument = 0, CurrentSyllabusId = -1 };

            db.AddNewUser(added);
            Assert.Equal(first.Id, db.GetCurrentUserId());

            db.SetCurrentUser(added);
            Assert.Equal("Ann", db.GetCurrentUser().Username);
            Assert.Null(db.GetCurrentSyllabus());
            Assert.Equal(2, db.GetAllUsers().Count);

            db.DeleteUser(added.Id);
            Assert.Null(db.GetCurrentUser());
            Assert.Equal(first.Id, Assert.Single(db.GetAllUsers()).Id);
        }
    }
}
