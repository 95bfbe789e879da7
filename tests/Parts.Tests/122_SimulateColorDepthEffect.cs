/*
 * Tests the colour-depth part both in this process and in a separate mono process. The in-process
 * tests render a grey fill and read single pixels. One reads the part's private SrcClone working
 * surface through reflection, and another captures Console.Error while the dialog is accepted. The
 * process tests point HOME at a temporary folder and write pattern files into the folder
 * DitherFolder finds there. They save an input PNG, run the start assembly under mono with the
 * part name and both paths, then load the output and check its pixels.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

namespace Parts.Tests
{
    public class SimulateColorDepthTests
    {
        private const string Part = "122_SimulateColorDepthEffect";
        private static readonly ColorBgra Grey = ColorBgra.FromBgra(100, 100, 100, 255);

        [Fact]
        public void FloydSteinbergCarriesEachPixelsErrorToTheNextInOneBitGrey()
        {
            // Grey 100 (sum 300 < 384) turns black and passes 7/16 of 100 right: 143 turns white.
            // Overall about 100 / 255 of the pixels end white.
            using (Surface src = Host.Filled(32, 32, Grey))
            using (Surface dst = Host.Render(Part, src))
            {
                Assert.Equal(ColorBgra.Black, dst[0, 0]);
                Assert.Equal(ColorBgra.White, dst[1, 0]);
                int white = 0;
                for (int y = 0; y < 32; y++)
                {
                    for (int x = 0; x < 32; x++) if (dst[x, y] == ColorBgra.White) white++;
                }
                // The bounds are 30 % and 48 % of 1024 pixels, 307 to 491 in integer arithmetic.
                // They bracket the expected 100 / 255, about 39 %.
                Assert.InRange(white, 32 * 32 * 30 / 100, 32 * 32 * 48 / 100);
            }
        }

        [Fact]
        public void ErrorDiffusionLeavesPixelsOutsideTheSelectionAlone()
        {
            // Pixel (3, 0) passes 7/16 of its error right; (4, 0) lies outside the selection, so
            // the part's working copy keeps it as it was.
            using (Surface src = Host.Filled(8, 4, Grey))
            using (Effect effect = Start.CreateEffect(Part))
            using (Surface dst = Start.RenderEffect(effect, src, new StartOptions { Selection = new Rectangle(0, 0, 4, 4) }))
            {
                // SrcClone is a non-public instance field read after the render, so it holds what
                // the diffusion left behind. If the part has no such field, GetField returns null
                // and the GetValue call throws.
                Surface work = (Surface)effect.GetType().GetField("SrcClone", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(effect);
                Assert.Equal(Grey, work[4, 0]);
            }
        }

        [Fact]
        public void AUserPatternWithADivisorAndNoTypeLoadsAsOrdered()
        {
            // The start runs with a home folder of its own holding one pattern, thresholds 1 and 2
            // over divisor 3 (MONO_IOMAP maps the part's backslashed path). Grey 128 in 1-bit grey
            // lies at step 1 of 2: white under threshold 1 (even columns), black under 2 (odd).
            string home = Path.Combine(Path.GetTempPath(), "scd-home");
            // The folder path is worked out before anything is created. Creating the folder also
            // creates home, which the finally block deletes with everything under it.
            string folder = DitherFolder(home);
            string input = Path.Combine(Path.GetTempPath(), "scd-in.png"), output = Path.Combine(Path.GetTempPath(), "scd-out.png");
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "pair.xml"), "<pattern><row><mult>1</mult><mult>2</mult></row><divisor>3</divisor><display>Pair</display></pattern>");
                // The surface is needed only to write the input PNG, so it is disposed as soon as
                // the image is saved.
                using (Surface src = Host.Filled(4, 2, ColorBgra.FromBgra(128, 128, 128, 255))) Start.SaveImage(src, input);
                // The arguments are the start assembly's path, the part name and the input and
                // output paths, each path quoted. UseShellExecute must be false for
                // EnvironmentVariables to take effect.
                ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Start).Assembly.Location + "\" " + Part + " \"" + input + "\" \"" + output + "\"") { UseShellExecute = false };
                // HOME is changed only for the child process, so the part reads its patterns from
                // the temporary folder.
                info.EnvironmentVariables["HOME"] = home;
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process start = Process.Start(info))
                {
                    start.WaitForExit();
                    // Exit code 0 is the start's success signal, so the output file can then be
                    // loaded.
                    Assert.Equal(0, start.ExitCode);
                }
                using (Surface dst = Start.LoadImage(output))
                {
                    // Even column 2 turns white and odd column 3 turns black, which shows the two
                    // thresholds alternating across the row.
                    Assert.Equal(ColorBgra.White, dst[2, 1]);
                    Assert.Equal(ColorBgra.Black, dst[3, 1]);
                }
            }
            finally
            {
                Directory.Delete(home, true);
            }
        }

        /// <summary>The dither folder the part reads under the home folder: the path its ThresholdMaps.Load holds.</summary>
        private static string DitherFolder(string home)
        {
            // Loads the part's assembly and takes the public Load method of its ThresholdMaps
            // type. The folder name then comes from the part itself and is not repeated here.
            MethodInfo load = Start.LoadPart(Part).GetType("SimulateColorDepthEffect.ThresholdMaps").GetMethod("Load");
            byte[] il = load.GetMethodBody().GetILAsByteArray();
            // Stopping at i + 4 < Length keeps the four token bytes after the opcode byte inside
            // the array.
            for (int i = 0; i + 4 < il.Length; i++)
            {
                // ldstr with a user-string token
                if (il[i] != 0x72 || il[i + 4] != 0x70) continue;
                // BitConverter reads the four bytes after the opcode as the token, and the part's
                // module resolves it to the string literal.
                string path = load.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
                // The first literal ending in "dither" is used. Its backslashes become forward
                // slashes, and it is appended straight onto home rather than joined with
                // Path.Combine.
                if (path.EndsWith("dither")) return home + path.Replace('\\', '/');
            }
            // Throws when no literal matches, so the calling test fails before it creates any
            // folder or file.
            throw new InvalidOperationException("no dither folder in ThresholdMaps.Load");
        }

        [Fact]
        public void DialogOkGivesTheDefaultTokenThatRenders()
        {
            // Filling the dialog from its token hands the previews only tokens they can render.
            TextWriter error = Console.Error;
            // Console.Error is redirected so that anything written while the dialog fills its
            // previews is captured.
            StringWriter previews = new StringWriter();
            Console.SetError(previews);
            try
            {
                using (Surface src = Host.Filled(8, 4, Grey))
                using (Surface dst = Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }))
                {
                    Assert.Equal(ColorBgra.Black, dst[0, 0]);
                    Assert.Equal(ColorBgra.White, dst[1, 0]);
                }
            }
            finally
            {
                // The original writer is put back in finally, so a failed assert cannot leave
                // later tests writing into this buffer.
                Console.SetError(error);
            }
            // An empty capture means no preview wrote anything to the error stream.
            Assert.Equal("", previews.ToString());
        }

        [Fact]
        public void AFolderOfOnlyUnusablePatternsFallsBackToTheBuiltInOnes()
        {
            // Two patterns with an empty row are both unusable; the start renders Floyd-Steinberg.
            string home = Path.Combine(Path.GetTempPath(), "scd-home2");
            string folder = DitherFolder(home);
            string input = Path.Combine(Path.GetTempPath(), "scd-in2.png"), output = Path.Combine(Path.GetTempPath(), "scd-out2.png");
            Directory.CreateDirectory(folder);
            try
            {
                // Each file holds one empty row and nothing else, so neither gives a usable
                // pattern.
                foreach (string name in new[] { "a.xml", "b.xml" }) File.WriteAllText(Path.Combine(folder, name), "<pattern><row/></pattern>");
                using (Surface src = Host.Filled(8, 4, Grey)) Start.SaveImage(src, input);
                ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + typeof(Start).Assembly.Location + "\" " + Part + " \"" + input + "\" \"" + output + "\"") { UseShellExecute = false };
                info.EnvironmentVariables["HOME"] = home;
                info.EnvironmentVariables["MONO_IOMAP"] = "all";
                using (Process start = Process.Start(info))
                {
                    // Waits at most 60 seconds and kills a child that is still running. HasExited
                    // is checked first because ExitCode cannot be read from a process that has not
                    // exited.
                    if (!start.WaitForExit(60000)) start.Kill();
                    Assert.True(start.HasExited && start.ExitCode == 0);
                }
                // White at (1, 0) matches the Floyd-Steinberg result of the first test, where (0,
                // 0) turns black and passes its error to the right.
                using (Surface dst = Start.LoadImage(output)) Assert.Equal(ColorBgra.White, dst[1, 0]);
            }
            finally
            {
                Directory.Delete(home, true);
                File.Delete(output);
            }
        }
    }
}
