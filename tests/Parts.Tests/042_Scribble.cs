/*
 * Tests the Scribble part through its token settings. They cover dialog rendering of the
 * background, stroke direction by tone angle, tone frequency keeping strokes in dark areas, and a
 * round trip of the token through XmlSerializer. Stroke direction is measured with Differences,
 * which sums red-channel changes between neighbours at a given offset. Strokes along the rows show
 * small horizontal and large vertical sums. Concat joins the shared settings with the per-case
 * ones.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using PaintDotNet.Effects;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ScribbleTests
    {
        private const string Part = "042_Scribble";

        /// <summary>
        /// Each test in this class goes through this wrapper, so the part name and the null second
        /// argument are fixed in one place.
        /// </summary>
        private static Surface Render(Surface src, StartOptions options, params string[] settings)
        {
            return Host.Render(Part, null, src, options, settings);
        }

        [Fact]
        public void DialogOkRendersTheBackgroundOfItsTokenOverTheSelection()
        {
            using (Surface src = Host.Filled(20, 20, ColorBgra.Red))
            using (Surface dst = Render(src, new StartOptions { Dialog = true, Accept = true, Selection = new System.Drawing.Rectangle(5, 5, 10, 10) },
                "Repititions=0", "BackgroundColour=BBeige"))
            {
                // With zero repetitions no strokes are drawn, so the selection shows only the
                // beige background (R 245, G 245, B 220); pixels outside the selection keep the
                // red source.
                Assert.Equal(ColorBgra.FromBgr(220, 245, 245), dst[7, 7]);
                Assert.Equal(ColorBgra.Red, dst[2, 2]);
            }
        }

        [Fact]
        public void StrokesRunAtTheAngleOfTheirTone()
        {
            // Crisp black strokes on white over a mid-grey source: at 0 degrees they lie along the
            // rows, so neighbours across rows differ more than neighbours along them; at 90 the reverse.
            using (Surface src = Host.Filled(60, 60, ColorBgra.Gray))
            {
                // A blur ratio of 1 with black on white keeps the strokes crisp, so the red
                // differences come mostly from stroke edges.
                string[] common = { "BackgroundColour=BWhite", "ForegroundColour=FBlack", "BlurRatio=1" };
                using (Surface across = Render(src, new StartOptions(), Concat(common, "AngleLite=0", "AngleDark=0")))
                using (Surface up = Render(src, new StartOptions(), Concat(common, "AngleLite=90", "AngleDark=90")))
                {
                    // The factor of two asks for a clear dominance of one direction, not just a
                    // slight one.
                    Assert.True(Differences(across, 1, 0) * 2 < Differences(across, 0, 1));
                    Assert.True(Differences(up, 0, 1) * 2 < Differences(up, 1, 0));
                }
            }
        }

        [Fact]
        public void FrequencyByToneKeepsTheStrokesInTheDarkTones()
        {
            // Black left half, white right half; at -1 no stroke starts in the light half, and a
            // stroke (20 pixels, centred) reaches at most 10 pixels into it.
            using (Surface src = Host.Filled(80, 40, ColorBgra.White))
            {
                // Only x 0..39 is black, so with ToneFreq -1 strokes may start there but not in x
                // 40..79.
                src.Clear(new System.Drawing.Rectangle(0, 0, 40, 40), ColorBgra.Black);
                using (Surface dst = Render(src, new StartOptions(), "BackgroundColour=BWhite", "ForegroundColour=FBlack", "ToneFreq=-1"))
                {
                    for (int y = 0; y < 40; y++)
                    {
                        // Columns 40..50 are skipped because a 20-pixel stroke centred at x 39 can
                        // reach x 49 and its edge may touch x 50.
                        for (int x = 51; x < 80; x++) Assert.Equal(ColorBgra.White, dst[x, y]);
                    }
                    // At least one stroke must have been drawn, or the white check above would
                    // pass on an empty result.
                    Assert.True(Differences(dst, 1, 0) > 0);
                }
            }
        }

        [Fact]
        public void TheTokenSurvivesTheXmlPresetFormat()
        {
            // The dialog saves and loads its token as XML presets.
            StartOptions options = new StartOptions();
            // The settings mix a named preset, an enum, fractional doubles, an integer and a seed,
            // so each kind of property is serialized at least once.
            foreach (string setting in new[] { "Preset=PenCH", "ForegroundColour=FBlack", "Repititions=12.5", "ToneFreq=-0.85", "ToneBands=7", "TonePriority=DarkOverLight", "RandomSeed=42" })
            {
                // Each setting is split at '=' into key and value, and the pairs are stored in the
                // order the part should apply them.
                options.Values.Add(new KeyValuePair<string, string>(setting.Split('=')[0], setting.Split('=')[1]));
            }
            using (Effect effect = Start.CreateEffect(Part))
            using (Surface src = Host.Filled(4, 4, ColorBgra.White))
            {
                // Without Dialog the token is built straight from the option values.
                EffectConfigToken token = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), options);
                XmlSerializer serializer = new XmlSerializer(token.GetType());
                StringWriter xml = new StringWriter();
                serializer.Serialize(xml, token);
                // The XML text is deserialized into a fresh object of the same runtime type, as a
                // saved preset would be loaded.
                object back = serializer.Deserialize(new StringReader(xml.ToString()));
                foreach (KeyValuePair<string, string> setting in options.Values)
                {
                    // Each property is formatted with the invariant culture, so "12.5" and "-0.85"
                    // compare exactly whatever the machine's locale is.
                    Assert.Equal(setting.Value, Convert.ToString(back.GetType().GetProperty(setting.Key).GetValue(back, null), System.Globalization.CultureInfo.InvariantCulture));
                }
            }
        }

        private static string[] Concat(string[] a, params string[] b)
        {
            // A new array is built, so the shared common settings stay unchanged between the two
            // renders.
            string[] all = new string[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }

        /// <summary>The summed red differences between each pixel and its neighbour (dx, dy) away.</summary>
        private static long Differences(Surface s, int dx, int dy)
        {
            long sum = 0;
            // The loops stop where the neighbour at (dx, dy) would fall outside the surface; both
            // offsets are expected to be 0 or 1.
            for (int y = 0; y + dy < s.Height; y++)
            {
                // Only red is compared, which is enough for strokes that are black or white.
                for (int x = 0; x + dx < s.Width; x++) sum += Math.Abs(s[x, y].R - s[x + dx, y + dy].R);
            }
            return sum;
        }

        [Fact]
        public void DialogKeepsATwoDecimalCrossHatch()
        {
            StartOptions options = new StartOptions { Dialog = true, Accept = true };
            // The dialog must carry 0.57 through to its token unrounded; the check allows 6
            // decimal places of error.
            options.Values.Add(new KeyValuePair<string, string>("CrossHatch", "0.57"));
            using (Effect effect = Start.CreateEffect(Part))
            using (Surface src = Host.Filled(4, 4, ColorBgra.White))
            {
                EffectConfigToken token = Start.CreateToken(effect, src, new PdnRegion(src.Bounds), options);
                Assert.Equal(0.57, (double)token.GetType().GetProperty("CrossHatch").GetValue(token, null), 6);
            }
        }
    }
}
