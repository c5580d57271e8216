/*
 * Builds and shows sheet-music renderings of fixed sets of exam scales for guitar and violin,
 * configuring each rendering with a .jpg save path in a test folder. Once the platform service
 * runs the file-permission callback, the folder is deleted and recreated, then each grade method
 * runs in turn. Each grade method holds a hard-coded SyllabusScale list, looks up its instrument
 * record in the database by enum id, and passes every scale with its 1-based position to AddScale.
 * AddScale turns one scale into notes, appends a caption label and a horizontally scrolling
 * NewBarMusicView to testLayout, and builds the file name from PATH. PATH is the one piece of
 * shared state and must be set before any scale is added.
 */
using ralnoVel.Core.Control;
using ralnoVel.Core.Control.Music;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ScaleTrainer.Interfaces;
using System.Collections.Generic;
using ScaleTrainer.Extensions;
using ralnoVel.Core.Model;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Interfaces;

namespace ScaleTrainer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbrsmScaleTestView : ContentPage
    {
        /// <summary>
        /// Starts empty and is concatenated directly in front of every image file name in AddScale,
        /// so it has to hold the folder path before any AddScale call.
        /// </summary>
        string PATH = "";

        public AbrsmScaleTestView()
        {
            // Must run before the grade methods, because AddScale appends to testLayout, which
            // comes from the XAML.
            InitializeComponent();
            // The trailing slash matters: AddScale appends the grade prefix with no separator,
            // giving names such as ".../scaletrainer_tests/Grade 2__Guitar_1__...".
            PATH = "/mnt/sdcard/android/data/scaletrainer_tests/";

            // The folder reset and all rendering sit inside this callback, so they only run if and
            // when the platform service invokes it after checking file permissions.
            DependencyService.Get<IPlatformService>().RunWhenHaveFilePermissions(
                () =>
                    {
                        // Deleting before creating leaves an empty folder, so only images from
                        // this run end up in it. Reversing the two calls would remove the folder
                        // that was just created.
                        DependencyService.Get<IPlatformService>().DeleteFolder(PATH);
                        DependencyService.Get<IPlatformService>().CreateFolder(PATH);
#pragma warning disable 1587
                        /// <summary>
                        /// Guitar
                        /// </summary>
#pragma warning restore 1587
                        GuitarGrade2();
                        // Each grade appends to the same testLayout, so the page lists guitar
                        // grades 2 to 5 and then violin grades 3 and 4, in call order.
                        GuitarGrade3();
                        GuitarGrade4();
                        GuitarGrade5();

#pragma warning disable 1587
                        /// <summary>
                        /// Violin
                        /// </summary>
#pragma warning restore 1587
                        ViolinGrade3();
                        // Violin and guitar both use the prefix "Grade 3__". Their files still
                        // differ because AddScale adds the instrument name after the prefix.
                        ViolinGrade4();
                    }
            );
        }

        

        /// <summary>
        /// Guitar grade 2 list: nine one-octave scales and arpeggios, numbered 1 to 9 in the file
        /// names. Two A-minor entries set OctaveStart.OneHigher, which is passed on to the scale
        /// itself.
        /// </summary>
        private void GuitarGrade2()
        {
            // List order sets each scale's number in its file name. Inserting an entry shifts the
            // number of every entry after it.
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A, Type = ScaleType.MinorHarmonicScale, OctaveStart = OctaveStart.OneHigher},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.C, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A, Type = ScaleType.ChromaticScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.C, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A, Type = ScaleType.MinorArpeggio, OctaveStart = OctaveStart.OneHigher},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.MinorArpeggio},
            };

            // FirstOrDefault gives null when no instrument has the Guitar id. AddScale reads
            // inst.ClefType, inst.C4Offset and inst.Id, so that row must exist in the database.
            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)Enums.InstrumentEnum.Guitar);
            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                // Passing i + 1 makes numbering start at 1, so the first scale, D major, gets
                // "_1__" in its file name.
                AddScale(scale, inst, "Grade 2__", i + 1);
            }
        }

        

        /// <summary>
        /// Guitar grade 3: nine scales, all two octaves except the one-octave D chromatic, numbered
        /// 1 to 9 under "Grade 3__".
        /// </summary>
        private void GuitarGrade3()
        {
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.E, Type = ScaleType.MinorHarmonicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.ChromaticScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.E, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MinorArpeggio},
            };

            // The database is queried once per grade method, and the same instrument object is
            // reused for every scale in the loop.
            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)Enums.InstrumentEnum.Guitar);

            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                AddScale(scale, inst, "Grade 3__", i + 1);
            }
        }

        /// <summary>
        /// Guitar grade 4: ten entries. The last is a one-octave G dominant seventh, so numbering
        /// runs from 1 to 10.
        /// </summary>
        private void GuitarGrade4()
        {
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B_Flat, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MinorHarmonicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.F, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.F_Sharp, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.ChromaticScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.F, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B_Flat, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.F_Sharp, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.G, Type = ScaleType.DominantSeventh},
            };

            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)Enums.InstrumentEnum.Guitar);

            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                AddScale(scale, inst, "Grade 4__", i + 1);
            }
        }

        /// <summary>
        /// Guitar grade 5 follows the same pattern as grade 4: nine two-octave scales and
        /// arpeggios, then a one-octave D dominant seventh as number 10.
        /// </summary>
        private void GuitarGrade5()
        {
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.D, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.E, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.MinorHarmonicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.ChromaticScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.E, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.DominantSeventh},
            };

            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)Enums.InstrumentEnum.Guitar);

            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                AddScale(scale, inst, "Grade 5__", i + 1);
            }
        }


        /// <summary>
        /// Violin grade 3: fifteen entries numbered 1 to 15. The blank line inside the list does
        /// not affect numbering, so the first arpeggio, A-flat major, is number 8.
        /// </summary>
        private void ViolinGrade3()
        {
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A_Flat, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.E_Flat, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.E, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B_Flat, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.D, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.D, Type = ScaleType.MinorMelodicScale},

                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A_Flat, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.E_Flat, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.E, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B_Flat, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.D, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.D, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.ChromaticScale},
            };

            // The lookup uses the Violin id, so clef and C4 offset come from the violin record
            // rather than the guitar record.
            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)Enums.InstrumentEnum.Violin);

            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                AddScale(scale, inst, "Grade 3__", i + 1);
            }
        }

        /// <summary>
        /// Violin grade 4 pairs each scale with the arpeggio on the same tonic, then adds two
        /// dominant sevenths and two chromatic scales: eighteen entries numbered 1 to 18.
        /// </summary>
        private void ViolinGrade4()
        {
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A_Flat, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.A_Flat, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.C, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.C, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.E, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.E, Type = ScaleType.MajorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.G, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.B, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.C, Type = ScaleType.MinorMelodicScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave2, Tonic = NoteEnum.C, Type = ScaleType.MinorArpeggio},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.C, Type = ScaleType.DominantSeventh},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.DominantSeventh},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A, Type = ScaleType.ChromaticScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.E, Type = ScaleType.ChromaticScale},
            };

            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)Enums.InstrumentEnum.Violin);

            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                // Position numbers restart at 1 for each grade, so the file name needs both the
                // grade prefix and the instrument to be unique.
                AddScale(scale, inst, "Grade 4__", i + 1);
            }
        }

        

        /// <summary>
        /// Adds seven one-octave major scales on A to G for whichever instrument is passed in,
        /// under the prefix "_1 Octave__". Unlike the grade methods, the instrument is a parameter
        /// rather than fixed.
        /// </summary>
        private void OneOctaveScales(Enums.InstrumentEnum instrument)
        {
            List<SyllabusScale> scales = new List<SyllabusScale>()
            {
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.A, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.B, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.C, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.D, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.E, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.F, Type = ScaleType.MajorScale},
                new SyllabusScale{NumOctaves = OctaveType.Octave1, Tonic = NoteEnum.G, Type = ScaleType.MajorScale},
            };

            // Same lookup as in the grade methods, but the id comes from the parameter, so the
            // caller's enum value must match an instrument row.
            var inst = DependencyService.Get<IDatabaseService>().GetAllInstruments().FirstOrDefault(i => i.Id == (int)instrument);

            for (int i = 0; i < scales.Count; i++)
            {
                var scale = scales[i];
                AddScale(scale, inst, "_1 Octave__", i + 1);
            }
        }

        /// <summary>
        /// Renders one scale: computes its notes for the given instrument, appends a caption, then
        /// appends a scroll view holding a configured music view. The pre and id arguments only
        /// affect the saved file name. timeSig defaults to 4/4 when callers omit it, as every
        /// caller here does.
        /// </summary>
        private void AddScale(SyllabusScale syllabusScale, Instrument inst, string pre, int id, TimeSig timeSig = TimeSig.Sig44)
        {
            // The notes depend on the instrument as well as the scale, so the same SyllabusScale
            // can yield different notes for guitar and violin.
            var notes = syllabusScale.NotesForScale(inst, true);

            // The label is added before the scroll view, so in testLayout each caption sits
            // directly above its bar.
            testLayout.Children.Add(new Label
            {
                Text = $"{syllabusScale.GetKey()} -> {syllabusScale.Summary}"
            });

            // Clef and octave offset come from the instrument record, and the notes are wrapped in
            // a new ObservableCollectionFast as the binding context. SaveBmpPath is built as PATH
            // + pre + instrument enum name + "_" + id + "__" + key + "_" + Summary + ".jpg". For
            // the first guitar grade 2 scale, that is ".../Grade 2__Guitar_1__" followed by the D
            // major key and summary. SaveBmpOnNextDraw is set together with that path.
            var scaleView = new NewBarMusicView
            {
                Key = syllabusScale.GetKey(),
                BarType = inst.ClefType,
                OctaveOffset = inst.C4Offset,
                TimeSig = timeSig,
                BindingContext = new ObservableCollectionFast<MusicNote>(notes),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                SaveBmpPath = $"{PATH}{pre}{(Enums.InstrumentEnum)inst.Id}_{id}__{syllabusScale.GetKey()}_{syllabusScale.Summary}{".jpg"}",
                SaveBmpOnNextDraw = true
            };

            // The horizontal scroll wrapper lets the music view extend past the page width, while
            // Fill and Start keep it full-width and at the top of its row.
            var barScroll = new CustomScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Start,
                Content = scaleView
            };

            // The scroll view, not the music view, is the child added to testLayout, because the
            // music view is already its Content.
            testLayout.Children.Add(barScroll);
            System.Threading.Tasks.Task.Run(async () =>
            {
                await System.Threading.Tasks.Task.Delay(1000);
            });
        }
    }
}
