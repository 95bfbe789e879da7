/*
 * Checks the local contrast effect on a two-tone step image. With radius 10 and amount 100, each
 * side of the edge is pushed away from the other side, while flat areas far from the edge keep
 * their colour. Clearing checkBox1 leaves the edge unchanged. A second test reads the default
 * token values the dialog starts from and renders with them.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class LocalContrastTests
    {
        /// <summary>Grey 60 left of x = 50, grey 180 from there on.</summary>
        private static Surface Step()
        {
            Surface src = Host.Filled(100, 20, ColorBgra.FromBgr(60, 60, 60));
            // Clear paints the rectangle x 50..99 over the grey 60 fill. The caller owns the
            // returned surface and disposes of it.
            src.Clear(new System.Drawing.Rectangle(50, 0, 50, 20), ColorBgra.FromBgr(180, 180, 180));
            return src;
        }

        [Fact]
        public void PushesEachSideOfAnEdgeAwayFromTheBlurAndLeavesFlatAreas()
        {
            using (Surface src = Step())
            using (Surface dst = Host.Render("074_LocalContrast", src, "Radius=10", "Amount=100"))
            using (Surface off = Host.Render("074_LocalContrast", src, "Radius=10", "Amount=100", "checkBox1=false"))
            {
                // x = 51 lies just right of the edge and x = 48 just left of it. Going above 180
                // and below 60 means each side was driven away from the blur.
                Assert.True(dst[51, 10].R > 180 && dst[48, 10].R < 60);
                // x = 5 and x = 95 lie further than the radius of 10 from the edge, so they must
                // match the source.
                Assert.Equal(src[5, 10], dst[5, 10]);
                Assert.Equal(src[95, 10], dst[95, 10]);
                // With checkBox1 false, the edge pixel must equal the source.
                Assert.Equal(src[51, 10], off[51, 10]);
            }
        }

        [Fact]
        public void TheDialogStartsFromTheDefaultTokenAndOkRendersIt()
        {
            StartOptions options = new StartOptions { Dialog = true, Accept = true };
            using (Effect effect = Start.CreateEffect("074_LocalContrast"))
            using (Surface src = Step())
            {
                // The token is dynamic, so its properties are looked up by name at run time.
                dynamic token = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), options);
                Assert.Equal(60, token.Radius);
                Assert.Equal(20, token.Amount);
                Assert.True(token.checkBox1 && token.Shadows && token.Midtones && token.Highlights);
                using (Surface dst = Start.RenderEffect(effect, src, options))
                {
                    // The defaults (radius 60, amount 20) still lift the bright side of the edge
                    // above 180.
                    Assert.True(dst[51, 10].R > 180);
                }
            }
        }
    }
}
