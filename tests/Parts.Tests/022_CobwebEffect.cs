using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class CobwebEffectTests
    {
        [Fact]
        public void DrawsForegroundStrokesOverTheBackgroundInsideTheSelection()
        {
            // White strokes on black over the selection (10, 10, 40, 40) of a gradient: strokes
            // keep two pixels inside the selection, so its edge stays black, the pixels outside
            // keep the source, and every pixel inside is black or a grey of the strokes.
            using (Surface src = new Surface(60, 60))
            {
                for (int y = 0; y < 60; y++) for (int x = 0; x < 60; x++) src[x, y] = ColorBgra.FromBgr((byte)(x * 4), (byte)(y * 4), 100);
                using (Surface dst = Host.Render("022_CobwebEffect", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(10, 10, 40, 40) },
                    "Back=BBlack", "Fore=FWhite", "Reps=5"))
                {
                    int stroked = 0;
                    for (int y = 10; y < 50; y++)
                    {
                        for (int x = 10; x < 50; x++)
                        {
                            ColorBgra c = dst[x, y];
                            Assert.True(c.R == c.G && c.G == c.B && c.A == 255);
                            if (c.R > 0) stroked++;
                        }
                    }
                    Assert.True(stroked > 100);
                    Assert.Equal(ColorBgra.Black, dst[10, 30]);
                    Assert.Equal(ColorBgra.Black, dst[30, 49]);
                    Assert.Equal(src[5, 30], dst[5, 30]);
                }
            }
        }

        [Fact]
        public void RendersASelectionOnePixelWide()
        {
            using (Surface src = Host.Filled(10, 100, ColorBgra.Gray))
            using (Surface dst = Host.Render("022_CobwebEffect", null, src, new StartOptions { Selection = new System.Drawing.Rectangle(5, 0, 1, 100) }))
            {
                Assert.Equal(ColorBgra.Gray, dst[5, 50]);
            }
        }
    }
}
