/*
 * Drives the 011_BatchProcessAutomater part through its configuration window on an STA thread.
 * RunBatch fills the input folder, file filter, output folder and script fields, clicks run, and
 * closes any MainForm windows left open. The test runs a two-step script over three PNGs and again
 * over an empty folder, then checks the names, format and colour of what is written.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class BatchProcessAutomaterTests
    {
        private static void RunBatch(string input, string output, string filter, string script)
        {
            Assembly program = Start.LoadPart("011_BatchProcessAutomater");
            Start.RunOnStaThread(() =>
            {
                // nonPublic true lets Activator use a non-public parameterless constructor of
                // BatchConfig.
                using (Form window = (Form)Activator.CreateInstance(program.GetType("BatchProcessAutomater.BatchConfig"), true))
                {
                    window.Show();
                    // Controls are looked up by their Name in the form's own collection; a missing
                    // name gives null and the assignment throws.
                    window.Controls["Inputfolder"].Text = input;
                    window.Controls["Filefilter"].Text = filter;
                    window.Controls["Outputfolder"].Text = output;
                    window.Controls["Script"].Text = script;
                    ((Button)window.Controls["runButton"]).PerformClick();
                    // ToArray copies the matching forms first, because closing a form removes it
                    // from Application.OpenForms while that collection would still be enumerated.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Name == "MainForm").ToArray()) form.Close();
                }
                return 0;
            });
        }

        private static string NewFolder(string root, string name)
        {
            return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
        }

        [Fact]
        public void RunsTheScriptOnEachMatchingImageAndWritesJpegsUnderTheSameNames()
        {
            // Two effects from the parts: the selection's average colour, then saturation 0.
            // Red and blue halves average to purple, which the second step turns grey.
            Start.LoadPart("009_AverageSelectionColorEffect");
            Start.LoadPart("010_BasicPhotoAdjustmentsEffect");
            string root = Path.Combine(Path.GetTempPath(), "batch-" + Guid.NewGuid().ToString("N"));
            string input = NewFolder(root, "in"), output = NewFolder(root, "out"), empty = NewFolder(root, "empty");
            string script = Path.Combine(root, "script.sls");
            // After a # line, the script names one effect per line: the first by class name alone,
            // the second with its namespace and the setting Amount9=0 after a space.
            File.WriteAllText(script, "# average, then grey\nAverageSelectionColorEffectPlugin\nBasicPhotoAdjustmentsEffect.BasicPhotoAdjustmentsEffectPlugin Amount9=0\n");
            foreach (string name in new[] { "a.png", "b.png", "c.png" })
            {
                using (Surface s = Host.Filled(20, 10, ColorBgra.Red))
                {
                    s.Clear(new Rectangle(10, 0, 10, 10), ColorBgra.Blue);
                    Start.SaveImage(s, Path.Combine(input, name));
                }
            }
            // notes.txt does not match *.png, so it must not reach the output folder.
            File.WriteAllText(Path.Combine(input, "notes.txt"), "not an image");

            RunBatch(input, output, "*.png", script);
            RunBatch(empty, NewFolder(root, "out2"), "*.png", script);

            // The outputs keep the input names, .png included, though the check below expects JPEG
            // data in them.
            Assert.Equal(new[] { "a.png", "b.png", "c.png" }, Directory.GetFiles(output).Select(Path.GetFileName).OrderBy(n => n));
            Assert.Empty(Directory.GetFiles(Path.Combine(root, "out2")));
            using (Image image = Image.FromFile(Path.Combine(output, "b.png")))
            using (Bitmap bitmap = new Bitmap(image))
            {
                Assert.Equal(ImageFormat(image), System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                Color left = bitmap.GetPixel(2, 5), right = bitmap.GetPixel(17, 5);
                // Each channel pair may differ by up to 3 to allow for JPEG loss; the left and
                // right halves match because the average filled the whole image.
                Assert.InRange(left.R - left.G, -3, 3);
                Assert.InRange(left.B - left.G, -3, 3);
                Assert.InRange(left.G - right.G, -3, 3);
            }
            Directory.Delete(root, true);
        }

        private static Guid ImageFormat(Image image)
        {
            return image.RawFormat.Guid;
        }
    }
}
