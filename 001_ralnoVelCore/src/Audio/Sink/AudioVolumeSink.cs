/*
 * Converts each block of 16-bit samples into one level and passes it to the volume listener.
 * Process(short[]) calls ProcessBuffer, which scales the samples by short.MaxValue into a reused
 * double buffer. VolumeRMS then measures their spread about the mean, so a constant offset adds
 * nothing to the level. Short input always returns true, and byte input throws.
 */
using System;
using System.Threading.Tasks;
using ralnoVel.Core.Audio.Interfaces;

namespace ralnoVel.Core.Audio.Sink
{
    public class AudioVolumeSink : AudioSink
    {
        private double[] _buffer;

        public IVolumeListener VolumeListener { get; set; }

        /// <summary>
        /// Returns the root mean square of the deviations from the mean, which is the population
        /// standard deviation, and 0 for an empty array. Example: 0.5 and -0.5 give a mean of 0 and
        /// a result of 0.5, while 0.5 and 0.5 give 0.
        /// </summary>
        private double VolumeRMS(double[] raw)
        {
            double sum = 0;

            if (raw.Length == 0)
            {
                return sum;
            }

            for (int i = 0; i < raw.Length; i++)
            {
                sum += raw[i];
            }

            double mean = sum / raw.Length;
            double squaresSum = 0;

            for (int i = 0; i < raw.Length; i++)
            {
                squaresSum += Math.Pow(raw[i] - mean, 2);
            }

            return Math.Sqrt(squaresSum / raw.Length);
        }

        public override bool Process(byte[] data, int len)
        {
            throw new Exception("Byte array not yet supported");
        }

        public override bool Process(short[] data, int len)
        {
            var level = ProcessBuffer(data, len);

            // With no listener set, the level is still computed but nobody receives it.
            VolumeListener?.NewVolume(level);

            return true;
        }

        public double ProcessBuffer(short[] data, int len)
        {
            // The buffer takes each call's length, as VolumeRMS reads the whole array.
            if (_buffer == null || _buffer.Length != len)
            {
                _buffer = new double[len];
            }

            for (var i = 0; i < len; i++)
            {
                // Dividing by 32767 maps short.MinValue slightly below -1, to about -1.00003.
                _buffer[i] = (double)data[i] / (double)short.MaxValue;
            }

            return VolumeRMS(_buffer);
        }

        public override Task Start()
        {
            return base.Start();
        }
    }
}
