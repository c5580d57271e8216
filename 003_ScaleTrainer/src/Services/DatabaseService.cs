/*
 * Keeps the app's SQLite data (users, syllabi with their scales, settings, test and plan records,
 * notifications and per-instrument preferences) behind one shared service, along with a fixed
 * in-memory instrument list. Instance() builds the single object under _lock and registers it so
 * every caller gets the same one. The constructor opens the database, creates the tables and
 * builds the instruments. On first start it also seeds an example syllabus, a default user marked
 * current, core settings and scale settings. The stored current-user row decides which syllabus,
 * scales and test records later calls return.
 */
using System;
using SQLite;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Config;
using SQLiteNetExtensions.Extensions;
using ralnoVel.Core.Interfaces;
using ralnoVel.Core.Services;
using ralnoVel.Core.Model;
using ScaleTrainer.Resources;

namespace ScaleTrainer.Services
{
	public class DatabaseService :  DatabaseServiceBase,  IDatabaseService
	{
		/// <summary>
		/// Hides the base Instance() so the object created and registered is this subclass. The
		/// null check runs inside _lock, so concurrent first callers still build and register only
		/// one instance; later calls just return it.
		/// </summary>
		new public static IDatabaseService Instance() 
		{
			lock (_lock)
			{
				if (_instance == null)
				{
					_instance = new ScaleTrainer.Services.DatabaseService();
					// Registered under the base interface as well, so code that asks the IoC
					// gateway for IDatabaseServiceBase gets this same subclass object.
					DependencyService.Get<IIoCGateway>().Register<IDatabaseServiceBase>(_instance);
					// The converters and views that read IDatabaseService from DependencyService get this same instance.
					DependencyService.RegisterSingleton<IDatabaseService>((IDatabaseService)_instance);
				}
				return (IDatabaseService)_instance;
			}   
		}

		/// <summary>
		/// Built once in the constructor and never read from the database; GetAllInstruments and
		/// InstrumentById serve it from memory.
		/// </summary>
		List<Instrument> _allInstruments;

