using System;
using System.Drawing;
using System.IO;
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
                    for (int y = 0; y < 18; y += 4) picture.Clear(new Rectangle(0, y, 24, 2), ColorBgra.FromBgr((byte)(i * 40), 0, 0));
                    Start.SaveImage(picture, Path.Combine(folder, "p" + i + ".png"));
                }
            }
            // The user's current value is kept so it can be put back once the test ends.
            object saved;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\TorreNex"))
            {
                saved = key.GetValue("TorreNex");
                // The folder comes first in the stored value, ahead of the other comma-separated
                // fields.
                key.SetValue("TorreNex", folder + ",16,0,False");
            }

            using (Surface src = Host.Filled(80, 60, ColorBgra.Red))
            {
                src.Clear(new Rectangle(40, 0, 40, 60), ColorBgra.Blue);
                // The part needs a main form to exist, so the render goes through RunWithMainForm.
                using (Surface dst = Start.RunWithMainForm(() => Host.Render("079_ImageEngine", src), true))
                {
                    int changed = 0;
                    long leftR = 0, leftB = 0, rightR = 0, rightB = 0;
                    for (int y = 0; y < 60; y++)
                    {
                        for (int x = 0; x < 80; x++)
                        {
                            ColorBgra c = dst[x, y], s = src[x, y];
                            // A pixel counts as changed when its channel differences from the
                            // canvas add up to more than 30.
                            if (Math.Abs(c.R - s.R) + Math.Abs(c.G - s.G) + Math.Abs(c.B - s.B) > 30) changed++;
                            // Columns 30 to 49, around the red/blue boundary at x = 40, are left
                            // out of both sums because thumbs there may take either tint.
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
                // The value is deleted only if none existed before the test; otherwise the old one
                // is written back.
                if (saved == null) key.DeleteValue("TorreNex");
                else key.SetValue("TorreNex", saved);
            }
        }
    }
}
