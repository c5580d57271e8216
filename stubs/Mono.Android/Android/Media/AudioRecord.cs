// Stand-in for Mono.Android's Android.Media.AudioRecord: there is no microphone, so recording reads
// the 16-bit PCM samples of the WAV file named by the setting ANDROID_MIC_WAV (silence without it,
// and after the file ends), handing each buffer out only once the time it would take to record has
// passed.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Android.Media
{
    public class AudioRecord : Java.Lang.Object
    {
        static int lastSessionId;

        readonly int bytesPerSecond;
        System.IO.Stream samples;
        long samplesLeft;
        long bytesRead;
        Stopwatch clock;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            bytesPerSecond = sampleRateInHz * (channelConfig == ChannelIn.Stereo ? 2 : 1) * (audioFormat == Encoding.Pcm8bit ? 1 : 2);
            AudioSessionId = Interlocked.Increment(ref lastSessionId);
        }

        public int AudioSessionId { get; }

        public void StartRecording()
        {
            var wavPath = Environment.GetEnvironmentVariable("ANDROID_MIC_WAV");
            if (!string.IsNullOrEmpty(wavPath))
            {
                samples = File.OpenRead(wavPath);
                samplesLeft = WavFile.Read(samples).DataLength;
            }
            bytesRead = 0;
            clock = Stopwatch.StartNew();
        }

        /// <summary>
        /// Fills the whole request, as a blocking read of the microphone does, and returns once
        /// the recording time of everything read so far has passed.
        /// </summary>
        public async Task<int> ReadAsync(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            var filled = 0;
            while (filled < sizeInBytes && samplesLeft > 0)
            {
                var n = samples.Read(audioData, offsetInBytes + filled, (int)Math.Min(sizeInBytes - filled, samplesLeft));
                if (n <= 0)
                    break;
                filled += n;
                samplesLeft -= n;
            }
            Array.Clear(audioData, offsetInBytes + filled, sizeInBytes - filled);
            bytesRead += sizeInBytes;
            var due = TimeSpan.FromSeconds((double)bytesRead / bytesPerSecond) - clock.Elapsed;
            if (due > TimeSpan.Zero)
                await Task.Delay(due);
            return sizeInBytes;
        }

        public void Stop()
        {
        }

        public void Release()
        {
            samples?.Dispose();
            samples = null;
        }

        public override void Dispose()
        {
            Release();
        }
    }
}