		public DatabaseService()
		{
            _allInstruments = new List<Instrument>();
            // Create lets the file be made on first run, and ReadWrite lets the service both read
            // and change it. The connection is kept in the base-class field _db for every later
            // call.
            _db = new SQLiteConnection(CoreConfig.DatabasePath, SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache | SQLiteOpenFlags.ReadWrite);

            // sqlite-net's CreateTable makes each table only when it is missing, so this block
            // runs on every start without losing existing rows. An exception here is only logged,
            // and construction goes on to the instruments and the first-start check.
            try
            {
                _db.CreateTable<UserPrefs>();
                _db.CreateTable<Syllabus>();
                _db.CreateTable<SyllabusScale>();
                _db.CreateTable<ScaleSettings>();
                _db.CreateTable<CurrentUser>();
                _db.CreateTable<TestMeRecord>();
                _db.CreateTable<TrainingPlanRecord>();
                _db.CreateTable<PendingNotification>();
                _db.CreateTable<ScaleUpdate>();
                _db.CreateTable<UserInstrumentPrefs>();
                _db.CreateTable<QuickStartRecord>();

                CreateBaseTables(_db);

            }
            catch (Exception e)
            {
                DependencyService.Get<IPlatformDebug>()?.Error("EXCEPTION " + e);
            }

            // Runs outside the try, so the instrument list is built even when table creation
            // fails.
            CreateInstruments();

            // The CoreSettings row decides whether seeding runs. A database with no such row is
            // treated as a first start, the same as one whose row still has IsFirstStart set.
            CoreSettings cs = _db.Table<CoreSettings>().FirstOrDefault();

            if (cs == null || (cs != null && cs.IsFirstStart))
            {
                var syllabus = new Syllabus() { Name = Strings.SyllabusExample };

                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, Type = ralnoVel.Core.Enums.Music.ScaleType.MajorScale });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, Type = ralnoVel.Core.Enums.Music.ScaleType.MajorArpeggio, OctaveStart = ralnoVel.Core.Enums.Music.OctaveStart.OneHigher });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, Type = ralnoVel.Core.Enums.Music.ScaleType.MajorArpeggio });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, Type = ralnoVel.Core.Enums.Music.ScaleType.MajorScale });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, Type = ralnoVel.Core.Enums.Music.ScaleType.MinorNaturalScale });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, Type = ralnoVel.Core.Enums.Music.ScaleType.MinorArpeggio });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, Type = ralnoVel.Core.Enums.Music.ScaleType.MinorArpeggio });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, Type = ralnoVel.Core.Enums.Music.ScaleType.DominantSeventh, OctaveStart = ralnoVel.Core.Enums.Music.OctaveStart.OneHigher });
                syllabus.Scales.Add(new SyllabusScale() { NumOctaves = ralnoVel.Core.Enums.Music.OctaveType.Octave1, Tonic = ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, Type =ralnoVel.Core.Enums.Music.ScaleType.DominantSeventh });

                // The syllabus is stored before the user because the user's CurrentSyllabusId
                // needs the id that AddNewSyllabus returns. If a syllabus with the same name
                // already exists, AddNewSyllabus stores this one under a suffixed name.
                var id = AddNewSyllabus(syllabus);

                var up = new UserPrefs() { Instrument = 2, CurrentSyllabusId = id, Username = Strings.UserDefault, Id = 0 };
                AddNewUser(up);
                // Must follow AddNewUser, since SetCurrentUser records up.Id as it stands after
                // the insert.
                SetCurrentUser(up);

                var cs2 = new CoreSettings()
                {
                    Id = 0,
                    IsFirstStart = false,
                    ShownIntro = false
                };
                // Writing IsFirstStart = false stops this seeding block from running again on the
                // next start. A failure here is ignored, and the block goes on to write the scale
                // settings.
                try
                {
                    _db.InsertOrReplace(cs2);
                }
                catch(Exception)
                {

                }
                    
                // All four scale factors start at 1.0, the same value GetScaleFactor returns when
                // no settings row exists.
                var settings = new ScaleSettings()
                {
                    NumTestScales = 5,
                    LongTonic = true,
                    UseMinorNatural = false,
                    UseMinorHarmonic = true,
                    UseMinorMelodic = false,
                    ShowScore = true,
                    LandscapeLearnScale = 1.0f,
                    LandscapeTestMeScale = 1.0f,
                    PortraitLearnScale = 1.0f,
                    PortraitTestMeScale = 1.0f,
                    Version = 1
                };
                try
                {
                    UpdateSettings(settings);
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Builds seven instruments with their tunings, clef, highest fret and support flags. The
        /// ids are not in list order (0, 6, 5, 1, 2, 3, 4), so code must look instruments up by id,
        /// never by position.
        /// </summary>
        void CreateInstruments()
        {
            var list = new List<Instrument>()
            {

                new Instrument(0, Strings.InstrumentViolin, new ralnoVel.Core.Services.AudioPitchDetection.MusicNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 3))
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                    {
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 3),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, 4),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 4),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 5)

                    },
                    MaxFret = 20,
                    SupportsFingerboard = true,
                    SupportsTab = true
                },

                new Instrument(6, Strings.InstrumentViola, new ralnoVel.Core.Services.AudioPitchDetection.MusicNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, 3))
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                {
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, 3),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 3),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, 4),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 4)
                },
                    ClefType = ralnoVel.Core.Enums.ClefType.Alto,
                    MaxFret = 20,
                    SupportsFingerboard = true,
                    SupportsTab = true
                },

                new Instrument(5, Strings.InstrumentMandolin, new ralnoVel.Core.Services.AudioPitchDetection.MusicNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 3))
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                {
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 3),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, 4),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 4),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 5)
                },
                    MaxFret = 20,
                    SupportsFingerboard = true,
                    SupportsTab = true
                },

                new Instrument(1, Strings.InstrumentCello, new ralnoVel.Core.Services.AudioPitchDetection.MusicNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, 2))
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                {
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, 2),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 2),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, 3),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 3),
                },
                    ClefType = ralnoVel.Core.Enums.ClefType.Bass,
                    MaxFret = 24,
                    SupportsFingerboard = true,
                    SupportsTab = true
                },


                new Instrument(2, Strings.InstrumentGuitar, new ralnoVel.Core.Services.AudioPitchDetection.MusicNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 2), -1)
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                    {
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 2),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 2),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, 3),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 3),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.B, 3),
                        new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 4)
                    },
                    MaxFret = 22,
                    SupportsFingerboard = true,
                    SupportsTab = true
                },


                new Instrument(3, Strings.InstrumentUkelele, new ralnoVel.Core.Services.AudioPitchDetection.MusicNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, 4))
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                {
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 4),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.C, 4),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 4),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 4)
                },
                    IgnoreStrings = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                {
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 4)
                },
                    MaxFret = 12,
                    SupportsFingerboard = true,
                    SupportsTab = true
                },

                new Instrument(4, Strings.InstrumentBassGuitar, new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 1), -1)
                {
                    Tuning = new List<ralnoVel.Core.Services.AudioPitchDetection.SimpleNote>
                {
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.E, 1),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.A, 1),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.D, 2),
                    new ralnoVel.Core.Services.AudioPitchDetection.SimpleNote(ralnoVel.Core.Services.AudioPitchDetection.NoteEnum.G, 2)
                },
                    ClefType = ralnoVel.Core.Enums.ClefType.Bass,
                    MaxFret = 24,
                    SupportsFingerboard = true,
                    SupportsTab = true
                }
            };

            // Sorts by the localized display name, so the order GetAllInstruments returns follows
            // the current language's names rather than the ids.
            _allInstruments.AddRange(list.OrderBy(a => a.Name).ToList());
        }


        // methods

        public Int32 GetCurrentUserId()
        {
            // C# lock is re-entrant for the same thread, so GetCurrentUser and DeleteSyllabus can
            // call this while already holding _lock.
            lock (_lock)
            {
                var cu = _db.Table<CurrentUser>().FirstOrDefault();
                if (cu != null)
                {
                    return cu.CurrentUserId;
                }
                else
                {
                    // -1 is the "no current user" sentinel. GetCurrentUser checks for id >= 0
                    // before querying.
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns null when no current-user row exists, or when its id matches no stored user.
        /// </summary>
        public UserPrefs GetCurrentUser()
        {
            lock (_lock)
            {
                var id = GetCurrentUserId();
                if (id >= 0)
                {
                    return _db.Table<UserPrefs>().Where(i => i.Id == id).FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Each call writes Id 0 so that InsertOrReplace targets the same row, keeping one
        /// current-user record. A null argument leaves the current user unchanged.
        /// </summary>
        public void SetCurrentUser(UserPrefs up)
        {
            lock (_lock)
            {
                if (up != null)
                {
                    _db.InsertOrReplace(new CurrentUser() { CurrentUserId = up.Id, Id = 0 });
                }
            }
        }

        public void AddNewUser(UserPrefs up)
        {
            lock (_lock)
            {
                _db.Insert(up);
            }
        }

        public void UpdateUser(UserPrefs up)
        {
            lock (_lock)
            {
                _db.Update(up);
            }
        }

        /// <summary>
        /// Looks the user up first, so an unknown id does nothing instead of attempting a delete.
        /// </summary>
        public void DeleteUser(Int32 userId)
        {
            lock (_lock)
            {
                var user = _db.Table<UserPrefs>().Where(i => i.Id == userId).FirstOrDefault();
                if (user != null)
                {
                    _db.Delete<UserPrefs>(user.Id);
                }
            }
        }

        public List<UserPrefs> GetAllUsers()
        {
            lock (_lock)
            {
                return _db.Table<UserPrefs>().ToList();
            }
        }

        /// <summary>
        /// InsertOrReplace lets the same call either add the record or overwrite one whose key
        /// already exists. GetQuickStartRecord reads back only the first row.
        /// </summary>
        public void InsertQuickStartRecord(QuickStartRecord r)
        {
            lock (_lock)
            {
                _db.InsertOrReplace(r);
            }
        }

        public QuickStartRecord GetQuickStartRecord()
        {
            lock (_lock)
            {
                return _db.Table<QuickStartRecord>().FirstOrDefault();
            }
        }

        public void InsertTestingPlanRecord(TrainingPlanRecord r)
        {
            lock (_lock)
            {
                _db.Insert(r);
            }
        }

        public List<TrainingPlanRecord> GetTestingPlanRecords()
        {
            lock (_lock)
            {
                return _db.Table<TrainingPlanRecord>().ToList();
            }
        }

        public DateTime GetNextPlanRecord()
        {
            lock (_lock)
            {
                return DateTime.Now;
            }
        }

        public void DeletePlanRecord(int id)
        {
            lock (_lock)
            {
                _db.Delete<TrainingPlanRecord>(id);
            }
        }

        public void UpdatePlanRecord(TrainingPlanRecord r)
        {
            lock (_lock)
            {
                _db.Update(r);
            }
        }

        /// <summary>
        /// Keeps at most one pending notification per user. Any existing rows for r.UserId are
        /// deleted before r is inserted, so the newest call wins.
        /// </summary>
        public void AddPendingNotification(PendingNotification r)
        {
            lock (_lock)
            {
                foreach (var i in _db.Table<PendingNotification>().Where(t => t.UserId == r.UserId))
                {
                    _db.Delete(i);
                }
                _db.Insert(r);
            }
        }

        /// <summary>
        /// Returns an empty list when the user has no pending notification.
        /// </summary>
        public List<PendingNotification> GetPendingNotificationsForUser(int userID)
        {
            lock (_lock)
            {
                return _db.Table<PendingNotification>().Where(t => t.UserId == userID).ToList();
            }
        }

        public void DeletePendingNotification(PendingNotification r)
        {
            lock (_lock)
            {
                _db.Delete(r);
            }
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so a caller that changes it changes what
        /// every later caller sees.
        /// </summary>
        public List<Instrument> GetAllInstruments()
        {
            lock (_lock)
            {
                return _allInstruments;
            }
        }

        /// <summary>
        /// Returns null for an id that matches none of the built instruments.
        /// </summary>
        public Instrument InstrumentById(int id)
        {
            lock (_lock)
            {
                return _allInstruments.Where(i => i.Id == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Reads only the Syllabus row, so Scales is not filled; GetSyllabusById loads the scales
        /// too.
        /// </summary>
        public Syllabus SyllabusById(int id)
        {
            lock (_lock)
            {
                return _db.Table<Syllabus>().Where(i => i.Id == id).FirstOrDefault();
            }
        }

        public ScaleSettings GetSettings()
        {
            lock (_lock)
            {
                return _db.Table<ScaleSettings>().FirstOrDefault();
            }
        }

        /// <summary>
        /// InsertOrReplace lets the first-start seeding and later edits use the same call, whether
        /// or not a settings row exists yet.
        /// </summary>
        public void UpdateSettings(ScaleSettings s)
        {
            lock (_lock)
            {
                _db.InsertOrReplace(s);
            }
        }

        // ScaleUpdate records

        public void AddScaleUpdate(ScaleUpdate su)
        {
            lock (_lock)
            {
                _db.Insert(su);
            }
        }

        public void ReplaceScaleUpdate(ScaleUpdate su)
        {
            lock (_lock)
            {
                _db.Update(su);
            }
        }

        public void RemoveScaleUpdate(ScaleUpdate su)
        {
            lock (_lock)
            {
                _db.Delete(su);
            }
        }

        /// <summary>
        /// Matches on all three keys and returns null when no update exists for that user, scale
        /// and instrument combination.
        /// </summary>
        public ScaleUpdate GetScaleUpdate(int userId, int scaleId, int instrumentId)
        {
            lock (_lock)
            {
                return _db.Table<ScaleUpdate>().FirstOrDefault(t => t.UserId == userId && t.ScaleId == scaleId && t.InstrumentId == instrumentId);
            }
        }

        /// <summary>
        /// Makes the name unique before inserting by appending a counter to the original name. For
        /// example, if "Grade" and "Grade(1)" both exist, the loop tries "Grade(1)", then
        /// "Grade(2)", and stores the syllabus as "Grade(2)". The new name is written into s, so
        /// the caller sees it.
        /// </summary>
        public Int32 AddNewSyllabus(Syllabus s)
        {
            lock (_lock)
            {
                string origName = s.Name;
                int idx = 1;
                while (GetSyllabusByName(s.Name) != null)
                {
                    // Builds each candidate from origName, so suffixes do not pile up as
                    // "Grade(1)(2)".
                    s.Name = String.Format("{0}({1})", origName, idx);
                    idx++;
                }

                // The true argument makes the insert recursive, so the syllabus's scales are
                // inserted along with it.
                _db.InsertWithChildren(s, true);

                // Reads the id back by name; this is reliable only because the loop above made the
                // name unique.
                return GetSyllabusByName(s.Name).Id;
            }
        }

        /// <summary>
        /// Removes only the current user's test records for this syllabus; test records of other
        /// users stay. An unknown id does nothing.
        /// </summary>
        public void DeleteSyllabus(Int32 id)
        {
            lock (_lock)
            {
                var s = _db.Table<Syllabus>().Where(i => i.Id == id).FirstOrDefault();
                if (s != null)
                {
                    var userId = GetCurrentUserId();
                    foreach (var t in _db.Table<TestMeRecord>().Where(t => t.SyllabusId == s.Id && t.UserId == userId).ToList())
                    {
                        _db.Delete<TestMeRecord>(t.Id);
                    }
                    _db.Delete<Syllabus>(s.Id);
                }
            }
        }

        /// <summary>
        /// Updates the syllabus together with its child relationships, so changes to its Scales
        /// list are stored too.
        /// </summary>
        public void UpdateSyllabus(Syllabus s)
        {
            lock (_lock)
            {
                _db.UpdateWithChildren(s);
            }
        }

        public Syllabus GetSyllabusByName(string n)
        {
            lock (_lock)
            {
                return _db.Table<Syllabus>().Where(t => t.Name == n).FirstOrDefault();
            }
        }

        public Int32 AddNewScale(Int32 sylId, SyllabusScale s)
        {
            lock (_lock)
            {
                // get current Syllabus
                var syl = GetSyllabusById(sylId);
                // add the new scale
                syl.Scales.Add(s);
                // Saving the whole syllabus with its children is what inserts the new scale and
                // links it to the syllabus.
                _db.InsertOrReplaceWithChildren(syl);
                // get id of new scale and return it
                var ns = GetSyllabusById(sylId).Scales.Where(a => a.NumOctaves == s.NumOctaves && a.StartOctave == s.StartOctave && a.Tonic == s.Tonic && a.Type == s.Type).FirstOrDefault();
                // -1 tells the caller that no stored scale with the same octaves, start octave,
                // tonic and type was found after saving.
                if (ns != null)
                {
                    return ns.Id;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Updates only the scale row; the owning syllabus is not touched.
        /// </summary>
        public void UpdateScale(SyllabusScale s)
        {
            lock (_lock)
            {
                _db.Update(s);
            }
        }

        /// <summary>
        /// The scale is matched by Id within the given syllabus. If it is not in that syllabus,
        /// nothing is saved.
        /// </summary>
        public void RemoveScale(int sylId, SyllabusScale s)
        {
            lock (_lock)
            {
                // get current Syllabus
                var syl = GetSyllabusById(sylId);
                // find the scale and remove it
                var fs = syl.Scales.Where(r => r.Id == s.Id).FirstOrDefault();
                if (fs != null)
                {
                    syl.Scales.Remove(fs);
                    // Saving the syllabus without the removed scale is what updates the stored
                    // relationship.
                    _db.InsertOrReplaceWithChildren(syl);
                    GetSyllabusById(syl.Id);
                }
            }
        }

        /// <summary>
        /// Loads the syllabus with its scales, one level deep (false means not recursive). Any
        /// exception, such as an id with no row, turns into a null return.
        /// </summary>
        public Syllabus GetSyllabusById(Int32 id)
        {
            lock (_lock)
            {
                try
                {
                    return _db.GetWithChildren<Syllabus>(id, false);
                }
                catch (Exception)
                {

                }
                return null;
            }
        }

        /// <summary>
        /// Passing null as the filter returns every syllabus, each with its scales loaded one level
        /// deep.
        /// </summary>
        public List<Syllabus> GetAllSyllabus()
        {
            lock (_lock)
            {
                return _db.GetAllWithChildren<Syllabus>(null, false);
            }
        }

        /// <summary>
        /// Returns null when there is no current user or the user's syllabus id is negative.
        /// </summary>
        public Syllabus GetCurrentSyllabus()
        {
            lock (_lock)
            {
                var cu = GetCurrentUser();
                if (cu != null && cu.CurrentSyllabusId >= 0)
                {
                    return GetSyllabusById(cu.CurrentSyllabusId);
                }
                return null;
            }
        }

        /// <summary>
        /// Follows the current user to the current syllabus and returns its scales. A negative
        /// syllabus id gives an empty list.
        /// </summary>
        public List<SyllabusScale> GetSyllabusScales()
        {
            lock (_lock)
            {
                var cu = GetCurrentUser();
                if (cu.CurrentSyllabusId >= 0)
                {
                    // A deleted syllabus is not found and has no scales.
                    return GetSyllabusById(cu.CurrentSyllabusId)?.Scales ?? new List<SyllabusScale>();
                }
                return new List<SyllabusScale>();
            }
        }

        /// <summary>
        /// Loads all test records and then filters them in memory, keeping those for the current
        /// user's id and current syllabus.
        /// </summary>
        public List<TestMeRecord> GetTestRecords()
        {
            lock (_lock)
            {
                var cu = GetCurrentUser();
                return _db.Table<TestMeRecord>().ToList().Where(t => t.UserId == cu.Id && t.SyllabusId == cu.CurrentSyllabusId).ToList();
            }
        }

        public void AddTestRecord(TestMeRecord testRecord)
        {
            lock (_lock)
            {
                _db.Insert(testRecord);
            }
        }

        /// <summary>
        /// Requires both ids to match, so a scale id from another syllabus returns null.
        /// </summary>
        public SyllabusScale GetScale(int syllabusId, int scaleId)
        {
            lock (_lock)
            {
                return _db.Table<SyllabusScale>().Where(s => s.SyllabusId == syllabusId && s.Id == scaleId).FirstOrDefault();
            }
        }

        //UserInstumentPrefs
        public void AddUserInstrumentPrefs(UserInstrumentPrefs up)
        {
            lock (_lock)
            {
                _db.Insert(up);
            }
        }

        public void UpdateUserInstrumentPrefs(UserInstrumentPrefs up)
        {
            lock (_lock)
            {
                _db.Update(up);
            }
        }

        public void DeleteUserInstrumentPrefs(UserInstrumentPrefs up)
        {
            lock (_lock)
            {
                _db.Delete(up);
            }
        }

        /// <summary>
        /// Returns every preference row for the user, across all instruments and scales.
        /// </summary>
        public List<UserInstrumentPrefs> GetUserInstrumentPrefs(int userId)
        {
            lock (_lock)
            {
                return _db.Table<UserInstrumentPrefs>().Where(t => t.UserId == userId).ToList();
            }
        }

        /// <summary>
        /// Returns the single row for this user, instrument and scale, or null if none has been
        /// stored.
        /// </summary>
        public UserInstrumentPrefs GetUserInstrumentPrefs(int userId, int instrumentId, int scaleId)
        {
            lock (_lock)
            {
                return _db.Table<UserInstrumentPrefs>().FirstOrDefault(t => t.UserId == userId && t.InstrumentId == instrumentId && t.ScaleId == scaleId);
            }
        }

        /// <summary>
        /// The two flags choose one of four stored factors. For example, portrait = false and
        /// learnPage = true sets LandscapeLearnScale. With no settings row, nothing is saved.
        /// </summary>
        public void SetScaleFactor(bool portrait, bool learnPage, float value)
        {
            var settings = _db.Table<ScaleSettings>().FirstOrDefault();
            if (settings != null)
            {
                if (portrait == true && learnPage == true)
                {
                    settings.PortraitLearnScale = value;
                }
                if (portrait == true && learnPage == false)
                {
                    settings.PortraitTestMeScale = value;
                }
                if (portrait == false && learnPage == true)
                {
                    settings.LandscapeLearnScale = value;
                }
                if (portrait == false && learnPage == false)
                {
                    settings.LandscapeTestMeScale = value;
                }
                _db.InsertOrReplace(settings);
            }
        }

        /// <summary>
        /// Uses the same flag mapping as SetScaleFactor, so a value set for one orientation and
        /// page is read back by the same pair. It returns 1 when no settings row exists.
        /// </summary>
        public float GetScaleFactor(bool portrait, bool learnPage)
        {
            var settings = _db.Table<ScaleSettings>().FirstOrDefault();
            if (settings != null)
            {
                if (portrait == true && learnPage == true)
                {
                    return settings.PortraitLearnScale;
                }
                if (portrait == true && learnPage == false)
                {
                    return settings.PortraitTestMeScale;
                }
                if (portrait == false && learnPage == true)
                {
                    return settings.LandscapeLearnScale;
                }
                if (portrait == false && learnPage == false)
                {
                    return settings.LandscapeTestMeScale;
                }
            }
            return 1f;
        }
    }
}
