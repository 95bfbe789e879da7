using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class LightRaysTests
    {
        [Fact]
        public void FourRaysAlternateSecondaryBelowAndAbovePrimaryLeftAndRight()
        {
            // Ray i spans 90 * (i - 0.5) .. 90 * (i + 0.5) degrees (y down); odd rays take the
            // secondary colour, even rays the primary.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("073_PaintDotNet", null, src, options, "amount1=4"))
            {
                Assert.Equal(ColorBgra.Blue, dst[50, 85]);
                Assert.Equal(ColorBgra.Blue, dst[50, 15]);
                Assert.Equal(ColorBgra.Red, dst[15, 50]);
                Assert.Equal(ColorBgra.Red, dst[85, 50]);
            }
        }

        [Fact]
        public void TranslucentRaysAreBlendedOnceInEveryBand()
        {
            // The host renders in bands; a ray at the top and one at the bottom get the same blend.
            StartOptions options = new StartOptions { PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.FromBgra(255, 0, 0, 128) };
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Host.Render("073_PaintDotNet", null, src, options, "amount1=4"))
            {
                Assert.Equal(dst[50, 85], dst[50, 15]);
            }
        }

        [Fact]
        public void TheDialogStartsFromTheDefaultTokenAndOkRendersIt()
        {
            // 50 rays by default: the last (even, primary) is centred on 0 degrees, ray 25 (odd,
            // secondary) on 180.
            StartOptions options = new StartOptions { Dialog = true, Accept = true, PrimaryColor = ColorBgra.Red, SecondaryColor = ColorBgra.Blue };
            using (Effect effect = Start.CreateEffect("073_PaintDotNet"))
            using (Surface src = Host.Filled(100, 100, ColorBgra.White))
            using (Surface dst = Start.RenderEffect(effect, src, options))
            {
                Assert.Equal(ColorBgra.Red, dst[95, 50]);
                Assert.Equal(ColorBgra.Blue, dst[5, 50]);
            }
        }

        [Fact]
        public void OkHandsTheRayCountSetInTheDialogToTheRender()
        {
            // Four rays: the primary (black) left and right, the secondary (white) below.
            using (Surface src = Host.Filled(100, 100, ColorBgra.FromBgra(128, 128, 128, 255)))
            using (Surface dst = OwnDialog.Render("073_PaintDotNet", src, null, dialog =>
            {
                OwnDialog.Field<TrackBar>(dialog, "triangle_scale").Value = 4;
                Start.PressOk(dialog);
            }))
            {
                Assert.Equal(ColorBgra.Black, dst[15, 50]);
                Assert.Equal(ColorBgra.White, dst[50, 85]);
            }
        }
    }
}
