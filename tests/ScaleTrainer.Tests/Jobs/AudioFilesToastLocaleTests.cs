/*
 * Covers audio file round trips and locale switching. ReadWav parses a PCM WAV chunk by chunk and
 * asserts its header on the way. The first test writes a sine wave with Practice.Wav, has the
 * platform's file source feed it into the file sink, then polls until the sink's output starts
 * with "RIFF". It then compares the format and every sample. The second test sets French on the
 * app thread, checks that texts still resolve and that numbers format the French way, and restores
 * the earlier culture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ralnoVel.Core.Audio.Interfaces;
using ralnoVel.Core.Interfaces;
using ScaleTrainer.Resources;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Jobs
{
    [Collection("App")]
    public class AudioFilesToastLocaleTests
    {
        readonly StartedApp _app;

        public AudioFilesToastLocaleTests(StartedApp app)
        {
            _app = app;
        }

        /// <summary>Reads a PCM WAV by its chunks: (channels, rate, bits, samples).</summary>
        static (int, int, int, short[]) ReadWav(byte[] file)
        {
            // The RIFF size must equal the file length minus 8, the bytes of "RIFF" and of the
            // size field, so a truncated or padded file fails here.
            var r = new BinaryReader(new MemoryStream(file));
            Assert.Equal("RIFF", Encoding.ASCII.GetString(r.ReadBytes(4)));
            Assert.Equal(file.Length - 8, r.ReadInt32());
            Assert.Equal("WAVE", Encoding.ASCII.GetString(r.ReadBytes(4)));
            int channels = 0, rate = 0, bits = 0;
            // Chunks are walked until "data"; any chunk other than "fmt " is read and skipped by
            // its size. Running off the end throws from ReadInt32.
            while (true)
            {
                var id = Encoding.ASCII.GetString(r.ReadBytes(4));
                var size = r.ReadInt32();
                if (id == "data")
                {
                    // Samples are 16-bit, so size / 2 are read, e.g. 10000 bytes give 5000
                    // samples; an odd trailing byte is dropped.
                    Assert.True(size <= file.Length - r.BaseStream.Position, "data chunk longer than the file");
                    var samples = new short[size / 2];
                    for (int i = 0; i < samples.Length; i++)
                        samples[i] = r.ReadInt16();
                    return (channels, rate, bits, samples);
                }
                // The chunk body gets its own reader, so fields left unread in it never shift r's
                // position.
                var chunk = new BinaryReader(new MemoryStream(r.ReadBytes(size)));
                if (id == "fmt ")
                {
                    // Format tag 1 is PCM; after channels and rate come byte rate and block align,
                    // both skipped, then bits per sample.
                    Assert.Equal(1, chunk.ReadInt16());
                    channels = chunk.ReadInt16();
                    rate = chunk.ReadInt32();
                    chunk.ReadInt32();
                    chunk.ReadInt16();
                    bits = chunk.ReadInt16();
                }
            }
        }

        [Fact]
        public async Task AFileSourceFeedsAWavsSamplesToAFileSink_WhichWritesThemAsAWav()
        {
            _app.Home();
            // A sine with a period of about 63 samples (2π × 10) and amplitude 20000, inside
            // short's range.
            var samples = Enumerable.Range(0, 5000).Select(i => (short)(Math.Sin(i / 10.0) * 20000)).ToArray();
            var input = Path.Combine(_app.HomeFolder, "scale.wav");
            var output = Path.Combine(_app.HomeFolder, "recorded.wav");
            Practice.Wav(input, samples);

            var source = DependencyService.Get<IAudioFileSource>();
            Assert.True(source.OpenFile(input));
            var sink = DependencyService.Get<IAudioFileSink>();
            // These are the values ReadWav must find later: mono, 22050 Hz, 2 bytes, i.e. 16 bits.
            sink.SampleRate = 22050;
            sink.BytesPerSample = 2;
            sink.Channels = 1;
            Assert.True(sink.SetPath(output));
            // Storage is asked for first, as the recording does.
            Assert.True(await _app.Run(() => sink.RequestPermission(null, null)));
            Assert.True(_app.Run(() => sink.CheckHasPermission()));
            sink.SetSource(source);
            // The sink may still be writing after Start completes, hence the polling below.
            await source.Start();

            byte[] written = null;
            // FileNotFoundException is an IOException too, so a file not yet created is also
            // treated as "not ready".
            Assert.True(_app.WaitFor(() =>
            {
                try
                {
                    written = File.ReadAllBytes(output);
                }
                catch (IOException)
                {
                    // Still being written.
                }
                return written?.Length >= 4 && Encoding.ASCII.GetString(written, 0, 4) == "RIFF";
            }, 10));
            var (channels, rate, bits, read) = ReadWav(written);
            Assert.Equal((1, 22050, 16), (channels, rate, bits));
            // Samples must round-trip exactly, with no resampling or scaling.
            Assert.Equal(samples, read);
        }

        [Fact]
        public void TheCultureSetIsTheOneTextsAreReadIn_TheDevicesIsEnglish()
        {
            _app.Home();
            var localize = DependencyService.Get<ILocalize>();
            // The device's own culture is English before the test changes it.
            Assert.Equal("en", localize.GetCurrentCultureInfo().Name);
            // Captured on the app thread so the finally block can restore exactly that culture.
            var before = _app.Run(() => Thread.CurrentThread.CurrentCulture);
            try
            {
                _app.Run(() => localize.SetLocale(new CultureInfo("fr-FR")));
                Assert.Equal(("fr-FR", "fr-FR"), _app.Run(() => (CultureInfo.CurrentCulture.Name, CultureInfo.CurrentUICulture.Name)));
                // Only English texts ship, so French reads them; numbers and dates follow French rules.
                Assert.Equal(Strings.HistoryTitle, _app.Run(() => Translator.Instance["HistoryTitle"]));
                // Default ToString uses the current culture, and French writes 1.5 with a decimal
                // comma.
                Assert.Equal("1,5", _app.Run(() => 1.5.ToString()));
            }
            finally
            {
                _app.Run(() => localize.SetLocale(before));
            }
        }
    }
}
