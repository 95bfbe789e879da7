/*
 * Tests the 066 effect through its dialog. In the first test, under a main window, the Render
 * Settings button is pressed and then OK, and every output pixel must lie on the blend between
 * pure red and pure blue. In the second test the dialog is accepted without that button, and the
 * canvas must stay white.
 */
using System.Linq;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class KlumpNoizTests
    {
        private const string Part = "066_KlumpNoiz";

        [Fact]
        public void RenderInTheDialogThenOkDrawsClumpsInTheWheelColours()
        {
            // In the dialog "Render Settings" grows white seeds into grey clumps and maps them
            // from the second wheel's colour (blue, the background) to the first's (red); OK
            // hands the result to the effect, which draws it over the canvas.
            using (Surface src = Host.Filled(60, 45, ColorBgra.White))
            using (Surface dst = Start.RunWithMainForm(() =>
            {
                // The handler is registered before the render starts, so it runs on the dialog as
                // soon as the dialog is shown.
                OwnDialog.WhenShown(dialog =>
                {
                    // PerformClick must come before OK, because the second test shows that OK
                    // alone leaves the canvas unchanged.
                    Start.AllControls(dialog).OfType<Button>().First(b => b.Text == "Render Settings").PerformClick();
                    Start.PressOk(dialog);
                });
                return Host.Render(Part, null, src, new StartOptions { Dialog = true }, "_Sn=5", "_Reps=10");
            }))
            {
                int background = 0, seeds = 0;
                for (int y = 0; y < 45; y++)
                {
                    for (int x = 0; x < 60; x++)
                    {
                        ColorBgra c = dst[x, y];
                        // G must be 0 and R + B must be 254 or 255, which allows one step of
                        // rounding in the blend between pure red and pure blue; every pixel must
                        // also be opaque.
                        Assert.True(c.G == 0 && c.A == 255 && c.R + c.B >= 254 && c.R + c.B <= 255, "at " + x + "," + y + ": " + c);
                        if (c.B == 255) background++;
                        if (c.R == 255) seeds++;
                    }
                }
                // Of the 2700 pixels, more than 1000 must be pure blue background and between 1
                // and 10 pure red.
                Assert.True(background > 1000, "background pixels: " + background);
                Assert.InRange(seeds, 1, 10);
            }
        }

        [Fact]
        public void OkWithoutARenderLeavesTheCanvas()
        {
            using (Surface src = Host.Filled(30, 20, ColorBgra.White))
            using (Surface dst = Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }))
            {
                Assert.Equal(ColorBgra.White, dst[0, 0]);
                Assert.Equal(ColorBgra.White, dst[29, 19]);
            }
        }
    }
}
