/*
 * Chooses scales for tests and scores a played scale against its expected notes, using
 * pitch-detection digests. The selection methods read from the database singleton. AnalyseLive
 * checks notes while the user plays. AnalyseTest scores a finished take: it clears note states,
 * drops out-of-key digests, matches digests to notes to set times and pitch states, colours the
 * notes, and then computes the scores and tempo. Each step writes state and ticks onto the shared
 * TimedNote objects, and later steps read them, so the order of steps in AnalyseTest matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Interfaces;
using ScaleTrainer.Resources;
using Xamarin.Forms;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Model;

namespace ScaleTrainer.Services
{
	public class TestOrganiser
	{
		/// <summary>
		/// Resolves the database singleton on every access.
		/// </summary>
		IDatabaseService DB
		{
			get
			{
				return DatabaseService.Instance();
			}
		}

		/// <summary>
		/// Upper bound on how many scales RandomSelectionWithNoRepeats returns. With 0 the result
		/// is empty.
		/// </summary>
		public int TestCount { get; set; } = 0;

		public TestOrganiser()
		{
		}

		/// <summary>
		/// Each chosen scale is removed from the working list, so no scale is picked twice. The
		/// loop stops at TestCount or when no scales are left, so 5 scales with TestCount 8 gives
		/// all 5.
		/// </summary>
		public List<SyllabusScale> RandomSelectionWithNoRepeats()
		{
			var allScales = DB.GetSyllabusScales();
			var selected = new List<SyllabusScale>();
			var r = new Random();
			while (selected.Count < TestCount && allScales.Count > 0)
			{
				var i = r.Next(allScales.Count);
				selected.Add(allScales[i]);
				allScales.RemoveAt(i);
			}
			return selected;
		}

		/// <summary>
		/// Gives one entry per test record, lowest intonation score first, so a scale tested
		/// several times appears several times.
		/// </summary>
		public List<SyllabusScale> SelectionWeakestFirst()
		{
			var weakest = DB.GetTestRecords().OrderBy(t => t.ScoreIntonation);
			var list = new List<SyllabusScale>();
			foreach (var w in weakest)
			{
				list.Add(DB.GetScale(w.SyllabusId, w.ScaleId));
			}
			return list;
		}

		/// <summary>
		/// Groups records by ScaleId, takes the smallest groups first, and looks up each scale
		/// through the first record in its group. Scales with no test records never appear.
		/// </summary>
		public List<SyllabusScale> LeastPlayedFirst()
		{
			var LeastPlayed = DB.GetTestRecords().GroupBy(t => t.ScaleId).OrderBy(g => g.Count()).Select(g => g.First());
			var list = new List<SyllabusScale>();
			foreach (var l in LeastPlayed)
			{
				list.Add(DB.GetScale(l.SyllabusId, l.ScaleId));
			}
			return list;
		}

		#region live analysis

		/// <summary>
		/// Digests are consumed from the front of digList, against the first note not yet green.
		/// Returns true only once every note is green; NoteComment holds a hint from the last
		/// digest, or null.
		/// </summary>
		public bool AnalyseLive(List<Digest> digList, List<ColoredNote> Notes, double TUNING_PC, out string NoteComment)
		{
			bool colourChanged = false;
			NoteComment = null;
			for (int x = 0; x < Notes.Count; x++)
			{
				ColoredNote nextNote = Notes[x];
				if (nextNote.NoteColor == Color.LimeGreen)
					continue;
				while (digList.Count > 0)
				{
					// True only for the last digest in the list. Only that digest may set
					// NoteComment, so the hint reflects the most recent sound.
					bool anotherLoop = (digList.Count == 1);
					var current = digList[0];
					// Every digest examined is consumed, including one that matches nothing.
					digList.RemoveAt(0);
					// The match is exact on note value and octave; unlike DigestMatchesNote,
					// enharmonic spellings are not accepted here.
					if (current.Note.NoteValue == nextNote.NoteValue && current.Note.Octave == nextNote.Octave)
					{
						var avgCloseness = current.AvgCloseness;
						// The in-tune window is 100 ± TUNING_PC. With TUNING_PC 10, closeness 90
						// to 110 passes, 85 counts as flat and 115 as sharp.
						if (avgCloseness >= 100 - TUNING_PC && avgCloseness <= 100 + TUNING_PC)
						{
							colourChanged = colourChanged || nextNote.NoteColor != Color.LimeGreen;
							nextNote.NoteColor = Color.LimeGreen;
							if (anotherLoop)
								NoteComment = Strings.LearnRight;
							// While other notes are still not green, the break moves on to the
							// next note with the digests that remain.
							if (!Notes.All(n => n.NoteColor == Color.LimeGreen))
							{
								break;
							}
							else
							{
								return true;
							}
						}
						else
						{
							if (anotherLoop)
							{
								if (avgCloseness < 100 - TUNING_PC)
									NoteComment = Strings.LearnFlat;
								else if (avgCloseness > 100 + TUNING_PC)
									NoteComment = Strings.LearnSharp;
							}
						}
					}
					else
					{
						if (anotherLoop)
						{
							if (nextNote.NoteValue != null)
								if (current.Note.NoteValue != null)
								{
									var expected = nextNote.NoteValue.Value.DisplayableString();
									var play = current.Note.NoteValue.Value.DisplayableString();
									// Octaves are appended only when they differ, so "C" vs "D"
									// stays short and "C4" vs "C5" shows the octave.
									if (nextNote.Octave != current.Note.Octave)
									{
										expected = expected + nextNote.Octave;
										play = play + current.Note.Octave;
									}
									NoteComment = string.Format(Strings.LearnExpecting, expected, play);
								}
						}
					}
				}
			}
			return false;
		}
		#endregion

		#region analysis methods

		/// <summary>
		/// Both octaves must be equal and both note values non-null. The values must then be equal
		/// or an enharmonic match checked in either direction, so a null value on either side never
		/// matches.
		/// </summary>
		private bool DigestMatchesNote(Digest currentDigest, MusicNote expectedNote)
		{
			if (currentDigest.Note.Octave == expectedNote.Octave)
			{
				if (currentDigest.Note.NoteValue != null)
					if (expectedNote.NoteValue != null)
					{
						if (currentDigest.Note.NoteValue != expectedNote.NoteValue)
						{
							if (!currentDigest.Note.NoteValue.Value.EnharmonicMatch(expectedNote.NoteValue.Value))
								if (!expectedNote.NoteValue.Value.EnharmonicMatch(currentDigest.Note.NoteValue.Value))
									return false;
						}
						return true;
					}
			}
			return false;
		}

		/// <summary>
		/// Returns the offset of the first matching digest counted from startOffset, or -1. A match
		/// at index 5 with startOffset 2 returns 3.
		/// </summary>
		public int DistaceToNote(TimedNote n, IList<Digest> digList, int startOffset)
		{
			int GenError = -1;
			for (int i = startOffset; i < digList.Count; i++)
			{
				if (DigestMatchesNote(digList[i], n))
				{
					return i - startOffset;
				}
			}
			return GenError;
		}

		public IList<Digest> RemoveWrongNotes(IList<Digest> digList, ref ObservableCollectionFast<TimedNote> notes)
		{
			IList<Digest> WrongNotesPlayed = new List<Digest>();
			bool matches = false;
			// Walks backwards so that RemoveAt does not shift indexes that are still to be
			// visited. The returned digests are in reverse play order.
			for (int x = digList.Count - 1; x >= 0; x--)
			{
				matches = false;
				Digest currentDigest = digList[x];
				foreach (TimedNote expectedNote in notes)
				{
					if (currentDigest.MatchesNote(expectedNote))
					{
						matches = true;
						break;
					}
				}
				if (!matches)
				{
					WrongNotesPlayed.Add(currentDigest);
					digList.RemoveAt(x);
				}
			}
			return WrongNotesPlayed;
		}
		public void CheckPitch(IList<Digest> digList, TimedNote expectedNote, double TUNING_PC)
		{
			// The matching digest the note was timed from decides the state; if none matches, the
			// state is left unchanged.
			for (int i = 0; i < digList.Count; i++)
			{
				Digest currentDigest = digList[i];
				// The Index test ties the state to the very digest that PopulateNoteTimes copied
				// into StartTick.
				if (currentDigest.Index == expectedNote.StartTick && currentDigest.MatchesNote(expectedNote))
				{

					double avgCloseness = currentDigest.AvgCloseness;
					if (avgCloseness >= 100 - TUNING_PC && avgCloseness <= 100 + TUNING_PC)
					{
						expectedNote.State = NoteState.Ok;
						return;
					}
					else
					{
						if (avgCloseness < 100 - TUNING_PC)
						{
							expectedNote.State = NoteState.Flat;
							return;
						}
						else if (avgCloseness > 100 + TUNING_PC)
						{
							expectedNote.State = NoteState.Sharp;
							return;
						}
					}
				}
			}
		}
		#endregion

		#region score methods
		public TestMeRecord AnalyseTest(IList<Digest> digList, ref ObservableCollectionFast<TimedNote> notes, double tuningPc, float ticksPerSec)
		{
			var testRec = new TestMeRecord
			{
				Date = DateTime.Now.Ticks
			};
			foreach (TimedNote n in notes)
			{
				// Resets states so results from an earlier run don't carry over. Notes that no
				// later step touches stay Undefined and are coloured black.
				n.State = NoteState.Undefined;
			}

			// Changes digList in place, so the matching and scoring below see only digests that
			// fit some expected note.
			var digestsToRemove = RemoveWrongNotes(digList, ref notes);
			testRec.NotesOutOfKey = digestsToRemove.Count;
			PopuplatePitches(digList, ref notes, tuningPc);

			foreach (TimedNote n in notes)
			{
				if (n.State == NoteState.Ok)
					n.NoteColor = Color.LimeGreen;
				if (n.State == NoteState.Flat || n.State == NoteState.Sharp)
					n.NoteColor = Color.Gold;
				if (n.State == NoteState.Missing)
					n.NoteColor = Color.Red;
				if (n.State == NoteState.Undefined)
					n.NoteColor = Color.Black;
			}
			PopulateScores(testRec, digList, ref notes);

			// Tempo from the span between the middles of the first and last notes played, over
			// the notes from one to the other. With 16 beats over 8 s: 16 / 4 = 4, 60 / 8 = 7.5,
			// 4 × 7.5 = 30 BPM.
			TimedNote firstPlayed = notes.FirstOrDefault(n => n.MiddleTick > 0) ?? notes[0];
			TimedNote lastPlayed = notes.LastOrDefault(n => n.MiddleTick > 0) ?? notes[0];
			float totalSecs = (float)(lastPlayed.MiddleTick - firstPlayed.MiddleTick) / ticksPerSec;
			float totalBeats = 0;
			for (int i = notes.IndexOf(firstPlayed); i <= notes.IndexOf(lastPlayed); i++)
			{
				TimedNote n = notes[i];
				// Note length in numeric units, with dotted notes multiplied by 1.5, so 4 becomes
				// 6.
				float len = (int)n.Length.Value;
				if (n.IsDotted)
				{
					len *= 1.5f;
				}
				totalBeats += len;
			}
			float totalMinutes = totalBeats / 4;/* /4 elements to a bar in a standard time signature*/
			float minsPerSec = 60 / totalSecs;
			float beatsPerMin = totalMinutes * minsPerSec;
			testRec.BeatsPerMin = (int)beatsPerMin;


			// Scales each adjacent pair where neither note is missing by the actual gap between
			// middles over the pair's average expected length. With lengths 4 and 4 and a 10-tick
			// gap, the ratio is 2.5 and both get RhythmLength 10. A note's value from the pair
			// before is overwritten by the next pair.
			for (int i = 0; i < notes.Count - 1; i++)
			{
				if (notes[i + 1].State != NoteState.Missing && notes[i].State != NoteState.Missing)
				{
					var actual = (float)(notes[i + 1].MiddleTick - notes[i].MiddleTick);
					//take an average of the two note lengths 
					var expecteCurrentSec = ((int)notes[i + 1].Length.Value + (int)notes[i].Length.Value) / (float)2;
					var ratio = actual / expecteCurrentSec;
					notes[i].RhythmLength = (int)(((int)notes[i].Length.Value) * ratio);
					notes[i + 1].RhythmLength = (int)(((int)notes[i + 1].Length.Value) * ratio);
				}
			}

			var secondsPerBeat = 60.0f / testRec.BeatsPerMin;
			var approxTicksPerEighth = (ticksPerSec / secondsPerBeat) / 8;/*all played notes are converted to their equivalent in 8th notes*/

			float[] expectedNoteLengths = new float[notes.Count];
			for (int i = 0; i < notes.Count; i++)
			{
				expectedNoteLengths[i] = ((int)notes[i].Length.Value) * approxTicksPerEighth * (notes[i].IsDotted ? 1.5f : 1.0f);
			}
			// Plain average of the three sub-scores, clamped to 0–100; 80, 60 and 70 give 70.
			testRec.ScoreTotal = (int)((testRec.ScoreCorrectNotes + testRec.ScoreIntonation + testRec.ScoreRhythm) / 3.0f);
			if (testRec.ScoreTotal < 0)
				testRec.ScoreTotal = 0;
			if (testRec.ScoreTotal > 100)
				testRec.ScoreTotal = 100;
			return testRec;

		}
		public void PopulateNoteTimes(ref TimedNote n, IList<Digest> digList, int i)
		{
			// EndTick is the digest's start plus its DigestCount.
			n.StartTick = digList[i].Index;
			n.MiddleTick = digList[i].MiddleTick;
			n.EndTick = digList[i].Index + digList[i].DigestCount;
		}
		public void PopuplatePitches(IList<Digest> digList, ref ObservableCollectionFast<TimedNote> notes, double tuningPc)
		{
			// Cursor into digList: each note searches only from here onward, so digests are
			// assigned in play order.
			int loops = 0;
			for (int i = 0; i < notes.Count; i++)
			{
				TimedNote n = notes[i];
				var counter = DistaceToNote(n, digList, loops);
				if (counter == 0)
				{
					PopulateNoteTimes(ref n, digList, loops + counter);
					loops++;
					CheckPitch(digList, n, tuningPc);
				}
				else if (counter == -1)
				{
					// No matching digest is left, so the note is Missing and gets no times.
					n.State = NoteState.Missing;
				}
				else if (counter > 0)
				{
					// When digests have to be skipped, the note takes its match only if the next
					// note's first match lies further on. Otherwise the note keeps no times and
					// stays Undefined. With the cursor at 0, this note at offset 2 and the next at
					// 3, digest 2 is taken and the cursor moves to 3.
					if (i < notes.Count - 1)
					{
						var nextNote = notes[i + 1];
						var nextNoteCounter = DistaceToNote(nextNote, digList, loops);
						if (nextNoteCounter > counter)
						{
							PopulateNoteTimes(ref n, digList, loops + counter);
							loops += counter + 1;
							CheckPitch(digList, n, tuningPc);
						}
					}
					else
					{
						PopulateNoteTimes(ref n, digList, loops + counter);
						loops = counter + 1;
						CheckPitch(digList, n, tuningPc);
					}

				}
			}
		}

		public int PopulateRhythm(IList<Digest> digList, ref ObservableCollectionFast<TimedNote> notes)
		{
			// Only notes that were given timing count as played, and at least two are needed;
			// otherwise the rhythm score is 0.
			var orderedNotes = notes.Where(n => n.StartTick > 0 && n.EndTick > 0).ToList();

			if (orderedNotes.Count >= 2)
			{

				var endDigestTicks = orderedNotes[orderedNotes.Count - 1].EndTick;
				var beginDigestTicks = orderedNotes[0].StartTick;
				int digestTickLength = endDigestTicks - beginDigestTicks;

				int beginNoteIndex = notes.IndexOf(orderedNotes[0]);
				int endNoteIndex = notes.IndexOf(orderedNotes[orderedNotes.Count - 1]);
				int totalExpectedNoteLenthTicks = 0;

				for (int i = beginNoteIndex; i <= endNoteIndex; i++)
				{
					/*this includes the last 'extra' note*/
					totalExpectedNoteLenthTicks += (int)notes[i].Length.Value;
				}
				float score = 0;
				// There is one share per gap between notes: 9 notes give 12.5 each, so eight gaps
				// scored in full total 100.
				float perNoteScore = 100f / (notes.Count - 1);/* -1 because the last note doesn't count - only the length of the note be - indicates a comparator*/
				float actualTicksBetweenMiddles = 0;
				// Ticks per unit of note length, worked out from the played span. For example, 200
				// ticks over 40 units gives 5.
				float timeMultiplier = (float)digestTickLength / (float)totalExpectedNoteLenthTicks;/* *credit the student for all the silence inbetween notes - and by calculating it this was we don't need to relay on the beat no#*/

				TimedNote previousDigest = null;
				int totalLength = 0;
				// Walks backwards. Each timed note's expected middle-to-middle distance is half
				// its own length, plus the full lengths of any untimed notes after it, plus half
				// the next timed note's length, times the multiplier. Lengths 4 and 4 at
				// multiplier 5 expect 20 ticks.
				for (int i = notes.Count - 1; i >= 0; i--)
				{
					if (previousDigest == null)
					{
						{
							if (notes[i].StartTick > 0 && notes[i].EndTick > 0)
							{
								previousDigest = notes[i];
								totalLength = (int)previousDigest.Length.Value / 2;
							}
						}
					}
					else
					{
						if (notes[i].StartTick > 0 && notes[i].EndTick > 0)
						{
							var currentDigest = notes[i];
							totalLength += (int)currentDigest.Length.Value / 2;
							notes[i].ExpectedMiddleToNextMiddle = (int)(totalLength * timeMultiplier);
							notes[i].ExpectedTickLength = (int)(timeMultiplier * (int)notes[i].Length.Value);
							actualTicksBetweenMiddles = (previousDigest.MiddleTick - currentDigest.MiddleTick);
							score += ScoreFromTicks(notes[i].ExpectedMiddleToNextMiddle, actualTicksBetweenMiddles, perNoteScore);
							previousDigest = notes[i];
							totalLength = (int)previousDigest.Length.Value / 2;
						}
						else
						{
							totalLength += (int)notes[i].Length.Value;
						}
					}
				}
				return (int)score;
			}
			return 0;
		}

		/// <summary>
		/// The relative error decides the score: 0.2 or less earns the full share, and above that
		/// the share is scaled by 1 − error. Expected 20 and actual 30 gives an error of 0.5, which
		/// earns half. Actual 50 gives an error of 1.5, which subtracts half a share; the total is
		/// clamped later.
		/// </summary>
		public float ScoreFromTicks(float expectedTicks, float actualTicks, float scorePerNote)
		{
			var tickDiff = Math.Abs(expectedTicks - actualTicks);
			var actualError = tickDiff / expectedTicks;
			if (actualError <= 0.2)
				return scorePerNote;
			else
			{
				return scorePerNote * (1 - actualError);
			}
		}

		/// <summary>
		/// For intonation, Ok earns a full share of 100 / note count and Flat or Sharp earn half.
		/// With 8 notes, 6 Ok and 2 Flat give 75 + 12.5 = 87.5, which rounds to 88. For correct
		/// notes all three states earn a full share, giving 100 here. Each score is clamped to
		/// 0–100.
		/// </summary>
		public void PopulateScores(TestMeRecord rec, IList<Digest> digList, ref ObservableCollectionFast<TimedNote> notes)
		{
			float intonationStatus = 0;
			foreach (TimedNote n in notes)
			{
				float noteRating = 0;
				if (n.State == NoteState.Ok)
				{
					noteRating += (100.0f / notes.Count);
				}
				else
				if (n.State == NoteState.Sharp || n.State == NoteState.Flat)
				{
					noteRating += (100.0f / notes.Count) / 2.0f;
				}
				intonationStatus += noteRating;
			}
			rec.ScoreIntonation = NormaliseScore((int)Math.Round(intonationStatus));
			intonationStatus = 0;
			foreach (TimedNote n in notes)
			{
				float noteRating = 0;
				if (n.State == NoteState.Ok || n.State == NoteState.Sharp || n.State == NoteState.Flat)
				{
					noteRating += (100.0f / notes.Count);
				}
				intonationStatus += noteRating;
			}
			rec.ScoreCorrectNotes = NormaliseScore((int)Math.Round(intonationStatus));
			rec.ScoreRhythm = NormaliseScore(PopulateRhythm(digList, ref notes));
		}
		/// <summary>
		/// Clamps a score to the range 0–100.
		/// </summary>
		private int NormaliseScore(int s)
		{
			if (s < 0)
				s = 0;
			if (s > 100)
				s = 100;
			return s;
		}
		#endregion
	}
}
