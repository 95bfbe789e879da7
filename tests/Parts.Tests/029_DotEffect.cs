using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class DotEffectTests
    {
        [Fact]
        public void DithersIntoTheDarkAndLightColoursByTone()
        {
            // Black is always below the random threshold and takes the dark colour (primary),
            // white never is and takes the light one; "darken only" leaves white as it was.
            using (Surface src = Host.Filled(8, 8, ColorBgra.Black))
            {
                for (int y = 0; y < 8; y++) for (int x = 4; x < 8; x++) src[x, y] = ColorBgra.White;
                StartOptions colours = new StartOptions { PrimaryColor = ColorBgra.Blue, SecondaryColor = ColorBgra.Yellow };
                using (Surface dst = Host.Render("029_DotEffect", null, src, colours))
                {
                    Assert.Equal(ColorBgra.Blue, dst[1, 3]);
                    Assert.Equal(ColorBgra.Yellow, dst[6, 3]);
                }
                using (Surface dst = Host.Render("029_DotEffect", src, "Amount2=#FFFF00", "Amount3=Amount3Option3"))
                {
                    Assert.Equal(ColorBgra.White, dst[6, 3]);
                }
            }
        }

        [Fact]
        public void RendersTheSamePatternForTheSameSeedAndAnotherAfterReseed()
        {
            // Two renders of one effect with the same settings give the same dots; Reseed
            // changes them.
            using (Surface src = Host.Filled(40, 40, ColorBgra.Gray))
            using (Effect effect = Start.CreateEffect("029_DotEffect"))
            using (Surface first = Start.RenderEffect(effect, src, new StartOptions()))
            using (Surface again = Start.RenderEffect(effect, src, new StartOptions()))
            using (Surface reseeded = Start.RenderEffect(effect, src, Reseed()))
            {
                Assert.True(Host.Same(first, again));
                Assert.False(Host.Same(first, reseeded));
            }
        }

        private static StartOptions Reseed()
        {
            StartOptions options = new StartOptions();
            options.Values.Add(new KeyValuePair<string, string>("Amount6", "1"));
            return options;
        }
    }
}
