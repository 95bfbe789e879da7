/*
 * Tests for a collage-building part. One drives the whole effect over pictures in a temporary
 * folder, whose path is written into the registry value the part reads. The other calls the
 * builder's non-public BuildFilteredImage by reflection, with a single thumb and a partial colour
 * correction. The first test saves the registry value and puts it back after the run.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ImageEngineTests
    {
        [Fact]
        public void BuildsACollageOfTheFolderPicturesMatchedToTheCanvas()
        {
            // Striped pictures in the folder the Options dialog starts with (it keeps it in the
            // registry); the canvas is red on the left and blue on the right. Each placed thumb
            // is tinted towards the canvas under it, so the stripes show in the canvas colours.
            string folder = Path.Combine(Path.GetTempPath(), "collage-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            for (int i = 0; i < 4; i++)
            {
                using (Surface picture = Host.Filled(24, 18, ColorBgra.White))
                {
                    // Two dark rows in every four, with a blue level of i * 40 (0, 40, 80, 120),
                    // so the four pictures differ.
                    for (int y = 0; y < 18; y += 4) picture.Clear(new Rectangle(0, y, 24, 2), ColorBgra.FromBgr((byte)(i * 40), 0, 0));
                    Start.SaveImage(picture, Path.Combine(folder, "p" + i + ".png"));
                }
            }
            object saved;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TorreNex"))
            {
                // The previous value, or null if there was none, is kept so it can be put back
                // once the collage is checked.
                saved = key.GetValue("TorreNex");
                key.SetValue("TorreNex", folder + ",16,0,False");
            }

            using (Surface src = Host.Filled(80, 60, ColorBgra.Red))
            {
                src.Clear(new Rectangle(40, 0, 40, 60), ColorBgra.Blue);
                using (Surface dst = Start.RunWithMainForm(() => Host.Render("079_ImageEngine", src), true))
                {
                    int changed = 0;
                    long leftR = 0, leftB = 0, rightR = 0, rightB = 0;
                    for (int y = 0; y < 60; y++)
                    {
                        for (int x = 0; x < 80; x++)
                        {
                            ColorBgra c = dst[x, y], s = src[x, y];
                            // A pixel counts as changed when its summed channel difference exceeds
                            // 30. The threshold of 800 is one sixth of the 4800 pixels.
                            if (Math.Abs(c.R - s.R) + Math.Abs(c.G - s.G) + Math.Abs(c.B - s.B) > 30) changed++;
                            // Columns 0..29 lie in the red half and 50..79 in the blue half. The
                            // 20 columns around x 40 are left out, so thumbs straddling the colour
                            // border do not count.
                            if (x < 30) { leftR += c.R; leftB += c.B; }
                            if (x >= 50) { rightR += c.R; rightB += c.B; }
                        }
                    }
                    Assert.True(changed > 800, "pixels the collage changed: " + changed);
                    Assert.True(leftR > leftB && rightB > rightR);
                }
            }
            Directory.Delete(folder, true);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TorreNex"))
            {
                // Deleting rather than writing null restores the case where the value did not
                // exist before.
                if (saved == null) key.DeleteValue("TorreNex");
                else key.SetValue("TorreNex", saved);
            }
        }

        [Fact]
        public void AColourCorrectionBelowFullIsAppliedOnceInTheFinalDrawing()
        {
            // A grey picture (100) on a grey canvas (200): half of the correction of 100 gives 150.
            Assembly part = Start.LoadPart("079_ImageEngine");
            string file = Path.Combine(Path.GetTempPath(), "collage-" + Guid.NewGuid().ToString("N") + ".png");
            using (Surface picture = Host.Filled(8, 8, ColorBgra.FromBgr(100, 100, 100))) Start.SaveImage(picture, file);
            IList thumbs = (IList)Activator.CreateInstance(part.GetType("TorreNex.Thumbs"));
            thumbs.Add(Activator.CreateInstance(part.GetType("TorreNex.Thumb"), file, "", ""));
            // The true argument lets Activator call non-public constructors; the builder and the
            // map list below are created the same way.
            object settings = Activator.CreateInstance(part.GetType("ImageEngine.BuildParams"), true);
            // AdjustHue 50 applies half of the gap between picture and canvas: 100 + (200 - 100) *
            // 0.5 = 150. The range 147..153 allows for rounding.
            settings.GetType().GetField("AdjustHue").SetValue(settings, 50);
            settings.GetType().GetField("Steps").SetValue(settings, 1);
            object builder = Activator.CreateInstance(part.GetType("ImageEngine.CollageBuilder"), true);
            using (Bitmap canvas = new Bitmap(16, 16))
            {
                using (Graphics g = Graphics.FromImage(canvas)) g.Clear(Color.FromArgb(200, 200, 200));
                using (Bitmap result = (Bitmap)canvas.Clone())
                {
                    object[] args = { canvas, result, settings, thumbs, Activator.CreateInstance(part.GetType("ImageEngine.ImageMapList"), true), null };
                    // The method is non-public, so it is found with Instance | NonPublic. The
                    // result bitmap starts as a copy of the grey canvas and receives the drawing.
                    builder.GetType().GetMethod("BuildFilteredImage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(builder, args);
                    Assert.InRange(result.GetPixel(8, 8).R, 147, 153);
                }
            }
            File.Delete(file);
        }
    }
}
