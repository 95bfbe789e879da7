/*
 * Tests the 004_AmigaIcon file type by saving documents with it and loading them back through
 * Start, then checking pixels of the loaded layers and, in some tests, raw bytes of the file.
 * IconType fetches the part's file type. Token fills a default save token's icon settings from
 * Name=Value strings by reflection. TwoLayers builds a 16 by 4 two-layer document.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class AmigaIconTests
    {
        private static FileType IconType()
        {
            // Single throws unless the loaded part exposes exactly one file type, so a missing or
            // extra type fails every test here.
            return Start.GetFileTypes(Start.LoadPart("004_AmigaIcon")).Single();
        }

        /// <summary>The default save token, with Name=Value settings made on its icon settings.</summary>
        private static SaveConfigToken Token(FileType fileType, params string[] settings)
        {
            SaveConfigToken token = fileType.CreateDefaultSaveConfigToken();
            // GetIconInfo is looked up by name on the token's runtime type and called with no
            // arguments; the object it returns is the one whose members the settings change.
            object info = token.GetType().GetMethod("GetIconInfo").Invoke(token, null);
            // Each setting splits at its first '=', so "Palette=8 colors (MagicWB)" sets member
            // Palette to "8 colors (MagicWB)"; a setting without '=' makes IndexOf return -1 and
            // Substring throw.
            foreach (string s in settings) Start.SetMember(info, s.Substring(0, s.IndexOf('=')), s.Substring(s.IndexOf('=') + 1));
            return token;
        }

        private static string TempPath()
        {
            // A new Guid per call gives each save its own .info file in the temp folder.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".info");
        }

        /// <summary>A two-layer document: the first layer's left pixels given, the second all white.</summary>
        private static Document TwoLayers(params ColorBgra[] left)
        {
            // Both layer surfaces match the 16 by 4 document; the first one added is Layers[0],
            // black except for the given pixels, which go along row 0 from x = 0.
            Document document = new Document(16, 4);
            document.Layers.Add(new BitmapLayer(Host.Filled(16, 4, ColorBgra.Black)));
            document.Layers.Add(new BitmapLayer(Host.Filled(16, 4, ColorBgra.White)));
            Surface surface = ((BitmapLayer)document.Layers[0]).Surface;
            for (int x = 0; x < left.Length; x++) surface[x, 0] = left[x];
            return document;
        }

        private static Surface Layer(Document document, int index)
        {
            return ((BitmapLayer)document.Layers[index]).Surface;
        }

        [Fact]
        public void SavesAndLoadsThroughTheStartInTheDefaultPalette()
        {
            // Each pixel takes the nearest of the Workbench's grey, black, white and blue; a
            // transparent one takes colour 0, the grey.
            FileType[] types = { IconType() };
            string path = TempPath();
            using (Surface src = Host.Filled(8, 2, ColorBgra.FromBgra(20, 20, 20, 255)))
            {
                src[1, 0] = ColorBgra.FromBgra(250, 250, 250, 255);
                src[2, 0] = ColorBgra.FromBgra(200, 130, 100, 255);
                src[3, 0] = ColorBgra.TransparentBlack;
                Start.SaveImage(src, path, types, new StartOptions());
            }
            using (Surface back = Start.LoadImage(path, types))
            {
                Assert.Equal(ColorBgra.Black, back[0, 0]);
                Assert.Equal(ColorBgra.White, back[1, 0]);
                // (200, 130, 100) in BGR lies nearest the palette's blue, which comes back as
                // (0xBB, 0x88, 0x66).
                Assert.Equal(ColorBgra.FromBgra(0xBB, 0x88, 0x66, 255), back[2, 0]);
                Assert.Equal(ColorBgra.FromBgra(0xAA, 0xAA, 0xAA, 255), back[3, 0]);
                Assert.Equal(ColorBgra.Black, back[7, 1]);
            }
        }

        [Fact]
        public void LoadsTheHighlightImageAsASecondHiddenLayerWithTheSettingsKeyed()
        {
            FileType type = IconType();
            string path = TempPath();
            Start.SaveDocument(type, TwoLayers(), path, Token(type));
            using (Document back = Start.LoadDocument(type, path))
            {
                Assert.Equal(2, back.Layers.Count);
                Assert.True(back.Layers[0].Visible);
                Assert.False(back.Layers[1].Visible);
                // The all-white second layer of TwoLayers comes back white, so the highlight image
                // survives the round trip.
                Assert.Equal(ColorBgra.White, Layer(back, 1)[5, 2]);
                // The layer name and the metadata key are fixed strings; the test only requires
                // the metadata value to be non-empty.
                Assert.Equal("1435345879", back.Layers[0].Name);
                Assert.False(string.IsNullOrEmpty(back.Metadata.GetUserValue("1435345812")));
            }
        }

        [Fact]
        public void SaveWidgetOpensAndOkGivesATokenThatSaves()
        {
            FileType type = IconType();
            // Dialog and Accept make Start open the save widget and press OK; the token that comes
            // back must save a file that loads with black at (8, 3).
            SaveConfigToken token = Start.CreateSaveToken(type, new StartOptions { Dialog = true, Accept = true });
            string path = TempPath();
            Start.SaveDocument(type, TwoLayers(), path, token);
            using (Document back = Start.LoadDocument(type, path))
            {
                Assert.Equal(ColorBgra.Black, Layer(back, 0)[8, 3]);
            }
        }

        [Theory]
        [InlineData("8 colors (MagicWB)", "AmigaOS2x", 0xFFA997)]
        [InlineData("4 colors (AmigaOS 1.x)", "AmigaOS1x", 0xFF8800)]
        public void LoadsPlanarImagesInThePaletteOfTheirDepthAndVersion(string palette, string version, int color)
        {
            // The file keeps no palette: the loader picks it from the icon's depth and version.
            FileType type = IconType();
            string path = TempPath();
            ColorBgra expected = ColorBgra.FromOpaqueInt32(color);
            Start.SaveDocument(type, TwoLayers(expected), path, Token(type, "Palette=" + palette, "Version=" + version));
            using (Document back = Start.LoadDocument(type, path))
            {
                // An exact match means the colour survives mapping into that palette and back.
                Assert.Equal(expected, Layer(back, 0)[0, 0]);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AmigaOS35ImagesKeepTheirOwnColoursAndTransparency(bool compressed)
        {
            // 160 pixels wide: runs longer than 128 and stretches of differing values both occur.
            FileType type = IconType();
            string path = TempPath();
            Document document = new Document(160, 2);
            Surface surface = Host.Filled(160, 2, ColorBgra.FromBgra(10, 20, 30, 255));
            // Row 1 keeps the fill up to x = 99; from x = 100 to 159 each pixel gets its own blue,
            // the byte x, so x = 150 gives (150, 7, 9).
            for (int x = 100; x < 160; x++) surface[x, 1] = ColorBgra.FromBgra((byte)x, 7, 9, 255);
            surface[0, 0] = ColorBgra.TransparentBlack;
            document.Layers.Add(new BitmapLayer(surface));
            // Both data rows save the same pixels, once with Compressed false and once true, and
            // must read back the same.
            Start.SaveDocument(type, document, path, Token(type, "IsAmigaOS35=true", "Compressed=" + compressed));
            using (Document back = Start.LoadDocument(type, path))
            {
                Assert.Equal(0, Layer(back, 0)[0, 0].A);
                Assert.Equal(ColorBgra.FromBgra(10, 20, 30, 255), Layer(back, 0)[130, 0]);
                Assert.Equal(ColorBgra.FromBgra(150, 7, 9, 255), Layer(back, 0)[150, 1]);
            }
        }

        [Fact]
        public void WritesTheHeaderSettingsAndNoSelectedImageOutsideImageHighlighting()
        {
            FileType type = IconType();
            string path = TempPath();
            Start.SaveDocument(type, TwoLayers(), path, Token(type, "IconType=Project", "Stacksize=8192", "Highlight=Complement"));
            byte[] data = File.ReadAllBytes(path);
            // Bytes at offsets 0, 17, 48 and 74 are checked raw; the four at 74 are 0x2000, the
            // Stacksize of 8192, most significant byte first.
            Assert.Equal(new byte[] { 0xE3, 0x10 }, data.Take(2));
            Assert.Equal(4, data[17]);
            Assert.Equal(4, data[48]);
            Assert.Equal(new byte[] { 0, 0, 0x20, 0 }, data.Skip(74).Take(4));
            using (Document back = Start.LoadDocument(type, path))
            {
                // The white second layer of TwoLayers is not written here, so the load gives a
                // single layer.
                Assert.Single(back.Layers);
            }
        }

        [Fact]
        public void ResavingALoadedIconKeepsItsHeaderSettings()
        {
            // As in the host, the save widget exists before the save that hands it the merged token.
            FileType type = IconType();
            Start.RunOnStaThread(() => { type.CreateSaveConfigWidget().Dispose(); return 0; });
            string path = TempPath(), again = TempPath();
            Start.SaveDocument(type, TwoLayers(), path, Token(type, "IconType=Project", "Stacksize=8192"));
            using (Document loaded = Start.LoadDocument(type, path))
            {
                // The fresh default token holds none of the header settings, yet the bytes checked
                // below must match the first save, so they have to come from the loaded icon.
                Start.SaveDocument(type, loaded, again, Token(type));
            }
            byte[] data = File.ReadAllBytes(again);
            Assert.Equal(4, data[48]);
            Assert.Equal(new byte[] { 0, 0, 0x20, 0 }, data.Skip(74).Take(4));
        }

        [Fact]
        public void ConvertingAnIconThroughTheStartKeepsItsHeaderAndHighlightImage()
        {
            // The save widget's Keep boxes are ticked by default; OK saves the icon that was loaded.
            FileType type = IconType();
            string path = TempPath(), converted = TempPath();
            Start.SaveDocument(type, TwoLayers(), path, Token(type, "IconType=Project", "Stacksize=8192"));
            Assert.Equal(0, Start.Run(new[] { "004_AmigaIcon", path, converted, "--dialog", "--accept" }, new StringWriter()));
            // Converting the icon to another .info path must reproduce it byte for byte.
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(converted));
        }

        [Fact]
        public void FindsTheAmigaOS35ImagesAfterTheDefaultToolAndToolTypes()
        {
            // A saved icon gets a default tool and two tool types spliced in before its FORM chunk.
            FileType type = IconType();
            string path = TempPath();
            ColorBgra color = ColorBgra.FromBgra(1, 2, 3, 255);
            Start.SaveDocument(type, TwoLayers(color), path, Token(type, "IsAmigaOS35=true", "Highlight=Backfill"));
            byte[] data = File.ReadAllBytes(path);
            data[53] = 1;
            data[57] = 1;
            // ASCII decoding maps each byte to one char, so the string index of the first "FORM"
            // equals its byte offset in the file.
            int form = Encoding.ASCII.GetString(data).IndexOf("FORM");
            byte[] tools = { 0, 0, 0, 5, (byte)'S', (byte)'Y', (byte)'S', (byte)':', 0, 0, 0, 0, 12, 0, 0, 0, 2, (byte)'A', 0, 0, 0, 0, 2, (byte)'B', 0 };
            File.WriteAllBytes(path, data.Take(form).Concat(tools).Concat(data.Skip(form)).ToArray());
            using (Document back = Start.LoadDocument(type, path))
            {
                Assert.Equal(color, Layer(back, 0)[0, 0]);
            }
        }

        [Fact]
        public void AFailedSaveIsPassedOnToTheHost()
        {
            // An AmigaOS 3.5 icon is at most 256 pixels wide: the message is shown (OK is pressed)
            // and the save fails rather than leaving an empty file as if saved.
            FileType type = IconType();
            Document document = new Document(300, 2);
            document.Layers.Add(new BitmapLayer(Host.Filled(300, 2, ColorBgra.Black)));
            // ThrowsAny accepts any outer exception type; the check is on its inner exception, the
            // ArgumentException caused by the 300-pixel width.
            Exception ex = Assert.ThrowsAny<Exception>(() => Start.RunWithMainForm(() =>
            {
                Start.SaveDocument(type, document, TempPath(), Token(type, "IsAmigaOS35=true"));
                return 0;
            }, true));
            Assert.IsType<ArgumentException>(ex.InnerException);
        }
    }
}
