using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class WelveRenTests
    {
        private const string Part = "145_WelveRen";

        [Fact]
        public void DialogsTokenDrawsTheAttractorItsPreviewComputed()
        {
            // OK hands back a token that computes nothing: the effect draws the hit counts its
            // preview (started when the dialog is shown) left, in the Fire colours on black.
            using (Surface src = Host.Filled(60, 40, ColorBgra.White))
            using (Surface dst = Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }, "Density=2"))
            {
                int hit = 0;
                for (int y = 0; y < 40; y++)
                {
                    for (int x = 0; x < 60; x++)
                    {
                        ColorBgra c = dst[x, y];
                        Assert.True(c.B == 0 && c.A == 255, "at " + x + "," + y + ": " + c);
                        if (c.R > 0) hit++;
                    }
                }
                Assert.InRange(hit, 100, 2000);
            }
        }

        [Fact]
        public void AutoRedoAsksForARedoOnlyWhenTooFewPixelsAreDense()
        {
            // Amounts of 0.5 zero every coefficient: the attractor is one fixed point.
            Assert.Equal("NoJoy", Run(0.5, true));
            Assert.Equal("100", Run(0.5, false));
            Assert.Equal("100", Run(-1, true));
        }

        /// <summary>Renders one million steps with the amounts (or the defaults) and returns what the effect last told the dialog.</summary>
        private static string Run(double amount, bool autoRedo)
        {
            using (Surface src = Host.Filled(40, 30, ColorBgra.White))
            using (Surface dst = src.Clone())
            using (Effect effect = Start.CreateEffect(Part))
            {
                PdnRegion selection = new PdnRegion(src.Bounds);
                effect.EnvironmentParameters = new EffectEnvironmentParameters(ColorBgra.Black, ColorBgra.White, 2, selection, src);
                EffectConfigToken token = Start.CreateToken(effect, src, selection, new StartOptions());
                Start.SetMember(token, "Density", "1");
                Start.SetMember(token, "AutoRedo", autoRedo.ToString());
                if (amount >= 0) token.GetType().GetProperty("Amount").SetValue(token, Enumerable.Repeat(amount, 9).ToArray(), null);
                Start.Render(effect, token, src, dst, selection);
                return (string)effect.GetType().Assembly.GetType("WelveRen.passClass").GetProperty("ThisTag").GetValue(null, null);
            }
        }
    }
}
