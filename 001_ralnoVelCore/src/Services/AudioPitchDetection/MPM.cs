using System;
using System.Collections.Generic;
using System.Linq;

namespace ralnoVel.Core.Services.AudioPitchDetection
{
    /// <summary>
    /// McLeod pitch detection over a normalised square difference function; nsdf takes the
    /// length of each input buffer.
    /// </summary>
    public class MPM
    {
        /// <summary>
        /// Public and not readonly, so a change affects every later instance made with the
        /// one-argument constructor.
        /// </summary>
        public static int DEFAULT_BUFFER_SIZE = 1024;
        private static double DEFAULT_CUTOFF = 0.97;
        private static double SMALL_CUTOFF = 0.5;
        private double cutoff;

        private double sampleRate;

        private List<int> maxPositions = new List<int>();

        private List<double> periodEstimates = new List<double>();

        private List<double> ampEstimates = new List<double>();

        private double[] nsdf;

        private double turningPointX;

        private double turningPointY;


        public MPM(double audioSampleRate)
        {
            sampleRate = audioSampleRate;
            nsdf = new double[DEFAULT_BUFFER_SIZE];
            cutoff = DEFAULT_CUTOFF;
        }

        public MPM(double audioSampleRate, int audioBufferSize)
        {
            sampleRate = audioSampleRate;
            nsdf = new double[audioBufferSize];
            cutoff = DEFAULT_CUTOFF;
        }

        public MPM(double audioSampleRate, int audioBufferSize, double cutoffMPM)
        {
            sampleRate = audioSampleRate;
            nsdf = new double[audioBufferSize];
            cutoff = cutoffMPM;
        }

        /// <summary>
        /// For each lag tau, nsdf = 2*r'(tau)/m'(tau), in the range -1 to 1; an all-zero buffer
        /// gives 0/0, which is NaN.
        /// </summary>
        private void normalizedSquareDifference(double[] audioBuffer)
        {
            int tauMax = audioBuffer.Length;
            if (nsdf.Length != tauMax)
                nsdf = new double[tauMax];

            for (int tau = 0; tau < tauMax; tau++)
            {
                double acf = 0;
                double divisorM = 0;

                // The overlap shrinks as tau grows, so large lags rest on few samples.
                for (int i = 0; i < (tauMax - tau); i++)
                {
                    acf += audioBuffer[i] * audioBuffer[i + tau];
                    divisorM += audioBuffer[i] * audioBuffer[i] + audioBuffer[i + tau] * audioBuffer[i + tau];
                }

                nsdf[tau] = 2 * acf / divisorM;
            }
        }

        public double[] convertShortToDouble(short[] data)
        {
            double[] converted = new double[data.Length];
            short vmax = 0;

            for (int i = 0; i < data.Length; i++)
            {
                // vmax only tracks positive peaks; if no sample is above zero it stays 0 and the
                // division below yields infinities or NaN.
                if (data[i] > vmax)
                    vmax = data[i];
            }

            for (int i = 0; i < data.Length; i++)
            {
                // Scales so the largest sample maps to Int32.MaxValue; e.g. vmax 16384 turns 8192
                // into about 1.07e9.
                converted[i] = (data[i] * (double)Int32.MaxValue) / vmax;
            }

            return converted;
        }

        public double getPitchFromShort(short[] data)
        {
            return (getPitch(convertShortToDouble(data)));
        }

