/*
 * Checks the pitch side of the audio code. It covers NotePitchMap turning a frequency into the
 * nearest note, octave and closeness percentage, enharmonic comparison of note names, MIDI numbers
 * and semitone indices of SimpleNote, and the MPM detector reused with a shorter buffer.
 * Frequencies are fed straight in; only the MPM test builds samples, through Sine.
 */
using System;
using System.Linq;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    public class PitchTests
    {
        /// <summary>
        /// Closeness is the frequency over the nearest note's frequency, as a percentage. For 445
        /// Hz: 445 / 440 × 100 ≈ 101.14 for A4. 454 Hz is nearer A#4 (about 466.16 Hz), giving 454
        /// / 466.16 × 100 ≈ 97.39.
        /// </summary>
        [Theory]
        [InlineData(261.63, NoteEnum.C, 4, 100f)]
        [InlineData(445.0, NoteEnum.A, 4, 101.14f)]
        [InlineData(454.0, NoteEnum.A_Sharp, 4, 97.39f)]
        public void GetPitchNote_GivesNearestNoteAndClosenessPercent(double hz, NoteEnum note, int octave, float closeness)
        {
            var detected = NotePitchMap.GetPitchNote(hz, 0.02f);

            Assert.Equal(note, detected.NoteValue);
            Assert.Equal(octave, detected.Octave);
            Assert.Equal(closeness, detected.Closeness.Value, 2);
        }

        [Theory]
        [InlineData(35.0)]
        public void GetPitchNote_BelowTheLowLimitIsNoNote(double hz)
        {
            var detected = NotePitchMap.GetPitchNote(hz, 0.02f);

            Assert.Null(detected.NoteValue);
            Assert.Null(detected.Closeness);
        }

        [Theory]
        [InlineData(NoteEnum.A_Sharp, NoteEnum.B_Flat, true)]
        [InlineData(NoteEnum.C_Sharp, NoteEnum.C, false)]
        [InlineData(NoteEnum.D_Flat, NoteEnum.E_Flat, false)]
        public void EnharmonicMatch_ComparesPitchNotSpelling(NoteEnum a, NoteEnum b, bool expected)
        {
            Assert.Equal(expected, a.EnharmonicMatch(b));
        }

        /// <summary>
        /// The octave belongs to the letter, so the accidental can cross the octave boundary. B#3
        /// sounds as C4 (MIDI 60), and Cb4 sounds as B3 (MIDI 59).
        /// </summary>
        [Theory]
        [InlineData(NoteEnum.B_Sharp, 3, 60)]
        [InlineData(NoteEnum.C_Flat, 4, 59)]
        [InlineData(NoteEnum.C, 4, 60)]
        public void ToMidiNote_OctaveBelongsToTheLetter(NoteEnum note, int octave, int midi)
        {
            Assert.Equal(midi, new SimpleNote(note, octave).ToMidiNote());
        }

        [Fact]
        public void Index_CountsTheSemitonesOfTheSoundingPitch()
        {
            // Semitones above C1: A#4 and Bb4 are both 46.
            Assert.Equal(46, new SimpleNote(NoteEnum.B_Flat, 4).Index());
        }

        [Fact]
        public void Mpm_ReusedWithAShorterBufferHearsOnlyThatBuffer()
        {
            // The first call analyses a full 2048-sample 55 Hz sine. The second passes only 1024
            // samples at 440 Hz, and a result near 440 shows the longer earlier data is not mixed
            // in.
            var mpm = new MPM(22050, 2048);
            mpm.getPitch(Sine(2048, 55, 0));

            // A4 with some hiss, as a microphone hears it.
            Assert.InRange(mpm.getPitch(Sine(1024, 440, 0.5)), 435, 445);
        }

        static double[] Sine(int samples, double hz, double hiss)
        {
            // Seed 1 gives the same hiss on every run. The 22050 in the formula matches the MPM's
            // sample rate.
            var random = new Random(1);
            return Enumerable.Range(0, samples).Select(i => Math.Sin(2 * Math.PI * hz * i / 22050) + hiss * (random.NextDouble() - 0.5)).ToArray();
        }
    }
}
