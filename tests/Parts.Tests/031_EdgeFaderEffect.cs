using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class EdgeFaderEffectTests
    {
        [Fact]
        public void FadesAlphaLinearlyOverTheFadeWidthFromTheSelectionEdges()
        {
            // Fade 10 over the selection (10, 10, 30, 30) of an opaque image: 3 pixels from the
            // left edge gives 3 * 255 / 10 = 76, the last row (1 from the bottom) 25; the middle
            // stays opaque and the pixels outside the selection are untouched.
            using (Surface src = Host.Filled(50, 50, ColorBgra.Gray))
            using (Surface dst = Host.Render("031_EdgeFaderEffect", null, src, new StartOptions { Selection = new Rectangle(10, 10, 30, 30) }, "Amount1=10"))
            {
                Assert.Equal(76, dst[13, 25].A);
                Assert.Equal(25, dst[25, 38].A);
                Assert.Equal(255, dst[25, 25].A);
                Assert.Equal(ColorBgra.Gray, dst[5, 5]);
            }
        }

        [Fact]
        public void ScalesEachPixelsOwnAlphaByTheFade()
        {
            // A gray square (5..14) on transparent, with a half-transparent middle: the middle,
            // beyond the fade of 4, keeps its 128, and a transparent pixel just below the square
            // stays transparent.
            using (Surface src = Host.Filled(20, 20, ColorBgra.TransparentBlack))
            {
                for (int y = 5; y < 15; y++) for (int x = 5; x < 15; x++) src[x, y] = ColorBgra.Gray;
                src[10, 10] = ColorBgra.Gray.NewAlpha(128);
                using (Surface dst = Host.Render("031_EdgeFaderEffect", src, "Amount1=4"))
                {
                    Assert.Equal(128, dst[10, 10].A);
                    Assert.Equal(0, dst[10, 16].A);
                }
            }
        }

        [Fact]
        public void GivesTheSameFadeHoweverTheSelectionIsSplit()
        {
            // The start's horizontal bands against four quadrant tiles, on an opaque square
            // inside a transparent border.
            Rectangle selection = new Rectangle(2, 3, 36, 30);
            using (Surface src = Host.Filled(40, 36, ColorBgra.TransparentBlack))
            using (Effect effect = Start.CreateEffect("031_EdgeFaderEffect"))
            {
                for (int y = 8; y < 28; y++) for (int x = 6; x < 30; x++) src[x, y] = ColorBgra.Gray;
                using (Surface banded = Start.RenderEffect(effect, src, new StartOptions { Selection = selection }))
                using (Surface tiled = src.Clone())
                using (RenderArgs dstArgs = new RenderArgs(tiled))
                using (RenderArgs srcArgs = new RenderArgs(src))
                {
                    EffectConfigToken token = new PropertyBasedEffectConfigToken(((PropertyBasedEffect)effect).CreatePropertyCollection());
                    Rectangle[] tiles =
                    {
                        new Rectangle(2, 3, 18, 15), new Rectangle(20, 3, 18, 15),
                        new Rectangle(2, 18, 18, 15), new Rectangle(20, 18, 18, 15),
                    };
                    effect.SetRenderInfo(token, dstArgs, srcArgs);
                    effect.Render(token, dstArgs, srcArgs, tiles, 0, tiles.Length);
                    for (int y = 0; y < 36; y++) for (int x = 0; x < 40; x++) Assert.Equal(banded[x, y], tiled[x, y]);
                }
            }
        }
    }
}
