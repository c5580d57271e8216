using System;
using System.IO;
using ralnoVel.Core;
using ralnoVel.Core.Interfaces;
using ralnoVel.Droid.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;

namespace ScaleTrainer.Tests.Rules
{
    public class AndroidGraphicsTests
    {
        /// <summary>
        /// Brightness 0 (black) to 1 (white) of the darkest pixel in column x within a pixel of
        /// row y: a one-unit line at a whole y may fall half on each of two rows.
        /// </summary>
        static float Darkest(SKBitmap bmp, double x, double y)
        {
            var darkest = 1f;
            for (var row = (int)y - 1; row <= (int)y + 1; row++)
            {
                var p = bmp.GetPixel((int)x, row);
                darkest = Math.Min(darkest, (p.Red + p.Green + p.Blue) / (3 * 255f));
            }
            return darkest;
        }

        [Fact]
        public void NativeGraphics_StaffLineAndNoteHeadAreDarkInTheSavedBitmap()
        {
            var g = new PlatformService().NativeGraphics();
            var m = BaseApp.ScreenMultiplier;
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");

            // A staff line as NewBarView draws it and a crotchet's head as NewBarMusicView does.
            g.SetSize(100, 60);
            g.Clear(Color.White);
            g.SetColor(Color.Black);
            g.SetStrokeWidth(1);
            g.DrawLine(-2147483648, 20, int.MaxValue, 20);
            g.SetStyle(FillStyle.FillAndStroke);
            g.DrawOval(40, 30, new Size(15, 12));
            g.Save(path);

            using (var bmp = SKBitmap.Decode(path))
            {
                File.Delete(path);
                Assert.Equal((int)(100 * m), bmp.Width);
                Assert.True(Darkest(bmp, 5 * m, 20 * m) < 0.6f);
                Assert.True(Darkest(bmp, 47.5 * m, 36 * m) < 0.6f);
                Assert.True(Darkest(bmp, 47.5 * m, 50 * m) > 0.9f);
                Assert.True(Darkest(bmp, 20 * m, 36 * m) > 0.9f);
            }
        }
    }
}
