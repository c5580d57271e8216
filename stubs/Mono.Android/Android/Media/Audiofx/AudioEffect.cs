// Stand-in for Mono.Android's Android.Media.Audiofx.AudioEffect and LoudnessEnhancer: there is no
// audio pipeline to change, so the effect accepts its settings and changes nothing.
namespace Android.Media.Audiofx
{
    public class AudioEffect : Java.Lang.Object
    {
        public const int Success = 0;

        public int SetEnabled(bool enabled)
        {
            return Success;
        }

        public void Release()
        {
        }
    }

    public class LoudnessEnhancer : AudioEffect
    {
        public LoudnessEnhancer(int audioSession)
        {
        }

        public void SetTargetGain(int gainmB)
        {
        }
    }
}
