using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ralnoVel.Core.Control;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using ScaleTrainer.Resources;
using ScaleTrainer.Services;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;

namespace ScaleTrainer.Tests.Jobs
{
    /// <summary>
    /// Steps the practice jobs share, and what the microphone hears in them: WAV files of sine
    /// tones at the notes' equal-tempered pitches (A4 = 440 Hz), written as the app records
    /// (22050 Hz, mono, 16-bit PCM: AudioConfig in BasePlayerViewModel) into a temp folder and
    /// handed to the AudioRecord stand-in through ANDROID_MIC_WAV.
    /// </summary>
    static class Practice
    {
        const int Rate = 22050;
        const double NoteSeconds = 0.45;
        static readonly string Folder = Path.Combine(Path.GetTempPath(), "scaletrainer-mic-" + Guid.NewGuid());
        static readonly string Letters = "C D EF G A B";

        /// <summary>Semitones above C-1 (MIDI numbering), from the spelling ("F#3"): the octave belongs to the letter.</summary>
        public static int Midi(string note)
        {
            var semitone = Letters.IndexOf(note[0]) + (note[1] == '#' ? 1 : note[1] == 'b' ? -1 : 0);
            return 12 * (int.Parse(note.TrimStart('A', 'B', 'C', 'D', 'E', 'F', 'G', '#', 'b')) + 1) + semitone;
        }

        /// <summary>The notes spelled as a score shows them: "D3 E3 F#3".</summary>
        public static string Spelled(IEnumerable<SimpleNote> notes)
        {
            return string.Join(" ", notes.Select(n => n.NoteValue.ToString().Replace("_Sharp", "#").Replace("_Flat", "b") + n.Octave));
        }

        /// <summary>
        /// The microphone hears the notes (spelled as a score shows them) one after another,
        /// NoteSeconds each, with a short silence before and after, from when recording starts;
        /// with wrongSecond, the second note is a semitone above the first, a note of no scale.
        /// </summary>
        public static void Hears(string name, string notes, bool wrongSecond = false)
        {
            var pitches = notes.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(n => (double)Midi(n)).ToList();
            if (wrongSecond)
                pitches[1] = pitches[0] + 1;
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, name + ".wav");
            var samples = new List<short>(new short[Rate / 5]);
            foreach (var midi in pitches)
            {
                var hz = 440 * Math.Pow(2, (midi - 69) / 12);
                for (var i = 0; i < (int)(Rate * NoteSeconds); i++)
                    samples.Add((short)(12000 * Math.Sin(2 * Math.PI * hz * i / Rate)));
            }
            samples.AddRange(new short[Rate / 5]);
            Wav(path, samples);
            Environment.SetEnvironmentVariable("ANDROID_MIC_WAV", path);
            // A recording stopped just before ends with its last read (a tenth of a second); a
            // person takes longer than that to start the next.
            Thread.Sleep(200);
        }

        /// <summary>Writes the samples as a WAV file as the app records.</summary>
        public static void Wav(string path, ICollection<short> samples)
        {
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Count * 2); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
                w.Write(Rate); w.Write(Rate * 2); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples.Count * 2);
                foreach (var s in samples)
                    w.Write(s);
            }
        }

        /// <summary>Seconds the microphone needs for that many notes, with some to spare.</summary>
        public static double Seconds(int notes) => notes * NoteSeconds + 1;

        /// <summary>
        /// True once the app has heard as many notes as were played (its digests, runs of one
        /// pitch, counted once each) and silence after them: the player has finished.
        /// </summary>
        public static bool HeardAll(ObservableCollectionFast<Digest> digests, int played)
        {
            List<Digest> heard;
            lock (digests)
                heard = digests.ToList();
            var pitches = heard.Where(d => d.Note.NoteValue != null).Select(d => d.Note.NoteValue + "" + d.Note.Octave).ToList();
            return pitches.Where((n, i) => i == 0 || pitches[i - 1] != n).Count() >= played && heard.LastOrDefault()?.Note.NoteValue == null;
        }

        /// <summary>Waits (at most the time given) until the condition, read on the main thread, holds.</summary>
        public static bool WaitFor(this StartedApp app, Func<bool> condition, double seconds)
        {
            var clock = Stopwatch.StartNew();
            while (!app.Run(condition))
            {
                if (clock.Elapsed.TotalSeconds > seconds)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        /// <summary>From Home, opens Learn on the current syllabus's scale, as the scale list offers it.</summary>
        public static LearnViewModel OpenLearn(this StartedApp app, string scale)
        {
            app.Home();
            app.TapTile(Strings.SelectAScaleTitle);
            app.Select<SyllabusScale>(s => s.ListSummary == scale);
            return (LearnViewModel)app.Page.BindingContext;
        }

        /// <summary>
        /// Runs the job with a syllabus of its own, holding the scales, as the current user's
        /// current syllabus (as the syllabus page sets it); then back to the syllabus chosen
        /// before, and Home.
        /// </summary>
        public static void WithSyllabus(this StartedApp app, Action<Syllabus> job, params SyllabusScale[] scales)
        {
            app.Home();
            var db = DatabaseService.Instance();
            var user = db.GetCurrentUser();
            var was = user.CurrentSyllabusId;
            var syllabus = new Syllabus { Name = "Job " + Guid.NewGuid() };
            syllabus.Scales.AddRange(scales);
            user.CurrentSyllabusId = db.AddNewSyllabus(syllabus);
            db.UpdateUser(user);
            try
            {
                job(db.GetSyllabusById(user.CurrentSyllabusId));
            }
            finally
            {
                user.CurrentSyllabusId = was;
                db.UpdateUser(user);
                app.HomeAgain();
            }
        }

        /// <summary>The keys of the Note On events of a Standard MIDI file's tracks, in order.</summary>
        public static List<int> NotesOn(byte[] smf)
        {
            var keys = new List<int>();
            var at = 14;
            while (at < smf.Length)
            {
                var end = at + 8 + (smf[at + 4] << 24 | smf[at + 5] << 16 | smf[at + 6] << 8 | smf[at + 7]);
                var status = 0;
                for (at += 8; at < end;)
                {
                    while ((smf[at++] & 0x80) != 0)
                    {
                    }
                    if (smf[at] >= 0x80)
                        status = smf[at++];
                    if (status == 0xFF)
                    {
                        at++;
                        var length = 0;
                        do
                            length = length << 7 | smf[at] & 0x7F;
                        while ((smf[at++] & 0x80) != 0);
                        at += length;
                    }
                    else
                    {
                        if ((status & 0xF0) == 0x90 && smf[at + 1] > 0)
                            keys.Add(smf[at]);
                        at += (status & 0xF0) == 0xC0 || (status & 0xF0) == 0xD0 ? 1 : 2;
                    }
                }
            }
            return keys;
        }
    }
}