        /// <summary>
        /// Compute the pitch of an array of doubles representing audio
        /// Post: Returns a double that represents the pitch of the input audio
        /// Return value of -1 indicates silence
        /// </summary>
        /// <param name="audioBuffer">Array of doubles representing a buffer of audio</param>
        /// <returns>The pitch of the input signal</returns>
        public double getPitch(double[] audioBuffer)
        {
            // Results from the previous call are cleared so one instance can be reused for each
            // buffer.
            maxPositions.Clear();
            periodEstimates.Clear();
            ampEstimates.Clear();

            normalizedSquareDifference(audioBuffer);

            // find peaks
            peakPicking();

            double globalMax = double.NegativeInfinity;
            double pitch;

            // calculate ampEstimates greedily using turning points
            foreach (var pos in maxPositions)
            {
                globalMax = Math.Max(globalMax, nsdf[pos]);

                // Peaks at or below 0.5 are ignored for estimates but still raise globalMax.
                if (nsdf[pos] > SMALL_CUTOFF)
                {
                    parabolicInterpolation(pos);
                    ampEstimates.Add(turningPointY);
                    periodEstimates.Add(turningPointX);

                    globalMax = Math.Max(globalMax, turningPointY);
                }
            }

            if (!periodEstimates.Any())
            {
                pitch = -1;
            }
            else
            {
                // The first peak reaching cutoff times the highest peak wins, which favours the
                // fundamental over higher-lag multiples; e.g. 0.97 x 0.9 gives 0.873.
                double actualCutoff = cutoff * globalMax;
                // choisir le premier point de fréquence assez elevé
                int cutPos = 0;
                double ampMax = -1;
                for (int i = 0; i < ampEstimates.Count; i++)
                {
                    // The break takes the first qualifying peak; ampMax never gets to compare
                    // later ones.
                    if (ampEstimates[i] >= ampMax && ampEstimates[i] >= actualCutoff)
                    {
                        ampMax = ampEstimates[i];
                        cutPos = i;
                        break;
                    }
                }

                // If no peak reaches the cutoff, cutPos stays 0 and the first estimate is used.
                double period = periodEstimates[cutPos];
                // Pitch is samples per second over samples per period; e.g. 44100 / 100.0 = 441
                // Hz.
                double pitchEstimate = sampleRate / period;

                if (pitchEstimate > NotePitchMap.PITCH_LOW_LIMIT)
                {
                    pitch = pitchEstimate;
                }
                else
                {
                    pitch = -1;
                }
            }

            return pitch;
        }


        /// <summary>
        /// Fits a parabola through tau-1, tau and tau+1 to get a sub-sample peak position and
        /// height; peakPicking keeps tau between 1 and length-2.
        /// </summary>
        private void parabolicInterpolation(int tau)
        {
            double nsdfa = nsdf[tau - 1], nsdfb = nsdf[tau], nsdfc = nsdf[tau + 1];
            double bValue = tau;
            double bottom = nsdfc + nsdfa - 2 * nsdfb;
            if (bottom == 0)
            {
                turningPointX = bValue;
                turningPointY = nsdfb;
            }
            else
            {
                double delta = nsdfa - nsdfc;
                // E.g. values 0.5, 0.8, 0.6 at tau 10 give bottom -0.5 and delta -0.1, so X = 10.1
                // and Y = 0.8025.
                turningPointX = bValue + delta / (2 * bottom);
                turningPointY = nsdfb - delta * delta / (8 * bottom);
            }
        }

        //Somme de plusieurs pics
        private void peakPicking()
        {
            // curMaxPos 0 means no maximum in the current positive region, as lag 0 is never a
            // candidate.
            int pos = 0, curMaxPos = 0;

            // find the first negative zero crossing
            while (pos < (nsdf.Length - 1) / 3 && nsdf[pos] > 0)
                pos++;

            // loop over all the values below zero
            while (pos < nsdf.Length - 1 && nsdf[pos] <= 0.0)
                pos++;

            // can happen if output[0] is NAN
            if (pos == 0)
                pos = 1;

            while (pos < nsdf.Length - 1)
            {
                // The strict rise on the left and non-strict fall on the right make a flat top
                // count once, at its first point.
                if (nsdf[pos] > nsdf[pos - 1] && nsdf[pos] >= nsdf[pos + 1])
                {
                    if (curMaxPos == 0)
                    {
                        // the first maximum (between zero crossings)
                        curMaxPos = pos;
                    }
                    else if (nsdf[pos] > nsdf[curMaxPos])
                    {
                        // a higher maximum (between the zero crossings)
                        curMaxPos = pos;
                    }
                }
                pos++;

                // a negative zero crossing
                if (pos < nsdf.Length - 1 && nsdf[pos] <= 0)
                {
                    // if there was a maximum add it to the list of maxima
                    if (curMaxPos > 0)
                    {
                        maxPositions.Add(curMaxPos);
                        curMaxPos = 0; // clear the maximum position, so we start
                                       // looking for a new ones
                    }
                    while (pos < nsdf.Length - 1 && nsdf[pos] <= 0.0)
                    {
                        pos++; // loop over all the values below zero
                    }
                }
            }
            if (curMaxPos > 0)
            {
                // if there was a maximum in the last part
                maxPositions.Add(curMaxPos); // add it to the vector of maxima
            }
        }
    }
}
