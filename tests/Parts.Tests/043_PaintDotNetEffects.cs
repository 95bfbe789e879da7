/*
 * Tests that the part paints a primary-colour dot at the selection's centre and copies the source
 * everywhere else. The dot is a 2x2 block when the sides are even and one pixel when they are odd.
 * The second test drives the Effect directly, with its own RenderArgs and environment, over a
 * destination prefilled with black.
 */
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class DotAtCenterTests
    {
        [Fact]
        public void DrawsAPrimaryDotOfOneToFourPixelsAtTheSelectionsCentre()
        {
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            {
                // Even sides (10x6 at 2,2): the 2x2 block around (7,5).
                StartOptions even = new StartOptions { PrimaryColor = ColorBgra.Red, Selection = new Rectangle(2, 2, 10, 6) };
                // 10x6 at (2, 2): the centre falls between pixels at (7, 5), so the block covers x
                // 6..7 and y 4..5.
                using (Surface dst = Host.Render("043_PaintDotNetEffects", null, src, even))
                {
                    Assert.Equal(ColorBgra.Red, dst[7, 5]);
                    Assert.Equal(ColorBgra.Red, dst[6, 4]);
                    Assert.Equal(ColorBgra.White, dst[8, 5]);
                }
                // Odd sides (9x5 at 2,2): one pixel.
                StartOptions odd = new StartOptions { PrimaryColor = ColorBgra.Red, Selection = new Rectangle(2, 2, 9, 5) };
                // 9x5 at (2, 2): the centre is the single pixel at (2 + 4, 2 + 2) = (6, 4).
                using (Surface dst = Host.Render("043_PaintDotNetEffects", null, src, odd))
                {
                    Assert.Equal(ColorBgra.Red, dst[6, 4]);
                    Assert.Equal(ColorBgra.White, dst[5, 4]);
                    Assert.Equal(ColorBgra.White, dst[6, 3]);
                }
            }
        }

        [Fact]
        public void CopiesTheSourceAroundTheDot()
        {
            // The host's destination may hold anything (here black) before the render.
            using (Surface src = Host.Filled(6, 6, ColorBgra.White))
            using (Surface dst = Host.Filled(6, 6, ColorBgra.Black))
            using (RenderArgs dstArgs = new RenderArgs(dst))
            using (RenderArgs srcArgs = new RenderArgs(src))
            using (Effect effect = Start.CreateEffect("043_PaintDotNetEffects"))
            {
                // The environment gives red as primary, white as secondary, brush width 2, and the
                // whole surface as the selection.
                effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Red, ColorBgra.White, 2, new PdnRegion(src.Bounds), src);
                // One region covering all bounds, rendered as its only slice (start 0, length 1).
                effect.Render(null, dstArgs, srcArgs, new[] { src.Bounds }, 0, 1);
                // The 6x6 centre block is x 2..3 and y 2..3, so (3, 3) is red, while (0, 0) must
                // hold the white source, not the black fill.
                Assert.Equal(ColorBgra.Red, dst[3, 3]);
                Assert.Equal(ColorBgra.White, dst[0, 0]);
            }
        }
    }
}
