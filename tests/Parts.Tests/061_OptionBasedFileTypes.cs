using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class OptionBasedFileTypesTests
    {
        // A 40x20 canvas: a red square on the left, a half-opaque blue disc on the right.
        private const string Shapes =
            "<svg xmlns='http://www.w3.org/2000/svg' width='40' height='20' viewBox='0 0 40 20'>" +
            "<rect id='square' x='0' y='0' width='10' height='20' fill='#ff0000'/>" +
            "<circle id='disc' cx='30' cy='10' r='6' fill='#0000ff' opacity='0.5'/></svg>";

        /// <summary>Writes the SVG, gzipped for .svgz.</summary>
        private static string Write(string name, string svg)
        {
            string path = Path.Combine(Path.GetTempPath(), name);
            byte[] bytes = Encoding.UTF8.GetBytes(svg);
            using (Stream file = File.Create(path))
            using (Stream output = path.EndsWith(".svgz") ? new GZipStream(file, CompressionMode.Compress) : file)
            {
                output.Write(bytes, 0, bytes.Length);
            }
            return path;
        }

        /// <summary>Sets the value of the dialog's option with the id (an enum value by its name).</summary>
        private static void Set(Form dialog, string id, object value)
        {
            Control option = Start.AllControls(dialog).First(c => (c.GetType().GetProperty("Id")?.GetValue(c) as string) == id);
            PropertyInfo property = option.GetType().GetProperty("Value");
            property.SetValue(option, property.PropertyType.IsEnum ? Enum.Parse(property.PropertyType, (string)value) : value);
        }

        /// <summary>
        /// Loads through the start with a main window; in the load dialog the layers, a white
        /// background and the dpi are chosen (over the choices the part remembers), then OK.
        /// </summary>
        private static Document Load(string path, string layers, double dpi = 90, Action<Form> edit = null)
        {
            FileType svg = Start.FindFileType(Start.GetFileTypes(Start.LoadPart("061_OptionBasedFileTypes")), path);
            return Start.RunWithMainForm(() =>
            {
                OwnDialog.WhenShown(dialog =>
                {
                    Set(dialog, "Layers", layers);
                    Set(dialog, "Background", "White");
                    Set(dialog, "Resolution", dpi);
                    if (edit != null) edit(dialog);
                    Start.PressOk(dialog);
                });
                return Start.LoadDocument(svg, path);
            });
        }

        [Fact]
        public void LoadsFlatOntoWhite()
        {
            using (Document doc = Load(Write("flat.svg", Shapes), "Flat"))
            using (Surface flat = new Surface(doc.Size))
            {
                doc.Flatten(flat);
                Assert.Equal(new[] { "SVG" }, doc.Layers.Select(l => l.Name));
                Assert.Equal(ColorBgra.Red, flat[5, 10]);
                Assert.Equal(ColorBgra.White, flat[20, 10]);
                ColorBgra disc = flat[30, 10];
                Assert.Equal(255, disc.B);
                Assert.InRange(disc.R, 126, 129);
            }
        }

        [Fact]
        public void LoadsGzippedWithOneLayerPerTopLevelElement()
        {
            using (Document doc = Load(Write("layers.svgz", Shapes), "TopLevelElements"))
            {
                Assert.Equal(new[] { "Viewport", "square", "disc" }, doc.Layers.Select(l => l.Name));
                BitmapLayer disc = (BitmapLayer)doc.Layers[2];
                Assert.Equal(127, disc.Opacity);
                Assert.Equal(ColorBgra.Blue, disc.Surface[30, 10]);
                Assert.Equal(0, disc.Surface[5, 10].A);
                Assert.Equal(ColorBgra.White, ((BitmapLayer)doc.Layers[0]).Surface[30, 10]);
            }
        }

        [Fact]
        public void DpiChosenInTheDialogSetsTheCanvasOfInches()
        {
            // 2in x 1in at 180 dpi is 360x180; without a viewBox the user units
            // (pixels at 90 dpi) are scaled along, so the 90 wide square covers 180 pixels.
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='2in' height='1in'>" +
                "<rect x='0' y='0' width='90' height='90' fill='#ff0000'/></svg>";
            using (Document doc = Load(Write("inches.svg", svg), "Flat", 180))
            {
                Assert.Equal(new System.Drawing.Size(360, 180), doc.Size);
                Surface layer = ((BitmapLayer)doc.Layers[0]).Surface;
                Assert.Equal(ColorBgra.Red, layer[170, 90]);
                Assert.Equal(ColorBgra.White, layer[190, 90]);
            }
        }

        [Fact]
        public void TextAtADpiOtherThan96StandsOnItsBaseline()
        {
            // Capitals with their baseline at y=100 end on row 99 or 100, at any dpi; a length in
            // inches is at the SVG's 90 dpi (0.5in = 45 units), the drawing being 061's to scale.
            string svg = "<svg xmlns='http://www.w3.org/2000/svg' width='300' height='200' viewBox='0 0 300 200'>" +
                "<text x='20' y='100' font-size='40'>HEXA</text><rect x='200' width='0.5in' height='10'/><rect x='200' y='20' width='45' height='10'/></svg>";
            using (Document doc = Load(Write("text.svg", svg), "Flat", 180))
            {
                Surface layer = ((BitmapLayer)doc.Layers[0]).Surface;
                int bottom = Enumerable.Range(0, 200).Last(y => Enumerable.Range(0, 300).Any(x => layer[x, y].R < 128));
                Assert.InRange(bottom, 99, 101);
                Func<int, int> dark = y => Enumerable.Range(150, 150).Count(x => layer[x, y].R < 128);
                Assert.Equal(dark(25), dark(5));
            }
        }

        [Fact]
        public void CanvasWidthEditedInTheDialogKeepsTheAspectRatio()
        {
            Form owner = null;
            using (Document doc = Load(Write("aspect.svg", Shapes), "Flat", 90, dialog =>
            {
                owner = dialog.Owner;
                dynamic canvas = Start.AllControls(dialog).First(c => c.GetType().Name == "OptionInt32VectorEditBox");
                canvas.ValueX = 100;
            }))
            {
                Assert.Equal(new System.Drawing.Size(100, 50), doc.Size);
                // The dialog belongs to the main window, which the part found under Mono by its name.
                Assert.Equal("MainForm", owner.Name);
            }
        }

        [Fact]
        public void WithoutMainWindowTheDialogShowsOnTheLoadingThread()
        {
            FileType svg = Start.FindFileType(Start.GetFileTypes(Start.LoadPart("061_OptionBasedFileTypes")), "x.svg");
            string path = Write("nomain.svg", Shapes);
            using (Document doc = Start.RunOnStaThread(() =>
            {
                Start.AcceptDialogs();
                return Start.LoadDocument(svg, path);
            }))
            {
                Assert.Equal(new System.Drawing.Size(40, 20), doc.Size);
            }
        }
    }
}
