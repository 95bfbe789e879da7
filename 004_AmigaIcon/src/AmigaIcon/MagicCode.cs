using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace AmigaIcon
{
    /// <summary>
    /// The icon codec. A Workbench .info file is big-endian throughout: a DiskObject, the drawer's
    /// window record when DrawerData is set, the normal planar image and, when SelectRender is set,
    /// the selected one, the default tool and tool type strings, the OS 2.x drawer flags, and
    /// optionally an OS 3.5 IFF FORM ICON: a FACE chunk, then an IMAG chunk per image holding a
    /// colour index per pixel (packed to a few bits when compressed) and the image's own palette.
    /// The records are read through the packed structs beside this class, whose field names do not
    /// all fit them; what each field holds:
    /// - GadgetLayout is the planar Image: Flags holds its depth, Depth its PlanePick, PlaneCount its
    ///   PlaneOnOff and PlanePick its NextImage link.
    /// - SectionEntry is an IFF chunk's id (Offset) and length.
    /// - IconMetadata is the FACE chunk from its length on: Timestamp is the length, Flags1 and
    ///   Flags2 the width and height minus one, Category the flags, Priority the aspect ratio and
    ///   DataLength the largest colour count minus one.
    /// - ImageHeader is an IMAG chunk from its length on: ImageData is the length, Depth the
    ///   transparent colour, PlaneCount the colour count minus one, PlanePick the flags (1: has a
    ///   transparent colour, 2: has a palette), OnOffPlane and Flags the image and palette formats
    ///   (1: packed), Reserved the bits per pixel, Width and Height the image and palette sizes in
    ///   bytes minus one.
    /// </summary>
    internal static class MagicCode
    {
        private const ushort DiskMagic = 0xE310;
        private const uint FormId = 0x464F524D, IconId = 0x49434F4E, FaceId = 0x46414345, ImagId = 0x494D4147;
        private const int DrawerDataSize = 56;
        private const int DrawerData2Size = 6;

        /// <summary>
        /// The palettes the planar images are drawn in: the Workbench's own of AmigaOS 2.x and
        /// later, MagicWB's, and that of AmigaOS 1.x.
        /// </summary>
        public static IEnumerable<PaletteConfiguration> GetPalettes()
        {
            yield return CreatePalette("4 colors", 0xAAAAAA, 0x000000, 0xFFFFFF, 0x6688BB);
            yield return CreatePalette("8 colors (MagicWB)", 0x959595, 0x000000, 0xFFFFFF, 0x3B67A2, 0x7B7B7B, 0xAFAFAF, 0xAA907C, 0xFFA997);
            yield return CreatePalette("4 colors (AmigaOS 1.x)", 0x0055AA, 0xFFFFFF, 0x000000, 0xFF8800);
        }

        private static PaletteConfiguration CreatePalette(string name, params int[] colors)
        {
            PaletteConfiguration palette = new PaletteConfiguration();
            palette.Name = name;
            palette.Colors.AddRange(colors.Select(c => Color.FromArgb(255, Color.FromArgb(c))));
            return palette;
        }

        /// <summary>
        /// Reads an icon: its normal image and, when it has one, its selected image, from the OS 3.5
        /// chunks where present, else from the planar images drawn in the palette given (null: the
        /// one that fits the icon's version and depth). info receives the icon's settings.
        /// </summary>
        public static Bitmap[] GetBitmaps(Stream input, PaletteConfiguration palette, out IconInfo info)
        {
            MemoryStream copy = new MemoryStream();
            input.CopyTo(copy);
            byte[] data = copy.ToArray();
            int pos = 0;
            DiskObject disk = Read<DiskObject>(data, ref pos);
            if (disk.Magic != DiskMagic) throw new InvalidDataException("This is not an Amiga icon.");
            info = new IconInfo();
            info.Version = (disk.UserData & 0xFF) == 0 ? IconVersion.AmigaOS1x : IconVersion.AmigaOS2x;
            info.IconType = (IconType)disk.Type;
            info.Stacksize = disk.StackSize;
            info.Highlight = (HighlightMode)(4 | (disk.Flags & 3));

            byte[] drawer = disk.DrawerData != 0 ? Take(data, ref pos, DrawerDataSize) : null;
            List<GadgetLayout> layouts = new List<GadgetLayout>();
            List<byte[]> planes = new List<byte[]>();
            for (int i = 0; i < (disk.SelectRender != 0 ? 2 : 1); i++)
            {
                GadgetLayout layout = Read<GadgetLayout>(data, ref pos);
                layouts.Add(layout);
                planes.Add(Take(data, ref pos, (layout.Width + 15) / 16 * 2 * layout.Height * layout.Flags));
            }

            // The default tool and the tool types are kept as they stand; a tool window is dropped.
            int toolStart = pos;
            if (disk.DefaultTool != 0) SkipString(data, ref pos);
            if (disk.ToolTypes != 0)
            {
                // The size counts four bytes per string and four for the closing null.
                uint size = ReadUInt32(data, ref pos);
                for (uint i = 4; i < size; i += 4) SkipString(data, ref pos);
            }
            info.HasDefaultTool = disk.DefaultTool != 0;
            info.HasToolTypes = disk.ToolTypes != 0;
            info.ToolData = pos > toolStart ? data.Skip(toolStart).Take(pos - toolStart).ToArray() : null;
            if (disk.ToolWindow != 0) SkipString(data, ref pos);
            if (drawer != null && info.Version == IconVersion.AmigaOS2x) drawer = drawer.Concat(Take(data, ref pos, DrawerData2Size)).ToArray();
            info.DrawerData = drawer;

            if (pos + 12 <= data.Length && ReadUInt32At(data, pos) == FormId && ReadUInt32At(data, pos + 8) == IconId)
            {
                IconFile file = ReadForm(data, pos);
                info.IsAmigaOS35 = true;
                if (file.Images.Count > 0)
                {
                    info.Compressed = file.Images[0].Header.OnOffPlane == 1;
                    List<Color> colors = null;
                    List<Bitmap> result = new List<Bitmap>();
                    foreach (IconImage image in file.Images.Take(2))
                        result.Add(Decode(image, file.Info.Flags1 + 1, file.Info.Flags2 + 1, ref colors));
                    return result.ToArray();
                }
            }

            if (palette == null)
                palette = GetPalettes().ElementAt(info.Version == IconVersion.AmigaOS1x ? 2 : layouts[0].Flags > 2 ? 1 : 0);
            info.Palette = palette.Name;
            return layouts.Select((layout, i) => FromPlanes(layout, planes[i], palette.Colors)).ToArray();
        }

        /// <summary>
        /// Writes an icon of the first image and, in highlight mode Image, the second as the
        /// selected one: planar in the palette the settings name, with the settings' type, version,
        /// stack size, highlight mode and tool data, and, for AmigaOS 3.5, their full colours too.
        /// </summary>
        public static void SaveIcon(Stream output, IconInfo info, Bitmap[] bitmaps)
        {
            PaletteConfiguration palette = GetPalettes().FirstOrDefault(p => p.Name == info.Palette) ?? GetPalettes().First();
            int depth = 1;
            while ((1 << depth) < palette.Colors.Count) depth++;
            Bitmap[] images = bitmaps.Take(info.Highlight == HighlightMode.Image ? 2 : 1).ToArray();
            bool os2 = info.Version == IconVersion.AmigaOS2x;
            byte[] drawer = info.DrawerData;
            if (drawer == null && (info.IconType == IconType.Disk || info.IconType == IconType.Drawer || info.IconType == IconType.Trashcan))
                drawer = NewDrawerData();

            DiskObject disk = new DiskObject();
            disk.Magic = DiskMagic;
            disk.Version = 1;
            disk.Width = (ushort)images[0].Width;
            disk.Height = (ushort)images[0].Height;
            disk.Flags = (ushort)info.Highlight;
            disk.ActivationFlags = 3;
            disk.GadgetType = 1;
            disk.GadgetRender = 1;
            disk.SelectRender = images.Length > 1 ? 1u : 0u;
            disk.UserData = os2 ? 1u : 0u;
            disk.Type = (byte)info.IconType;
            disk.DefaultTool = info.HasDefaultTool && info.ToolData != null ? 1u : 0u;
            disk.ToolTypes = info.HasToolTypes && info.ToolData != null ? 1u : 0u;
            // No position: Workbench places the icon itself.
            disk.CurrentX = int.MinValue;
            disk.CurrentY = int.MinValue;
            disk.DrawerData = drawer != null ? 1u : 0u;
            disk.StackSize = info.Stacksize;
            Write(output, disk);
            if (drawer != null) output.Write(drawer, 0, DrawerDataSize);
            foreach (Bitmap image in images)
            {
                GadgetLayout layout = new GadgetLayout();
                layout.Width = (ushort)image.Width;
                layout.Height = (ushort)image.Height;
                layout.Flags = (ushort)depth;
                layout.ImageData = 1;
                layout.Depth = (byte)((1 << depth) - 1);
                Write(output, layout);
                byte[] planes = ToPlanes(image, palette.Colors, depth);
                output.Write(planes, 0, planes.Length);
            }
            if (info.ToolData != null) output.Write(info.ToolData, 0, info.ToolData.Length);
            if (drawer != null && os2) output.Write(drawer.Length > DrawerDataSize ? drawer : new byte[DrawerDataSize + DrawerData2Size], DrawerDataSize, DrawerData2Size);
            if (info.IsAmigaOS35) WriteForm(output, images, info.Compressed);
        }

        /// <summary>A drawer window at 50,50 of 400 x 100 pixels in the screen's pens, for a drawer-like icon saved without one.</summary>
        private static byte[] NewDrawerData()
        {
            byte[] data = new byte[DrawerDataSize + DrawerData2Size];
            data[1] = 50;
            data[3] = 50;
            data[4] = 400 >> 8;
            data[5] = 400 & 0xFF;
            data[7] = 100;
            data[8] = data[9] = 0xFF;
            return data;
        }

        /// <summary>Planar image: each bit plane in turn, rows padded to 16 bits, plane 0 the lowest bit of the colour index.</summary>
        private static Bitmap FromPlanes(GadgetLayout layout, byte[] planes, List<Color> colors)
        {
            int rowBytes = (layout.Width + 15) / 16 * 2;
            Bitmap bitmap = new Bitmap(layout.Width, layout.Height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < layout.Height; y++)
            {
                for (int x = 0; x < layout.Width; x++)
                {
                    int index = 0;
                    for (int p = 0; p < layout.Flags; p++)
                    {
                        if ((planes[(p * layout.Height + y) * rowBytes + x / 8] & (0x80 >> (x & 7))) != 0) index |= 1 << p;
                    }
                    bitmap.SetPixel(x, y, colors[index % colors.Count]);
                }
            }
            return bitmap;
        }

        /// <summary>Each pixel takes the nearest palette colour; transparent ones take colour 0, the background.</summary>
        private static byte[] ToPlanes(Bitmap bitmap, List<Color> colors, int depth)
        {
            int rowBytes = (bitmap.Width + 15) / 16 * 2;
            byte[] planes = new byte[rowBytes * bitmap.Height * depth];
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    int index = 0;
                    if (c.A >= 128)
                    {
                        Func<Color, int> distance = p => (p.R - c.R) * (p.R - c.R) + (p.G - c.G) * (p.G - c.G) + (p.B - c.B) * (p.B - c.B);
                        index = colors.IndexOf(colors.OrderBy(distance).First());
                    }
                    for (int p = 0; p < depth; p++)
                    {
                        if ((index & (1 << p)) != 0) planes[(p * bitmap.Height + y) * rowBytes + x / 8] |= (byte)(0x80 >> (x & 7));
                    }
                }
            }
            return planes;
        }

        private static IconFile ReadForm(byte[] data, int pos)
        {
            IconFile file = new IconFile();
            file.Images = new List<IconImage>();
            file.Header = Read<SectionEntry>(data, ref pos);
            int end = Math.Min(data.Length, pos + (int)file.Header.Length);
            for (pos += 4; pos + 8 <= end; )
            {
                SectionEntry chunk = Read<SectionEntry>(data, ref pos);
                int next = pos + (int)((chunk.Length + 1) & ~1u);
                pos -= 4;
                if (chunk.Offset == FaceId)
                {
                    file.Info = Read<IconMetadata>(data, ref pos);
                }
                else if (chunk.Offset == ImagId)
                {
                    IconImage image = new IconImage();
                    image.Header = Read<ImageHeader>(data, ref pos);
                    image.ImageData = Take(data, ref pos, image.Header.Width + 1);
                    if ((image.Header.PlanePick & 2) != 0) image.PaletteData = Take(data, ref pos, image.Header.Height + 1);
                    file.Images.Add(image);
                }
                pos = next;
            }
            return file;
        }

        /// <summary>An IMAG image; one without a palette of its own uses the one before it.</summary>
        private static Bitmap Decode(IconImage image, int width, int height, ref List<Color> colors)
        {
            ImageHeader header = image.Header;
            int count = header.PlaneCount + 1;
            if (image.PaletteData != null)
            {
                int[] rgb = header.Flags == 1 ? Unpack(image.PaletteData, count * 3, 8) : image.PaletteData.Select(b => (int)b).ToArray();
                colors = Enumerable.Range(0, count).Select(i => Color.FromArgb(rgb[i * 3], rgb[i * 3 + 1], rgb[i * 3 + 2])).ToList();
            }
            int[] pixels = header.OnOffPlane == 1 ? Unpack(image.ImageData, width * height, header.Reserved) : image.ImageData.Select(b => (int)b).ToArray();
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int index = pixels[y * width + x];
                    bool transparent = (header.PlanePick & 1) != 0 && index == header.Depth;
                    bitmap.SetPixel(x, y, transparent ? Color.Transparent : index < colors.Count ? colors[index] : Color.Black);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// An IMAG image of the bitmap: its colours, with a transparent colour 0 where it has
        /// transparent pixels. Over 256 colours, the channels lose low bits until they fit.
        /// </summary>
        private static IconImage Encode(Bitmap bitmap, bool packed)
        {
            int[] argb = new int[bitmap.Width * bitmap.Height];
            for (int y = 0; y < bitmap.Height; y++)
            {
                for (int x = 0; x < bitmap.Width; x++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    argb[y * bitmap.Width + x] = c.A < 128 ? -1 : c.ToArgb() & 0xFFFFFF;
                }
            }
            int first = argb.Contains(-1) ? 1 : 0;
            int mask = 0xFFFFFF;
            List<int> colors;
            for (int shift = 1; ; shift++)
            {
                colors = argb.Where(v => v >= 0).Select(v => v & mask).Distinct().ToList();
                if (colors.Count + first <= 256) break;
                mask = ((0xFF << shift) & 0xFF) * 0x010101;
            }
            int[] pixels = argb.Select(v => v < 0 ? 0 : first + colors.IndexOf(v & mask)).ToArray();
            int[] rgb = Enumerable.Repeat(0, first * 3).Concat(colors.SelectMany(c => new[] { c >> 16, (c >> 8) & 0xFF, c & 0xFF })).ToArray();
            int count = colors.Count + first;
            int bits = 1;
            while ((1 << bits) < count) bits++;

            IconImage image = new IconImage();
            image.ImageData = packed ? Pack(pixels, bits) : pixels.Select(p => (byte)p).ToArray();
            image.PaletteData = packed ? Pack(rgb, 8) : rgb.Select(p => (byte)p).ToArray();
            image.Header.ImageData = (uint)(10 + image.ImageData.Length + image.PaletteData.Length);
            image.Header.Depth = 0;
            image.Header.PlaneCount = (byte)(count - 1);
            image.Header.PlanePick = (byte)(2 | first);
            image.Header.OnOffPlane = (byte)(packed ? 1 : 0);
            image.Header.Flags = (byte)(packed ? 1 : 0);
            image.Header.Reserved = (byte)bits;
            image.Header.Width = (ushort)(image.ImageData.Length - 1);
            image.Header.Height = (ushort)(image.PaletteData.Length - 1);
            return image;
        }

        private static void WriteForm(Stream output, Bitmap[] images, bool packed)
        {
            if (images[0].Width > 256 || images[0].Height > 256) throw new ArgumentException("AmigaOS 3.5 icons are at most 256 x 256 pixels.");
            IconFile file = new IconFile();
            file.Images = images.Select(image => Encode(image, packed)).ToList();
            file.Info.Timestamp = 6;
            file.Info.Flags1 = (byte)(images[0].Width - 1);
            file.Info.Flags2 = (byte)(images[0].Height - 1);
            file.Info.Priority = 0x11;
            file.Info.DataLength = file.Images.Max(image => image.Header.PlaneCount);
            MemoryStream body = new MemoryStream();
            WriteUInt32(body, IconId);
            WriteUInt32(body, FaceId);
            Write(body, file.Info);
            foreach (IconImage image in file.Images)
            {
                WriteUInt32(body, ImagId);
                Write(body, image.Header);
                body.Write(image.ImageData, 0, image.ImageData.Length);
                body.Write(image.PaletteData, 0, image.PaletteData.Length);
                if (body.Length % 2 != 0) body.WriteByte(0);
            }
            file.Header.Offset = FormId;
            file.Header.Length = (uint)body.Length;
            Write(output, file.Header);
            body.WriteTo(output);
        }

        /// <summary>
        /// Run-length packing: a control byte 0 to 127 is followed by that many values plus one,
        /// 129 to 255 by one value repeated 257 minus the control times; 128 is skipped.
        /// </summary>
        private static int[] Unpack(byte[] packed, int count, int bits)
        {
            int[] values = new int[count];
            using (ByteBuffer buffer = new ByteBuffer(packed))
            {
                for (int i = 0; i < count; )
                {
                    int control = buffer.ReadBits(8);
                    if (control < 128)
                    {
                        for (int n = 0; n <= control && i < count; n++) values[i++] = buffer.ReadBits(bits);
                    }
                    else if (control > 128)
                    {
                        int value = buffer.ReadBits(bits);
                        for (int n = control; n <= 256 && i < count; n++) values[i++] = value;
                    }
                }
            }
            return values;
        }

        private static byte[] Pack(int[] values, int bits)
        {
            using (ByteBuffer buffer = new ByteBuffer(new byte[values.Length * (bits + 8) / 8 + 2]))
            {
                for (int i = 0; i < values.Length; )
                {
                    int run = 1;
                    while (i + run < values.Length && run < 128 && values[i + run] == values[i]) run++;
                    if (run > 1)
                    {
                        buffer.WriteBits(257 - run, 8);
                        buffer.WriteBits(values[i], bits);
                        i += run;
                        continue;
                    }
                    // Values are sent as they are up to the next pair of equal ones.
                    int literal = 1;
                    while (i + literal < values.Length && literal < 128 && (i + literal + 1 == values.Length || values[i + literal] != values[i + literal + 1])) literal++;
                    buffer.WriteBits(literal - 1, 8);
                    for (int n = 0; n < literal; n++) buffer.WriteBits(values[i + n], bits);
                    i += literal;
                }
                return buffer.ToArray();
            }
        }

        private static T Read<T>(byte[] data, ref int pos) where T : struct
        {
            int size = Marshal.SizeOf(typeof(T));
            if (pos + size > data.Length) throw new EndOfStreamException("The icon ends early.");
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                T value = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject() + pos, typeof(T));
                pos += size;
                return SwapFields(value);
            }
            finally
            {
                handle.Free();
            }
        }

        private static void Write<T>(Stream output, T value) where T : struct
        {
            byte[] bytes = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(SwapFields(value), handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            output.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Turns each field between big-endian and this machine's order.</summary>
        private static T SwapFields<T>(T value) where T : struct
        {
            object boxed = value;
            foreach (FieldInfo field in typeof(T).GetFields())
                field.SetValue(boxed, field.GetValue(boxed).SwapEndian());
            return (T)boxed;
        }

        private static byte[] Take(byte[] data, ref int pos, int count)
        {
            if (pos + count > data.Length) throw new EndOfStreamException("The icon ends early.");
            byte[] result = new byte[count];
            Array.Copy(data, pos, result, 0, count);
            pos += count;
            return result;
        }

        private static uint ReadUInt32At(byte[] data, int pos)
        {
            return BitConverter.ToUInt32(data, pos).SwapEndian();
        }

        private static uint ReadUInt32(byte[] data, ref int pos)
        {
            return BitConverter.ToUInt32(Take(data, ref pos, 4), 0).SwapEndian();
        }

        /// <summary>A string: its length, then that many bytes.</summary>
        private static void SkipString(byte[] data, ref int pos)
        {
            int length = (int)ReadUInt32(data, ref pos);
            Take(data, ref pos, length);
        }

        private static void WriteUInt32(Stream output, uint value)
        {
            output.Write(BitConverter.GetBytes(value.SwapEndian()), 0, 4);
        }
    }
}
