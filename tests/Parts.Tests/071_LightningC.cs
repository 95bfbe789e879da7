using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class LightningCTests
    {
        [Fact]
        public void StreaksWhereTheCloudsMatchTheSourceGradient()
        {
            // With the source as the gradient and the source being the very clouds the effect
            // renders (scale 128, roughness 0.36, seed 0), the difference is 0 everywhere, which the
            // tints map to (252, 247, 253); a pixel 100 levels off clamps to black.
            StartOptions options = new StartOptions();
            options.Values.Add(new KeyValuePair<string, string>("Scale", "128"));
            options.Values.Add(new KeyValuePair<string, string>("Power", "0.36"));
            using (Surface black = Host.Filled(40, 30, ColorBgra.Black))
            using (Effect clouds = new CloudsEffect())
            using (Surface src = Start.RenderEffect(clouds, black, options))
            {
                ColorBgra c = src[5, 5];
                src[5, 5] = ColorBgra.FromBgr((byte)(c.B ^ 100), (byte)(c.G ^ 100), (byte)(c.R ^ 100));
                using (Surface dst = Host.Render("071_LightningC", src, "Amount16=true"))
                {
                    Assert.Equal(ColorBgra.FromBgra(253, 247, 252, 255), dst[20, 20]);
                    Assert.Equal(ColorBgra.Black, dst[5, 5]);
                }
            }
        }

        [Fact]
        public void ShowGradientDrawsTheLinearGradientBandAcrossTheCentre()
        {
            // At width 10% of 200 the band runs from x = 89 (black) to 111 (white); outside it the
            // gradient surface is empty.
            using (Surface src = Host.Filled(200, 150, ColorBgra.Black))
            using (Surface dst = Host.Render("071_LightningC", src, "Amount14=true"))
            {
                Assert.Equal(0, dst[5, 75].A);
                Assert.Equal(255, dst[100, 75].A);
                Assert.True(dst[90, 75].R < dst[100, 75].R && dst[100, 75].R < dst[110, 75].R);
            }
        }
    }
}
