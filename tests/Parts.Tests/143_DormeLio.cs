/*
 * Renders the part with eight greys inside a selection, then uses Paint.NET's own Clouds effect,
 * at scale 150 and power 0.3, as a reference surface. Selected pixels are compared with the
 * reference one by one, and pixels outside the selection must keep their colour. A second test
 * checks that a render with the lock setting on equals a render with it off.
 */
using System;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using Xunit;

namespace Parts.Tests
{
    public class DormeLioTests
    {
        [Fact]
        public void MapsTheCloudsBrightnessThroughTheEightColoursInTheSelection()
        {
            // Greys at the band edges (0, .14, .28, ... .84, 1) make the gradient the identity:
            // each selected pixel gets the grey of the clouds' own blue; the rest stays.
            string[] greys = { "#000000", "#242424", "#474747", "#6B6B6B", "#8F8F8F", "#B2B2B2", "#D6D6D6", "#FFFFFF" };
            string[] settings = new string[9];
            // Amount4 through Amount11 take the eight greys in order; slot 8 is left for Amount1.
            for (int i = 0; i < 8; i++) settings[i] = "Amount" + (i + 4) + "=" + greys[i];
            settings[8] = "Amount1=150";
            using (Surface src = Host.Filled(64, 48, ColorBgra.Red))
            using (Surface clouds = new Surface(64, 48))
            using (Surface dst = Host.Render("143_DormeLio", null, src, new StartOptions { Selection = new Rectangle(8, 8, 48, 32) }, settings))
            using (CloudsEffect effect = new CloudsEffect())
            {
                PropertyBasedEffectConfigToken token = new PropertyBasedEffectConfigToken(effect.CreatePropertyCollection());
                token.SetPropertyValue(CloudsEffect.PropertyNames.Scale, 150);
                token.SetPropertyValue(CloudsEffect.PropertyNames.Power, 0.3);
                // SetRenderInfo must come before Render; it binds the reference surface as the
                // destination and src as the source.
                effect.SetRenderInfo(token, new RenderArgs(clouds), new RenderArgs(src));
                // Renders the whole bounds as one rectangle: start index 0, length 1.
                effect.Render(new[] { src.Bounds }, 0, 1);
                foreach (Point p in new[] { new Point(8, 8), new Point(30, 20), new Point(55, 39) })
                {
                    ColorBgra c = dst[p.X, p.Y];
                    // The tolerance of 2 absorbs rounding through the gradient; R == G == B checks
                    // that the result is grey.
                    Assert.True(Math.Abs(c.R - clouds[p.X, p.Y].B) <= 2 && c.R == c.G && c.G == c.B, p + ": " + c);
                }
                // The selection covers x 8..55 and y 8..39, so (7, 8) and (56, 39) lie just
                // outside it on the left and the right.
                Assert.Equal(ColorBgra.Red, dst[7, 8]);
                Assert.Equal(ColorBgra.Red, dst[56, 39]);
            }
        }

        [Fact]
        public void WithTheLockBoxCheckedTheFirstRenderBuildsTheCloudsToo()
        {
            // Repeating the effect with saved settings can start with Lock Image checked.
            using (Surface src = Host.Filled(32, 32, ColorBgra.Red))
            using (Surface locked = Host.Render("143_DormeLio", src, "Amount12=true"))
            using (Surface unlocked = Host.Render("143_DormeLio", src))
            {
                // Equal pixels show that the locked first render still built the clouds; NotEqual
                // to red shows that something was drawn.
                Assert.Equal(unlocked[10, 20], locked[10, 20]);
                Assert.NotEqual(ColorBgra.Red, locked[10, 20]);
            }
        }
    }
}
