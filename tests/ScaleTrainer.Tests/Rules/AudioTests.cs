using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ralnoVel.Core.Audio;
using ralnoVel.Core.Audio.Sink;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Tests.Jobs;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    /// <summary>
    /// The volume and pitch sinks on buffers as a source hands them over, and the MIDI file the
    /// preview plays (written through the started program's platform service).
    /// </summary>
    [Collection("App")]
    public class AudioTests : IAudioPitchListener
    {
        readonly StartedApp _app;
        readonly List<DetectedNote> _heard = new List<DetectedNote>();

        public AudioTests(StartedApp app)
        {
            _app = app;
        }

        public void NewPitches(List<DetectedNote> pitches)
        {
            _heard.AddRange(pitches);
        }

        [Fact]
        public void VolumeSink_MeasuresOnlyTheSamplesOfEachCall()
        {
            var sink = new AudioVolumeSink();

            Assert.Equal(1, sink.ProcessBuffer(new short[] { 32767, -32767, 32767, -32767 }, 4), 3);
            Assert.Equal(0, sink.ProcessBuffer(new short[] { 0, 0 }, 2), 3);
        }

        [Fact]
        public void PitchSink_AnalysesOnlyTheValidSamplesOfAReusedArray()
        {
            var sink = new AudioPitchDetectionSink
            {
                Config = new AudioConfig { SampleRate = 22050, Channels = 1, BytesPerChannel = 2 },
                RequiredBufferSize = 1024, Listener = this
            };
            sink.Start();
            // The first 1024 samples were read now; the rest are left from a longer earlier read.
            var data = Enumerable.Range(0, 2048).Select(i => (short)(12000 * Math.Sin(2 * Math.PI * (i < 1024 ? 440 : 98) * i / 22050))).ToArray();

            sink.Process(data, 1024);

            Assert.Equal("A4", string.Join(" ", _heard.Select(n => $"{n.NoteValue}{n.Octave}")));
        }

        [Fact]
        public void MidiFile_GivesEachNoteItsLength_AndSetsControllersAsControlChanges()
        {
            var path = Path.Combine(_app.HomeFolder, "lengths.mid");
            MidiWriter.GenerateMidiFile(new List<MusicNote>
            {
                new MusicNote(NoteEnum.C, 4, Length.Minim), new MusicNote(NoteEnum.D, 4, Length.Semibreve)
            }, path);
            var smf = BitConverter.ToString(File.ReadAllBytes(path));

            // Pan centred, reverb and chorus off: status B0 (control change), controller, value.
            Assert.Contains("B0-0A-40", smf);
            Assert.Contains("B0-5B-00", smf);
            Assert.Contains("B0-5D-00", smf);
            // Note off after 512 ticks (two beats of 256) for the minim, 1024 for the semibreve.
            Assert.Contains("84-00-80-3C", smf);
            Assert.Contains("88-00-80-3E", smf);
        }
    }
}
