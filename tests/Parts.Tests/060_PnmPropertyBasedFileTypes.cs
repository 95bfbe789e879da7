/*
 * Tests for the PNM family of file types in the part assembly. Each test gets the file types from
 * the part, then saves or writes a file under a random name in the temp folder and loads it back
 * through them to check pixel values. The round-trip theory saves a dark grey 9x2 surface with one
 * red pixel and one transparent pixel under a single save setting. The dialog test builds each
 * type's save properties and UI. The raw-raster tests write header text and raster bytes directly.
 * The last test reads the plugin support info through the attribute on the factory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using PaintDotNet;
using PaintDotNet.IndirectUI;
using Xunit;

namespace Parts.Tests
{
    public class PnmFileTypesTests
    {
        /// <summary>
        /// Loaded once, when the class is first used. Each test asks it for the file types it
        /// needs.
        /// </summary>
        private static readonly Assembly Part = Start.LoadPart("060_PnmPropertyBasedFileTypes");

        private static string TempPath(string extension)
        {
            // A fresh GUID on every call gives each file its own name, such as the GUID followed
            // by .pgm. Nothing here deletes the files.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        /// <summary>Loads the bytes as a file of the extension, through one file type instance.</summary>
        private static Surface LoadBytes(FileType[] types, string extension, string text, params byte[] raster)
        {
            string path = TempPath(extension);
            // The header is encoded as ASCII and the raster bytes follow it unchanged, so binary
            // samples begin right after the header's last character.
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(text).Concat(raster).ToArray());
            return Start.LoadImage(path, types);
        }

        /// <summary>
        /// PGM and grayscale PAM turn red into 0.2126 x 255 = 54.2, rounded to 54 (0x36). PBM
        /// stores 54 as black because it is below 128. Only the RGBAlpha PAM keeps the transparent
        /// pixel as 0x00000000; every other setting gives white.
        /// </summary>
        [Theory]
        [InlineData(".ppm", "PlainOrRaw=PlainAscii", 0xFFFF0000, 0xFFFFFFFF)]
        [InlineData(".ppm", "PlainOrRaw=RawBinary", 0xFFFF0000, 0xFFFFFFFF)]
        [InlineData(".pgm", "PlainOrRaw=PlainAscii", 0xFF363636, 0xFFFFFFFF)]
        [InlineData(".pgm", "PlainOrRaw=RawBinary", 0xFF363636, 0xFFFFFFFF)]
        [InlineData(".pbm", "PlainOrRaw=PlainAscii", 0xFF000000, 0xFFFFFFFF)]
        [InlineData(".pbm", "PlainOrRaw=RawBinary", 0xFF000000, 0xFFFFFFFF)]
        [InlineData(".pam", "ColorModel=RGBAlpha", 0xFFFF0000, 0x00000000)]
        [InlineData(".pam", "ColorModel=Grayscale", 0xFF363636, 0xFFFFFFFF)]
        public void SavesAndLoadsThroughTheStart(string extension, string setting, uint red, uint transparent)
        {
            // Red, transparent (blended onto the white background unless alpha is kept) and dark
            // grey; grey is 0.2126 R + 0.7152 G + 0.0722 B, rounded, and black below 128 in PBM.
            FileType[] types = Start.GetFileTypes(Part);
            string path = TempPath(extension);
            StartOptions options = new StartOptions();
            // The setting is split at '=' into the key and the value. A setting without '=' throws
            // when index 1 is read.
            options.Values.Add(new KeyValuePair<string, string>(setting.Split('=')[0], setting.Split('=')[1]));
            using (Surface src = Host.Filled(9, 2, ColorBgra.FromBgra(0x20, 0x20, 0x20, 255)))
            {
                src[0, 0] = ColorBgra.Red;
                src[1, 0] = ColorBgra.TransparentBlack;
                Start.SaveImage(src, path, types, options);
            }
            using (Surface back = Start.LoadImage(path, types))
            {
                Assert.Equal(red, back[0, 0].Bgra);
                Assert.Equal(transparent, back[1, 0].Bgra);
                // The 0x20 grey has equal channels, so its grey value is 32 and comes back as 0x20
                // in every format except PBM, where 32 is below 128 and becomes black.
                Assert.Equal(extension == ".pbm" ? 0xFF000000 : 0xFF202020, back[8, 1].Bgra);
            }
        }

        [Fact]
        public void EachSaveDialogShowsItsOwnOptions()
        {
            // The foreach casts each file type to PropertyBasedFileType, so a type of any other
            // kind fails the test with a cast exception.
            foreach (PropertyBasedFileType type in Start.GetFileTypes(Part))
            {
                ControlInfo ui = type.OnCreateSaveConfigUI(type.OnCreateSavePropertyCollection());
                Assert.Equal(PropertyControlType.ColorWheel, ui.FindControlForPropertyName("BackgroundColor").ControlType);
                PropertyControlInfo plainOrRaw = ui.FindControlForPropertyName("PlainOrRaw");
                // PAM alone must lack a PlainOrRaw control; every other type must have one.
                Assert.Equal(type.SupportsExtension(".pam"), plainOrRaw == null);
                // plainOrRaw is not null here, because the previous assertion required a .pbm type
                // to have the control.
                if (type.SupportsExtension(".pbm")) Assert.Equal("BW Plain (Ascii File Format)", plainOrRaw.GetValueDisplayName(PropertyNames(type, "PlainAscii")));
            }
        }

        private static object PropertyNames(FileType type, string name)
        {
            // The '+' joins the nested enum name to its outer type. Enum.Parse returns a boxed
            // value of that enum and throws on an unknown name.
            return Enum.Parse(type.GetType().Assembly.GetType("PnmPropertyBasedFileTypes.PnmInternal+PlainOrRawEnum"), name);
        }

        /// <summary>
        /// The lone \r must count as the single whitespace that ends the header, so the next byte
        /// is the first sample (11 for PGM). In PBM a set bit is black: 0x40 is 0100 0000, so pixel
        /// 0 is white (255) and pixel 1 is black (0).
        /// </summary>
        [Theory]
        [InlineData(".pgm", "P5\n2 1\n255\r", new byte[] { 11, 200 }, 11, 200)]
        [InlineData(".pbm", "P4\n2 1\r", new byte[] { 0x40 }, 255, 0)]
        public void RawRasterAfterALoneCarriageReturnStartsAtItsFirstByte(string extension, string header, byte[] raster, int first, int second)
        {
            using (Surface back = LoadBytes(Start.GetFileTypes(Part), extension, header, raster))
            {
                Assert.Equal(first, back[0, 0].R);
                Assert.Equal(second, back[1, 0].R);
            }
        }

        [Fact]
        public void ALoadStartsAfreshAfterOneThatEndedInALoneCarriageReturn()
        {
            FileType[] types = Start.GetFileTypes(Part);
            // Both loads use the same type instances. The second file must still read 9, so the
            // first file's trailing \r must leave nothing behind that shifts or swallows later
            // data.
            using (Surface first = LoadBytes(types, ".pgm", "P2\n1 1\n255\n7\r"))
            using (Surface second = LoadBytes(types, ".pgm", "P2\n1 1\n255\n9\n"))
            {
                Assert.Equal(7, first[0, 0].R);
                Assert.Equal(9, second[0, 0].R);
            }
        }

        [Fact]
        public void PluginSupportInfoAnswers()
        {
            // Single requires exactly one type that implements IFileTypeFactory; none or several
            // fail the test.
            Type factory = Part.GetTypes().Single(t => typeof(IFileTypeFactory).IsAssignableFrom(t));
            PluginSupportInfoAttribute attribute = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(factory, typeof(PluginSupportInfoAttribute));
            // The attribute names a provider type, which is created through its parameterless
            // constructor and used as IPluginSupportInfo.
            IPluginSupportInfo info = (IPluginSupportInfo)Activator.CreateInstance(attribute.PluginSupportInfoProvider);
            Assert.Equal("ImPNM.FileType", info.DisplayName);
            Assert.Contains("Alex Sample", info.Copyright);
        }
    }
}
