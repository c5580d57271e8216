/*
 * Builds display strings for scales from the tonic, the scale type's name, the octave count and,
 * for syllabus scales, a slur note. The tonic is spelled according to whether the type is minor.
 * DetailString combines Summary and OctaveString.
 */
using System;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Resources;
using ScaleTrainer.Resources;

namespace ScaleTrainer.Database.Extensions
{
    public static class SyllabusScaleExtensions
    {
        /// <summary>
        /// The result ends with a space: if the tonic displays as C and the type as Major, it gives
        /// "C Major ".
        /// </summary>
        public static string Summary(this MusicScale scale)
        {
            var desc = "";

            // Passes whether the type is not minor, so the displayed spelling of the tonic can
            // depend on it.
            desc += scale.Tonic.GetAdjustedKey(!scale.Type.IsMinor()).DisplayableString();
            desc += " " + scale.Type.DisplayableString() + " ";

            return desc;
        }

        /// <summary>
        /// Builds the same text as the MusicScale overload and is picked when the static type is
        /// SyllabusScale.
        /// </summary>
        public static string Summary(this SyllabusScale scale)
        {
            var desc = "";

            desc += scale.Tonic.GetAdjustedKey(!scale.Type.IsMinor()).DisplayableString();
            desc += " " + scale.Type.DisplayableString() + " ";

            return desc;
        }

        /// <summary>
        /// Fills ScaleLongSummary with the name (with no trailing space) and with the OctaveShort
        /// text for the octave digit.
        /// </summary>
        public static string ListSummary(this SyllabusScale scale)
        {
            return string.Format(Strings.ScaleLongSummary,
                (scale.Tonic.GetAdjustedKey(!scale.Type.IsMinor()).DisplayableString() + " " + scale.Type.DisplayableString()),
                string.Format(Strings.OctaveShort, scale.OctaveNumberString()));
        }

        public static string DetailString(this MusicScale scale)
        {
            // The parameter is typed MusicScale, so this binds to the MusicScale Summary; its
            // trailing space comes before the comma, as in "C Major , ". A null OctaveString adds
            // nothing after the comma.
            var desc = scale.Summary() + ", " + scale.OctaveString();

            // Only a slurred SyllabusScale adds the slur text and a closing full stop.
            if (scale is SyllabusScale syllScale && syllScale.Slurred)
                desc += ", " + CoreStrings.WithSlurs + ".";
            return desc;
        }

        /// <summary>
        /// NumOctaves values other than one to three give null.
        /// </summary>
        public static string OctaveString(this MusicScale scale)
        {
            string val = null;
            switch (scale.NumOctaves)
            {
                case ralnoVel.Core.Enums.Music.OctaveType.Octave1:
                    val = CoreStrings.OctaveOne;
                    break;
                case ralnoVel.Core.Enums.Music.OctaveType.Octave2:
                    val = string.Format(CoreStrings.OctaveSeveral, 2);
                    break;
                case ralnoVel.Core.Enums.Music.OctaveType.Octave3:
                    val = string.Format(CoreStrings.OctaveSeveral, 3);
                    break;
            }

            return val;
        }
        /// <summary>
        /// Gives the digit as text for one to three octaves and null for any other value.
        /// </summary>
        public static string OctaveNumberString(this MusicScale scale)
        {
            switch (scale.NumOctaves)
            {
                case ralnoVel.Core.Enums.Music.OctaveType.Octave1:
                    return "1";
                case ralnoVel.Core.Enums.Music.OctaveType.Octave2:
                    return "2";
                case ralnoVel.Core.Enums.Music.OctaveType.Octave3:
                    return "3";
            }

            return null;
        }
    }
}
