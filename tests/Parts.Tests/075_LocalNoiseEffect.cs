using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class LocalNoiseEffectTests
    {
        [Fact]
        public void AtFullStrengthEachPixelTakesTheColourOfANeighbourWithinTheRadius()
        {
            // A red column at x = 10 on white, radius 1: only the column and its two neighbours
            // can change, and only to red or white.
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            {
                src.Clear(new Rectangle(10, 0, 1, 20), ColorBgra.Red);
                using (Surface dst = Host.Render("075_LocalNoiseEffect", src, "Amount1=1", "Amount2=100", "Amount3=100"))
                {
                    bool nearChanged = false;
                    for (int y = 0; y < 20; y++)
                    {
                        for (int x = 0; x < 20; x++)
                        {
                            Assert.True(dst[x, y] == ColorBgra.Red || dst[x, y] == ColorBgra.White);
                            if (x < 9 || x > 11) Assert.Equal(ColorBgra.White, dst[x, y]);
                            nearChanged |= dst[x, y] != src[x, y];
                        }
                    }
                    Assert.True(nearChanged);
                }
            }
        }

        [Fact]
        public void TheFinalRenderRepeatsThePreview()
        {
            // One effect instance renders the preview and then the final image with the same seed.
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            using (Effect effect = Start.CreateEffect("075_LocalNoiseEffect"))
            {
                src.Clear(new Rectangle(10, 0, 1, 20), ColorBgra.Red);
                using (Surface a = Start.RenderEffect(effect, src, new StartOptions()))
                using (Surface b = Start.RenderEffect(effect, src, new StartOptions()))
                {
                    for (int y = 0; y < 20; y++) for (int x = 0; x < 20; x++) Assert.Equal(a[x, y], b[x, y]);
                }
            }
        }

        [Fact]
        public void WithinRadiusAndSelectionSamplesOnlyTheSelection()
        {
            // Red left of x = 10, the selection is the white right half: sampling within the radius
            // reaches the red, sampling within radius and selection never does.
            StartOptions within = new StartOptions { Selection = new Rectangle(10, 0, 10, 20) };
            StartOptions inSelection = new StartOptions { Selection = new Rectangle(10, 0, 10, 20) };
            using (Surface src = Host.Filled(20, 20, ColorBgra.White))
            {
                src.Clear(new Rectangle(0, 0, 10, 20), ColorBgra.Red);
                using (Surface a = Host.Render("075_LocalNoiseEffect", null, src, within, "Amount1=3", "Amount2=100", "Amount3=100", "Amount5=5"))
                using (Surface b = Host.Render("075_LocalNoiseEffect", null, src, inSelection, "Amount1=3", "Amount2=100", "Amount3=100", "Amount5=5", "Amount4=Amount4Option2"))
                {
                    bool reachedRed = false;
                    for (int y = 0; y < 20; y++)
                    {
                        reachedRed |= a[10, y] != ColorBgra.White;
                        Assert.Equal(ColorBgra.White, b[10, y]);
                    }
                    Assert.True(reachedRed);
                }
            }
        }
    }
}
