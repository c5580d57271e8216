// Stand-in for Mono.Android's Android.Media enums: the audio stream, microphone source, channel and
// sample format values the app passes to MediaPlayer and AudioRecord.
using System;

namespace Android.Media
{
    public enum Stream
    {
        Music = 3
    }

    public enum AudioSource
    {
        Mic = 1
    }

    [Flags]
    public enum ChannelIn
    {
        Stereo = 12,
        Mono = 16
    }

    public enum Encoding
    {
        Pcm16bit = 2,
        Pcm8bit = 3
    }
}
