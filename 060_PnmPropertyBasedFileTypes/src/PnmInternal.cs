/*
 * Reads and writes Netpbm images for Paint.NET: the P1 to P6 bitmap, graymap and pixmap formats,
 * in plain ASCII or raw binary, and the P7 PAM format. Load reads the magic number and hands off
 * to a PNM or a PAM header parser, and each of these calls a raster reader that scales samples to
 * 0..255 and fills a single layer. All header and plain-text reading goes through
 * ReadAndPackPnmByte, whose one-byte pushback (unread, unreadByte) is also drained by ReadRaster,
 * so a raw byte read ahead after a lone carriage return still reaches the raster. Save chooses the
 * output format from the variant given at construction plus the save token's properties. It
 * flattens the document into the scratch surface, blends it onto the background colour where
 * needed, and then writes the header and the samples. AdaptConfigUI labels the save dialog
 * controls keyed by PropertyNames.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using PaintDotNet;
using IndirectUI = PaintDotNet.IndirectUI;
using PropertySystem = PaintDotNet.PropertySystem;

namespace PnmPropertyBasedFileTypes
{
	internal class PnmInternal
	{
		/// <summary>
		/// The first six members correspond to magic numbers P1 to P6 and ARBITRARY to P7; the last
		/// six are PAM tuple types, and Save writes their ToString names into the TUPLTYPE header,
		/// which LoadPamImage matches by exact string.
		/// </summary>
		public enum TuplTypeEnum
		{
			NONE,
			BLACKANDWHITE_PLAIN,
			GRAYSCALE_PLAIN,
			RGB_PLAIN,
			BLACKANDWHITE_RAW,
			GRAYSCALE_RAW,
			RGB_RAW,
			ARBITRARY,
			BLACKANDWHITE,
			GRAYSCALE,
			RGB,
			BLACKANDWHITE_ALPHA,
			GRAYSCALE_ALPHA,
			RGB_ALPHA
		}

		/// <summary>
		/// Only consulted by Save for the P1 to P6 formats; RawBinary selects P4/P5/P6, PlainAscii
		/// selects P1/P2/P3.
		/// </summary>
		public enum PlainOrRawEnum
		{
			RawBinary,
			PlainAscii
		}

		/// <summary>
		/// Only consulted when saving P7; each model maps to one PAM tuple type and a fixed depth
		/// in Save.
		/// </summary>
		public enum ColorModelEnum
		{
			RGBAlpha,
			RGB,
			GrayscaleAlpha,
			Grayscale,
			BlackAndWhiteAlpha,
			BlackAndWhite
		}

		/// <summary>
		/// Enum members double as property keys on the save token and as control keys in
		/// AdaptConfigUI, so both sides must use the same member.
		/// </summary>
		public enum PropertyNames
		{
			ColorModel,
			PlainOrRaw,
			MaxChannelValue,
			BackgroundColor,
			Comment,
			InfoButton
		}

		public static PlainOrRawEnum defaultPlainOrRaw = PlainOrRawEnum.RawBinary;
		public static ColorModelEnum defaultColorModel = ColorModelEnum.RGBAlpha;
		public static int defaultMaxChannelValue = 255;
		public static int defaulBackgroundColor = 16777215;

		/// <summary>
		/// Fixed at construction and used only by Save; Load ignores it and takes the format from
		/// the stream's magic number.
		/// </summary>
		TuplTypeEnum _variant;
		string _extension;
		/// <summary>
		/// Prepended to the plain/raw choice labels in AdaptConfigUI, while _extension appears in
		/// the Info button description.
		/// </summary>
		string _prefix;

		public const string PLUGIN_HOME_LINK = "http://forums.example/viewforum.php?title=Paint.NET Tools";
		public const string PLUGIN_FRIENDLY_NAME = "ImPNM.FileType";
		public const string PLUGIN_FRIENDLY_VERSION = "v1.1";
		/// <summary>
		/// Written as the second header line of every saved file; readers here skip it because it
		/// begins with '#'.
		/// </summary>
		public const string PDN_COMMENT = "# Created by the Paint.NET plugin 'ImPNM.FileType'";

		/// OutputDebugString writes the specified string to the debugger (if any) for the current process,
		/// See: msdn.microsoft.com/en-us/library/system.diagnostics.debugger.aspx
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		public static extern void OutputDebugString(string message);


		/// <summary>
		/// Variant must be ARBITRARY, BLACKANDWHITE, GRAYSCALE or RGB for Save to succeed; any
		/// other value makes Save throw.
		/// </summary>
		public PnmInternal(TuplTypeEnum variant, string extension, string prefix)
		{
			_variant = variant;
			_extension = extension;
			_prefix = prefix;
		}

		/// <summary>
		/// Only the first two bytes are inspected here; everything after the magic number is left
		/// to the format-specific loader.
		/// </summary>
		public Document Load(Stream input)
		{
			TuplTypeEnum variant;

			// Clears any pushback byte left over from an earlier load, since the read-ahead state
			// lives on the instance.
			unread = false;
			int Pxx = input.ReadByte();
			int numberChar = input.ReadByte();

			if (Pxx != (int)'P')
			{
				throw new System.IO.FileFormatException("Expected P1,P2,..., or P7 in stream. At " + input.Position);
			}

			switch (numberChar)
			{
				case '1': variant = TuplTypeEnum.BLACKANDWHITE_PLAIN; break;
				case '2': variant = TuplTypeEnum.GRAYSCALE_PLAIN; break;
				case '3': variant = TuplTypeEnum.RGB_PLAIN; break;
				case '4': variant = TuplTypeEnum.BLACKANDWHITE_RAW; break;
				case '5': variant = TuplTypeEnum.GRAYSCALE_RAW; break;
				case '6': variant = TuplTypeEnum.RGB_RAW; break;
				case '7': variant = TuplTypeEnum.ARBITRARY; break;
				default: throw new System.IO.FileFormatException("Expected P1,P2,..., or P7 in stream. At " + input.Position);
			}

			// P7 headers are keyword lines rather than bare decimals, so they need their own
			// parser.
			if (variant == TuplTypeEnum.ARBITRARY) return LoadPamImage(input);
			return LoadPnmImage(input, variant);
		}

		/// <summary>
		/// Header is magic, whitespace, width, height and (except for bitmaps) maxval, each parsed
		/// by ReadPnmDecimal, which also swallows the single whitespace byte after it, so a raw
		/// raster begins on the very next byte.
		/// </summary>
		private Document LoadPnmImage(Stream input, TuplTypeEnum ttId)
		{
			// Comments are allowed here because ReadPnmByte collapses a comment into the newline
			// that ends it.
			if (!IsWhitespace(ReadPnmByte(input)))
				throw new System.IO.FileFormatException("Whitespace expected. At " + input.Position);

			int width = ReadPnmDecimal(input);
			int height = ReadPnmDecimal(input);
			int MaxValue;
			switch (ttId)
			{
				case TuplTypeEnum.BLACKANDWHITE_PLAIN:
				case TuplTypeEnum.BLACKANDWHITE_RAW:
					MaxValue = 1;
					break;
				default:
					MaxValue = ReadPnmDecimal(input);
					// Maxval up to 65535 is accepted; raw samples above 255 are then read as two
					// bytes each.
					if (MaxValue >= 1 << 16)
						throw new System.IO.FileFormatException("Maxval out of range. At " + input.Position);
					break;
			}
			// ReadPnmDecimal never returns a negative value, so testing for zero covers every
			// invalid dimension.
			if (height == 0) throw new System.IO.FileFormatException("Height must be larger than zero.");
			if (width == 0) throw new System.IO.FileFormatException("Width must be larger than zero.");
			if (MaxValue == 0) throw new System.IO.FileFormatException("Maxval must be larger than zero.");

			// The document and its only layer share the header dimensions; the layer is fully
			// opaque with normal blending.
			Document document = new Document(width, height);
			BitmapLayer layer = new BitmapLayer(width, height);
			layer.Name = "Layer";
			layer.Opacity = 255;
			layer.SetBlendOp(new UserBlendOps.NormalBlendOp());
			Surface surface = layer.Surface;

			// Maps each magic-number variant to its reader with the matching sample count per
			// pixel: 1 for graymaps, 3 for pixmaps, and bit readers for bitmaps.
			switch (ttId)
			{
				case TuplTypeEnum.BLACKANDWHITE_PLAIN:
					ReadPlainBlackAndWhite(input, width, height, surface);
					break;
				case TuplTypeEnum.BLACKANDWHITE_RAW:
					ReadRawBlackAndWhite(input, width, height, surface);
					break;
				case TuplTypeEnum.GRAYSCALE_PLAIN:
					ReadPlainTuples(input, ttId, width, height, 1, MaxValue, surface);
					break;
				case TuplTypeEnum.GRAYSCALE_RAW:
					ReadRawTuples(input, ttId, width, height, 1, MaxValue, surface);
					break;
				case TuplTypeEnum.RGB_PLAIN:
					ReadPlainTuples(input, ttId, width, height, 3, MaxValue, surface);
					break;
				case TuplTypeEnum.RGB_RAW:
					ReadRawTuples(input, ttId, width, height, 3, MaxValue, surface);
					break;
			}
			document.Layers.Add(layer);
			return document;
		}

		/// <summary>
		/// Parses the P7 keyword header line by line until ENDHDR. A value that fails int.TryParse
		/// leaves 0 and is then rejected by the range checks, and any keyword not listed in the
		/// switch is ignored.
		/// </summary>
		private Document LoadPamImage(Stream input)
		{
			bool headerDone = false;
			int width = 0;
			int height = 0;
			int depth = 0;
			int maxval = 0;
			string tupltype = "";
			int u;
			// Discards the remainder of the magic-number line, so anything after "P7" on that line
			// is ignored.
			do {
				u = ReadAndPackPnmByte(input);
				if (u == -1) throw new System.IO.FileFormatException("End of stream not expected. At " + input.Position);
			} while (!IsNewline(u));

			while (!headerDone)
			{
				u = ReadAndPackPnmByte(input);
				if (u == '#')
				{
					// Skip Comment
					do 
					{
						u = ReadAndPackPnmByte(input);
						if (u == -1) throw new System.IO.FileFormatException("End of stream not expected. At " + input.Position);
					} while (!IsNewline(u));
					continue;
				}
				// Leading spaces and tabs on a header line are skipped; a line that is then just a
				// newline is treated as blank.
				while (IsSpace(u))
				{
					u = ReadAndPackPnmByte(input);
					if (u == -1) throw new System.IO.FileFormatException("End of stream not expected. At " + input.Position);
				}
				if (!IsNewline(u))
				{
					/* Keywords might be WIDTH, HEIGHT, DEPTH, MAXVAL, TUPLTYPE, ENDHDR */
					string key = "";
					// The keyword is everything up to the first space, tab or newline, so
					// "ENDHDR\n" ends the key with the newline and leaves the value empty.
					do 
					{
						key += (char)u;
						u = ReadAndPackPnmByte(input);
						if (u == -1) throw new System.IO.FileFormatException("End of stream not expected. At " + input.Position);
					} while (!IsWhitespace(u));
					while (IsSpace(u))
					{
						u = ReadAndPackPnmByte(input);
						if (u == -1) throw new System.IO.FileFormatException("End of stream not expected. At " + input.Position);
					}
					string value = "";
					// The value runs to the end of the line, including any spaces inside it, and
					// the newline itself is consumed, so after ENDHDR the stream sits at the first
					// raster byte.
					while (!IsNewline(u))
					{
						value += (char)u;
						u = ReadAndPackPnmByte(input);
						if (u == -1) throw new System.IO.FileFormatException("End of stream not expected. At " + input.Position);
					}
					key.TrimEnd(new char[]{' ', '\x0009'});
					switch (key)
					{
						case "HEIGHT" : int.TryParse(value, out height); break;
						case "WIDTH"  : int.TryParse(value, out width); break;
						case "DEPTH"  : int.TryParse(value, out depth); break;
						case "MAXVAL" : int.TryParse(value, out maxval); break;
						case "ENDHDR" : headerDone = true; break;
						case "TUPLTYPE" : tupltype = value; break;
					}
				}
			}
			if (height <= 0) throw new System.IO.FileFormatException("HEIGHT must be larger than zero.");
			if (width <= 0) throw new System.IO.FileFormatException("WIDTH must be larger than zero.");
			if (depth <= 0) throw new System.IO.FileFormatException("DEPTH must be larger than zero.");
			if (maxval <= 0) throw new System.IO.FileFormatException("MAXVAL must be larger than zero.");
			if (maxval >= 1 << 16) throw new System.IO.FileFormatException("MAXVAL out of range.");

			TuplTypeEnum ttID;
			int deptExpected;
			// Each tuple type fixes the number of samples per pixel, and the header's DEPTH has to
			// equal it, e.g. RGB_ALPHA requires DEPTH 4.
			switch (tupltype)
			{
				case "BLACKANDWHITE"       : ttID = TuplTypeEnum.BLACKANDWHITE; deptExpected = 1; break;
				case "GRAYSCALE"           : ttID = TuplTypeEnum.GRAYSCALE; deptExpected = 1; break;
				case "RGB"                 : ttID = TuplTypeEnum.RGB; deptExpected = 3; break;
				case "BLACKANDWHITE_ALPHA" : ttID = TuplTypeEnum.BLACKANDWHITE_ALPHA; deptExpected = 2; break;
				case "GRAYSCALE_ALPHA"     : ttID = TuplTypeEnum.GRAYSCALE_ALPHA; deptExpected = 2; break;
				case "RGB_ALPHA"           : ttID = TuplTypeEnum.RGB_ALPHA; deptExpected = 4; break;
				default : throw new System.IO.FileFormatException("TUPLTYPE " + "'" + tupltype + "' is unknown or not supported.");
			}

			if (depth != deptExpected) throw new System.IO.FileFormatException("Unexpected DEPTH value " + depth + " for '" + tupltype + "'.");

			Document document = new Document(width, height);
			BitmapLayer layer = new BitmapLayer(width, height);
			layer.Name = "Layer";
			layer.Opacity = 255;
			layer.SetBlendOp(new UserBlendOps.NormalBlendOp());
			Surface surface = layer.Surface;
			// PAM has no plain variant, so the raster is always read as binary.
			ReadRawTuples(input, ttID, width, height, depth, maxval, surface);
			document.Layers.Add(layer);
			return document;
		}

		/// <summary>
		/// Reads one raster row at a time and converts each tuple of depth samples to a BGRA pixel,
		/// scaling by value*255/maxSampleValue with truncation; for example, with maxval 1023 a
		/// sample of 512 becomes 512*255/1023 = 127. Samples are big-endian two-byte values when
		/// maxval exceeds 255.
		/// </summary>
		private void ReadRawTuples(Stream input, TuplTypeEnum ttId, int width, int height, int depth, int maxSampleValue, Surface surface)
		{
			OutputDebugString("ReadRawTuples " + ttId + ": " + width + " x " + height + " x " + depth + " max=" + maxSampleValue);
			bool depth16bit = maxSampleValue > 0xFF;
			// Despite the name this is bytes per pixel: the depth times one or two bytes per
			// sample.
			int bytesPerSample = depth * (depth16bit ? 2 : 1);
			// Guards the multiplication below so bytesPerLine can't overflow int for very wide
			// images.
			if (width > int.MaxValue / bytesPerSample)
				throw new System.IO.FileFormatException("Width too large to be processed.");
			int bytesPerLine = width * bytesPerSample;
			byte[] readLine = new byte[bytesPerLine];
			byte[] tupleValue = new byte[depth];

			for (int y = 0; y < height; y++)
			{
				// A short read of a row counts as a truncated file.
				if (ReadRaster(input, readLine) != bytesPerLine)
					throw new System.IO.FileFormatException("Not enough values in raster. At " + input.Position);
				int lineIndex = 0;
				for (int x = 0; x < width; x++)
				{
					for (int d = 0; d < depth; d++)
					{
						int rawValue = readLine[lineIndex++];
						if (depth16bit) rawValue = (rawValue << 8) + readLine[lineIndex++];
						if (rawValue > maxSampleValue)
						{
							throw new System.IO.FileFormatException("tupleValue[" + d + "]=" + rawValue.ToString("X") + " is out of range [0.." + maxSampleValue + "]. " + x + "," + y + " At " + input.Position);
						}
						// Fits in int even at maxval 65535 (65535*255 = 16711425), and the result
						// is never above 255 because rawValue has already been checked against
						// maxSampleValue.
						tupleValue[d] = (byte)(rawValue * 255 / maxSampleValue);
					}
					switch (ttId)
					{
						case TuplTypeEnum.GRAYSCALE_RAW:
						case TuplTypeEnum.BLACKANDWHITE:
						case TuplTypeEnum.GRAYSCALE:
							// Single-channel types become equal B, G and R; a PAM BLACKANDWHITE
							// sample of 1 with maxval 1 gives 255, i.e. white.
							surface[x, y] = ColorBgra.FromBgra(tupleValue[0], tupleValue[0], tupleValue[0], 255);
							break;
						case TuplTypeEnum.BLACKANDWHITE_ALPHA:
						case TuplTypeEnum.GRAYSCALE_ALPHA:
							surface[x, y] = ColorBgra.FromBgra(tupleValue[0], tupleValue[0], tupleValue[0], tupleValue[1]);
							break;
						case TuplTypeEnum.RGB_RAW:
						case TuplTypeEnum.RGB:
							// File order is R, G, B while ColorBgra.FromBgra takes blue first,
							// hence the reversed indexes.
							surface[x, y] = ColorBgra.FromBgra(tupleValue[2], tupleValue[1], tupleValue[0], 255);
							break;
						case TuplTypeEnum.RGB_ALPHA:
							surface[x, y] = ColorBgra.FromBgra(tupleValue[2], tupleValue[1], tupleValue[0], tupleValue[3]);
							break;
						default:
							throw new System.IO.FileFormatException("Tuple type " + ttId + " not allowed in ReadRawTuples.");
					}
				}
			}
		}

		/// <summary>
		/// Same scaling and channel mapping as ReadRawTuples, but each sample is a
		/// whitespace-separated ASCII decimal, so comments and line breaks may appear between
		/// samples.
		/// </summary>
		private void ReadPlainTuples(Stream input, TuplTypeEnum ttId, int width, int height, int depth, int maxSampleValue, Surface sf)
		{
			OutputDebugString("ReadPlainTuples " + ttId + ": " + width + " x " + height + " x " + depth + " max=" + maxSampleValue);
			byte[] tupleValue = new byte[depth];

			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					for (int d = 0; d < depth; d++)
					{
						int v = ReadPnmDecimal(input);
						if (v > maxSampleValue) throw new System.IO.FileFormatException("Sample out of range. At " + input.Position);
						v = v * 255 / maxSampleValue;
						tupleValue[d] = (byte)v;
					}
					switch (ttId)
					{
						case TuplTypeEnum.GRAYSCALE_PLAIN:
							sf[x, y] = ColorBgra.FromBgra(tupleValue[0], tupleValue[0], tupleValue[0], 255);
							break;
						case TuplTypeEnum.RGB_PLAIN:
							sf[x, y] = ColorBgra.FromBgra(tupleValue[2], tupleValue[1], tupleValue[0], 255);
							break;
						default:
							throw new System.IO.FileFormatException("Tuple type " + ttId + " not allowed in ReadPlainTuples.");
					}
				}
		}

		/// <summary>
		/// Rows are packed eight pixels per byte, most significant bit first, and each row is
		/// padded to a whole byte: width 10 gives 2 bytes per row, and pixel 9 is bit 6 of byte 1.
		/// </summary>
		private void ReadRawBlackAndWhite(Stream input, int width, int height, Surface sf)
		{
			OutputDebugString("ReadRawBlackAndWhite: " + width + " x " + height);
			int bytesPerLine = (width + 7) / 8;
			byte[] readLine = new byte[bytesPerLine];

			for (int y = 0; y < height; y++)
			{
				if (ReadRaster(input, readLine) != bytesPerLine)
					throw new System.IO.FileFormatException("Not enough values in raster. At " + input.Position);

				for (int x = 0; x < width; x++)
				{
					int bit = readLine[x/8];
					bit = (bit >> (7 - (x & 7))) & 1;
					// In the bitmap formats a 1 bit is black and a 0 bit is white.
					bit = bit == 0 ? 255 : 0;
					sf[x, y] = ColorBgra.FromBgr((byte)bit, (byte)bit, (byte)bit);
				}
			}
		}

		private void ReadPlainBlackAndWhite(Stream input, int width, int height, Surface sf)
		{
			OutputDebugString("ReadPlainBlackAndWhite: " + width + " x " + height);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					// Plain bitmap digits are read as decimals, so they must be separated by
					// whitespace.
					int bit = ReadPnmDecimal(input);
					if (bit > 1) throw new System.IO.FileFormatException("Bit out of range.  At " + input.Position);
					bit = bit == 0 ? 255 : 0;
					sf[x, y] = ColorBgra.FromBgr((byte)bit, (byte)bit, (byte)bit);

				}
		}

		private static bool IsSpace(int b)
		{
			return b == 32 || b == 9; /* (space | tab) */
		}

		private static bool IsNewline(int b)
		{
			return b == 10 || b == 13; /* (newline | carriage return) */
		}

		private static bool IsWhitespace(int b)
		{
			return b == 32 || b == 9 || b == 10 || b == 13; /* (space | tab | newline | carriage return) */
		}

		/// <summary>
		/// One-byte pushback shared by ReadAndPackPnmByte and ReadRaster; set only when a carriage
		/// return was not followed by a line feed.
		/// </summary>
		private bool unread = false;
		private int unreadByte;

		/// <summary>
		/// Read next byte from the input stream. Converts \r\n to \n
		/// </summary>
		/// <param name="input">The input stream</param>
		/// <returns>The value of the byte read (0..255) or (-1) if the input stream's end is reached while reading the file</returns>
		private int ReadAndPackPnmByte(Stream input)
		{
			int b;
			if (unread)
			{
				b = unreadByte;
				unread = false;
			}
			else
				b = input.ReadByte(); /* -1 if EOF */

			// Reading ahead after a carriage return is the only way to tell \r\n from a lone \r; a
			// lone \r is returned as 13 and the extra byte is held for the next read.
			if (b == 13) /* \r */
			{
				b = input.ReadByte();
				if (b == 10) /* \r\n */
					return b;

				unread = true;
				unreadByte = b;
				return 13;
			}

			return b;
		}

		/// <summary>
		/// Read raster bytes into the buffer, starting with the byte read ahead after a lone \r
		/// </summary>
		/// <returns>The number of bytes read</returns>
		private int ReadRaster(Stream input, byte[] buffer)
		{
			int offset = 0;
			if (unread)
			{
				buffer[offset++] = (byte)unreadByte;
				unread = false;
			}
			return offset + input.Read(buffer, offset, buffer.Length - offset);
		}

		/// <summary>
		/// Read next byte, but skip bytes after comment started (#) up to the end of the line
		/// </summary>
		/// <param name="input">The input stream</param>
		/// <returns>The value of the byte read (0..255) or (-1) if the input stream's end is reached while reading the file</returns>
		private int ReadPnmByte(Stream input)
		{
			// A comment is skipped up to its newline and that newline is returned, so a comment
			// behaves like whitespace to callers; end of stream inside a comment returns -1.
			for (;;)
			{
				int b = ReadAndPackPnmByte(input);
				if (b != '#')
					return b;

				do 
				{
					b = ReadAndPackPnmByte(input);
					if (b == -1) 
						return b;
				} while (!IsNewline(b));
			}
		}

		/// <summary>
		/// For example, with input "  12# note\n" the leading spaces are skipped, 1 and 2
		/// accumulate to 12, and the comment yields '\n', which is consumed as the terminator.
		/// </summary>
		private int ReadPnmDecimal(Stream input)
		{
			/* Return unsigned integer.
			 * Is always terminated by a whitespace character. This whitespace character must be consumed by this function (!!).
			 * \ref http://netpbm.sourceforge.net/doc/pgm.html (Error in documentation there?)
			 * Skips white spaces before the decimal
			 * returns >= 0
			 * throws FileFormatException or EndOfStreamException
			 */

			int b,value;

			do {
				b = ReadPnmByte(input);
				if (b == -1)
					throw new EndOfStreamException();
			} while (IsWhitespace(b));

			if (b < '0' || b > '9')
				throw new System.IO.FileFormatException("Decimal expected. At " + input.Position);

			value = 0;

			while (b >= '0' && b <= '9')
			{
				int d = b - '0';
				// Keeps value*10+d at or below 2147483640 minus a small margin, so the
				// accumulation can't overflow int.
				if (value > 214748364 - d)
					throw new FileFormatException("ASCII decimal integer in file is too large to be processed. At " + input.Position);

				value = value * 10 + d;

				b = ReadPnmByte(input);
			}

			if (!IsWhitespace(b))
				throw new System.IO.FileFormatException("Whitespace expected. At " + input.Position);

			return value;
		}

		/// <summary>
		/// Each control is looked up before it is relabelled, and the colour model, plain/raw and
		/// maximum-value blocks are skipped when the dialog lacks that control; the background
		/// colour and Info button settings are applied unconditionally.
		/// </summary>
		public void AdaptConfigUI(IndirectUI.ControlInfo configUI)
		{
			IndirectUI.PropertyControlInfo info;

			if ((info = configUI.FindControlForPropertyName(PropertyNames.ColorModel)) != null)
			{
				info.SetPropertyControlValue(PropertyNames.ColorModel, IndirectUI.ControlInfoPropertyNames.DisplayName, "");
				info.SetValueDisplayName(ColorModelEnum.BlackAndWhite, "Black and White (1 channel)");
				info.SetValueDisplayName(ColorModelEnum.BlackAndWhiteAlpha, "Black and White + Alpha (2 channesl)");
				info.SetValueDisplayName(ColorModelEnum.Grayscale, "Grayscale (1 channel)");
				info.SetValueDisplayName(ColorModelEnum.GrayscaleAlpha, "Grayscale + Alpha (2 channels)");
				info.SetValueDisplayName(ColorModelEnum.RGB, "RGB (3 channels)");
				info.SetValueDisplayName(ColorModelEnum.RGBAlpha, "RGB + Alpha (4 channels)");
			}

			if ((info = configUI.FindControlForPropertyName(PropertyNames.PlainOrRaw)) != null)
			{
				info.SetPropertyControlValue(PropertyNames.PlainOrRaw, IndirectUI.ControlInfoPropertyNames.DisplayName, "");
				info.SetValueDisplayName(PlainOrRawEnum.PlainAscii, _prefix + " Plain (Ascii File Format)");
				info.SetValueDisplayName(PlainOrRawEnum.RawBinary, _prefix + " Raw (Binary File Format)");
			}

			if ((info = configUI.FindControlForPropertyName(PropertyNames.MaxChannelValue)) != null)
				info.SetPropertyControlValue(PropertyNames.MaxChannelValue, IndirectUI.ControlInfoPropertyNames.DisplayName, "Maximum Value in Channel");

			configUI.SetPropertyControlValue(PropertyNames.BackgroundColor, IndirectUI.ControlInfoPropertyNames.DisplayName, "Background Color");
			configUI.SetPropertyControlType(PropertyNames.BackgroundColor, IndirectUI.PropertyControlType.ColorWheel);
			configUI.SetPropertyControlType(PropertyNames.InfoButton, IndirectUI.PropertyControlType.IncrementButton);
			configUI.SetPropertyControlValue(PropertyNames.InfoButton, IndirectUI.ControlInfoPropertyNames.DisplayName, "Info");
			configUI.SetPropertyControlValue(PropertyNames.InfoButton, IndirectUI.ControlInfoPropertyNames.ButtonText, "More plugins from same source...");
			configUI.SetPropertyControlValue(PropertyNames.InfoButton, IndirectUI.ControlInfoPropertyNames.Description, PLUGIN_FRIENDLY_NAME + " " + PLUGIN_FRIENDLY_VERSION + " - " + _extension);
		}

		/// <summary>
		/// Detects presses of the Info button by comparing the property's current value with the
		/// last value seen; -1 means no value has been recorded yet, so the first call only records
		/// the value and opens nothing.
		/// </summary>
		private void HandleInfoButtonClick(PropertyBasedSaveConfigToken token, object propertyName, ref int lastInfoButtonValue)
		{
			int value = token.GetProperty<PropertySystem.Int32Property>(propertyName).Value;
			if (lastInfoButtonValue == -1) lastInfoButtonValue = value;

			if (lastInfoButtonValue != value)
			{
				lastInfoButtonValue = value;
				if (value != 0)
				{
					try
					{
						OutputDebugString("Execute '" + PLUGIN_HOME_LINK + "'");
						// A failure to start the process is swallowed so that the save itself
						// continues.
						System.Diagnostics.Process.Start(PLUGIN_HOME_LINK);
					}
					catch (System.ComponentModel.Win32Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Composites every pixel over the opaque background colour, so the result carries no
		/// transparency before channels without alpha are written.
		/// </summary>
		private void BlendToBackgroundColor(Surface surface, ColorBgra backgroundColor)
		{
			for (int y = 0; y < surface.Height; y++)
			{
				for (int x = 0; x < surface.Width; x++)
				{
					surface[x, y] = UserBlendOps.NormalBlendOp.ApplyStatic(backgroundColor, surface[x, y]);
				}
			}
		}

		/// <summary>
		/// Reads the background colour and the Info button state first, then branches: P7 for the
		/// ARBITRARY variant, otherwise P1 to P6 according to the plain/raw choice.
		/// </summary>
		public void Save(Document input, Stream output, PropertyBasedSaveConfigToken token, Surface scratchSurface, ProgressEventHandler progressCallback,
			ref int lastInfoButtonValue)
		{
			HandleInfoButtonClick(token, PropertyNames.InfoButton, ref lastInfoButtonValue);
			string newline = "\n";
			ColorBgra backgroundColor = ColorBgra.FromOpaqueInt32(token.GetProperty<PropertySystem.Int32Property>(PropertyNames.BackgroundColor).Value);

			int depth;
			int maxChannelValue;
			int width = input.Width;
			int height = input.Height;
			TuplTypeEnum variant = _variant;

			if (variant == TuplTypeEnum.ARBITRARY)
			{
				maxChannelValue = token.GetProperty<PropertySystem.Int32Property>(PropertyNames.MaxChannelValue).Value;
				ColorModelEnum ccm = (ColorModelEnum)token.GetProperty<PropertySystem.StaticListChoiceProperty>(PropertyNames.ColorModel).Value;
				switch (ccm)
				{
					case ColorModelEnum.RGBAlpha: variant = TuplTypeEnum.RGB_ALPHA; depth = 4; break;
					case ColorModelEnum.RGB: variant = TuplTypeEnum.RGB; depth = 3; break;
					case ColorModelEnum.GrayscaleAlpha: variant = TuplTypeEnum.GRAYSCALE_ALPHA; depth = 2; break;
					case ColorModelEnum.Grayscale: variant = TuplTypeEnum.GRAYSCALE; depth = 1; break;
					// Bitmap tuple types always use maxval 1 whatever the token says.
					case ColorModelEnum.BlackAndWhiteAlpha: variant = TuplTypeEnum.BLACKANDWHITE_ALPHA; depth = 2; maxChannelValue = 1; break;
					case ColorModelEnum.BlackAndWhite: variant = TuplTypeEnum.BLACKANDWHITE; depth = 1; maxChannelValue = 1; break;
					default: throw new FileFormatException(ccm + " not supported.");
				}
				// The enum name is written as TUPLTYPE, e.g. RGB_ALPHA, which is the same string
				// LoadPamImage matches.
				String tupleName = variant.ToString();

				WriteAscii(output, "P7" + newline);
				WriteAscii(output, PDN_COMMENT + newline);
				WriteAscii(output, "WIDTH " + width + newline);
				WriteAscii(output, "HEIGHT " + height + newline);
				WriteAscii(output, "DEPTH " + depth + newline);
				WriteAscii(output, "MAXVAL " + maxChannelValue + newline);
				WriteAscii(output, "TUPLTYPE " + tupleName + newline);
				WriteAscii(output, "ENDHDR" + newline);
				input.Flatten(scratchSurface);
				// Only the models without alpha are blended onto the background; the alpha models
				// keep the flattened transparency and write it as a separate channel.
				switch (ccm)
				{
					case ColorModelEnum.RGBAlpha:
						break;
					case ColorModelEnum.RGB:
					case ColorModelEnum.Grayscale:
					case ColorModelEnum.BlackAndWhite:
						BlendToBackgroundColor(scratchSurface, backgroundColor);
						break;
				}
				WriteRawTuples(output, variant, width, height, depth, maxChannelValue, scratchSurface, progressCallback);
				return;
			}

			bool rawFormat = (PlainOrRawEnum)token.GetProperty<PropertySystem.StaticListChoiceProperty>(PropertyNames.PlainOrRaw).Value == PlainOrRawEnum.RawBinary;
			string magicNumber;
			switch (variant)
			{
				case TuplTypeEnum.BLACKANDWHITE: magicNumber = "P" + (rawFormat ? '4' : '1'); depth = 1; maxChannelValue = 1; break;
				case TuplTypeEnum.GRAYSCALE: magicNumber = "P" + (rawFormat ? '5' : '2'); depth = 1; maxChannelValue = token.GetProperty<PropertySystem.Int32Property>(PropertyNames.MaxChannelValue).Value; break;
				case TuplTypeEnum.RGB: magicNumber = "P" + (rawFormat ? '6' : '3'); depth = 3; maxChannelValue = token.GetProperty<PropertySystem.Int32Property>(PropertyNames.MaxChannelValue).Value; break;
				default: throw new FileFormatException( variant + " not supported");
			}

			/* Header */

			WriteAscii(output, magicNumber + newline);
			WriteAscii(output, PDN_COMMENT + newline);
			WriteAscii(output, width + " " + height + newline);
			// The bitmap formats have no maxval line.
			if (variant != TuplTypeEnum.BLACKANDWHITE) WriteAscii(output, maxChannelValue + newline);

			input.Flatten(scratchSurface);
			// All P1 to P6 formats are written without alpha, so the image is always blended here.
			BlendToBackgroundColor(scratchSurface, backgroundColor);

			if (rawFormat)
			{
				if (variant == TuplTypeEnum.BLACKANDWHITE)
					WriteRawBW(output, variant, width, height, scratchSurface, progressCallback);
				else
					WriteRawTuples(output, variant, width, height, depth, maxChannelValue, scratchSurface, progressCallback);
				return;
			}
			WritePlainTuples(output, variant, width, height, depth, maxChannelValue, scratchSurface, newline, progressCallback);
		}

		/// <summary>
		/// Packs pixels MSB first, eight per byte, flushing a partial byte at each row end with the
		/// unused low bits zero; this is the same layout ReadRawBlackAndWhite expects.
		/// </summary>
		private void WriteRawBW(Stream output, TuplTypeEnum ttId, int width, int height, Surface surface, ProgressEventHandler progressCallback)
		{
			OutputDebugString("WriteRawBW " + ttId + ": " + width + " x " + height);
			for (int y = 0; y < height; y++)
			{
				byte bits = 0;
				int i = 7;
				for (int x = 0; x < width; x++)
				{
					ColorBgra bgra = surface[x, y];
					// True when gray is below 128 (127 gives 254/255 = 0, 128 gives 1), so dark
					// pixels get a 1 bit, which the reader loads as black.
					bool bitWhite = (ColorBgraToGray(bgra) + 127) / 255 == 0;
					if (bitWhite) bits |= (byte)(1 << i);
					i--;
					if (i < 0)
					{
						output.WriteByte(bits);
						bits = 0;
						i = 7;
					}
				}
				if (i < 7)
					output.WriteByte(bits);
			}
		}
		
		/// <summary>
		/// With maxval exactly 255 bytes are written as they are; any other maxval goes through
		/// WriteRawSample, which rescales and uses two bytes above 255. The bitmap tuple types only
		/// arrive here with maxval 1.
		/// </summary>
		private void WriteRawTuples(Stream output, TuplTypeEnum ttId, int width, int height, int depth, int maxSampleValue, Surface surface, ProgressEventHandler progressCallback)
		{
			OutputDebugString("WriteRawTuples " + ttId + ": " + width + " x " + height + " x " + depth + " max=" + maxSampleValue);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					ColorBgra bgra = surface[x, y];

					if (maxSampleValue == 0xFF) {
						switch (ttId) {
							case TuplTypeEnum.RGB_ALPHA:
								output.WriteByte(bgra.R);
								output.WriteByte(bgra.G);
								output.WriteByte(bgra.B);
								output.WriteByte(bgra.A);
								break;
							case TuplTypeEnum.RGB:
								output.WriteByte(bgra.R);
								output.WriteByte(bgra.G);
								output.WriteByte(bgra.B);
								break;
							case TuplTypeEnum.GRAYSCALE_ALPHA:
								output.WriteByte(ColorBgraToGray(bgra));
								output.WriteByte(bgra.A);
								break;
							case TuplTypeEnum.GRAYSCALE:
								output.WriteByte(ColorBgraToGray(bgra));
								break;
							default: 
								throw new FileFormatException(ttId + " not supported.");
						}
					} else {
						switch (ttId) {
							case TuplTypeEnum.RGB_ALPHA:
								WriteRawSample(output, bgra.R, maxSampleValue);
								WriteRawSample(output, bgra.G, maxSampleValue);
								WriteRawSample(output, bgra.B, maxSampleValue);
								WriteRawSample(output, bgra.A, maxSampleValue);
								break;
							case TuplTypeEnum.RGB:
								WriteRawSample(output, bgra.R, maxSampleValue);
								WriteRawSample(output, bgra.G, maxSampleValue);
								WriteRawSample(output, bgra.B, maxSampleValue);
								break;
							case TuplTypeEnum.GRAYSCALE_ALPHA:
								WriteRawSample(output, ColorBgraToGray(bgra), maxSampleValue);
								WriteRawSample(output, bgra.A, maxSampleValue);
								break;
							case TuplTypeEnum.GRAYSCALE:
								WriteRawSample(output, ColorBgraToGray(bgra), maxSampleValue);
								break;
							case TuplTypeEnum.BLACKANDWHITE_ALPHA:
								WriteRawSample(output, ColorBgraToGray(bgra), maxSampleValue);
								WriteRawSample(output, bgra.A, maxSampleValue);
								break;
							case TuplTypeEnum.BLACKANDWHITE:
								WriteRawSample(output, ColorBgraToGray(bgra), maxSampleValue);
								break;
							default: 
								throw new FileFormatException(ttId + " not supported.");
						}
					}
				}
 
				if (progressCallback != null)
					progressCallback(this, new PaintDotNet.ProgressEventArgs((double)((y + 1) * 100) / (double)height));
			}
		}

		/// <summary>
		/// Writes one decimal per sample (one group of three for RGB), separated by spaces, and
		/// starts a new line instead of a space whenever adding the next group would exceed 70
		/// characters; textCur tracks the current line length.
		/// </summary>
		private void WritePlainTuples(Stream output, TuplTypeEnum ttId, int width, int height, int depth, int maxSampleValue, Surface surface, string newline, ProgressEventHandler progressCallback)
		{
			OutputDebugString("WritePlainTuples " + ttId + ": " + width + " x " + height + " x " + depth + " max=" + maxSampleValue);
			string text;
			int textCur = 0;
			for (int y = 0; y < surface.Height; y++)
			{
				for (int x = 0; x < surface.Width; x++)
				{
					ColorBgra bgra = surface[x, y];
					switch (ttId)
					{
						case TuplTypeEnum.RGB:
							int r = (bgra.R * maxSampleValue + 127) / 255;
							int g = (bgra.G * maxSampleValue + 127) / 255;
							int b = (bgra.B * maxSampleValue + 127) / 255;
							text = r + " " + g + " " + b;
							break;
						case TuplTypeEnum.GRAYSCALE:
							int gray = (ColorBgraToGray(bgra) * maxSampleValue + 127) / 255;
							text = gray.ToString();
							break;
						case TuplTypeEnum.BLACKANDWHITE:
							// bit is 1 for gray of 128 or more, and 1 - bit is written, so dark
							// pixels become 1 as in the raw bitmap format.
							byte bit = (byte)((ColorBgraToGray(bgra) + 127) / 255);
							text = (1 - bit).ToString();
							break;
						default: 
							throw new FileFormatException("WritePlainTuples " + ttId + " not supported");
					}
					if (textCur + text.Length > 70)
					{
						output.Write(System.Text.Encoding.ASCII.GetBytes(newline), 0, newline.Length);
						textCur = 0;
					}
					else if (textCur > 0)
					{
						output.Write(System.Text.Encoding.ASCII.GetBytes(" "), 0, 1);
						textCur++;
					}
					output.Write(System.Text.Encoding.ASCII.GetBytes(text), 0, text.Length);
					textCur += text.Length;
				}

				if (progressCallback != null)
					progressCallback(this, new PaintDotNet.ProgressEventArgs((double)((y + 1) * 100) / (double)height));
			}
			// Terminates the last raster line.
			output.Write(System.Text.Encoding.ASCII.GetBytes(newline), 0, newline.Length);
		}

		/// <summary>
		/// Passing text.Length as the byte count relies on ASCII encoding producing one byte per
		/// character.
		/// </summary>
		private void WriteAscii(Stream output, string text)
		{
			output.Write(System.Text.Encoding.ASCII.GetBytes(text), 0, text.Length);
		}

		/// <summary>
		/// Scales a 0..255 sample to 0..maxSampleValue with rounding: sample 128 at maxval 1023
		/// gives (130944+127)/255 = 514; values above one byte are written high byte first.
		/// </summary>
		private void WriteRawSample(Stream output, int sample, int maxSampleValue)
		{
			int value = (sample * maxSampleValue + 127) / 255;
			if (maxSampleValue > 0xFF) output.WriteByte((byte)(value >> 8));
			output.WriteByte((byte)value);
		}

		/// <summary>
		/// Rec. 709 luma weights, with 0.5 added so that the byte cast rounds to nearest; the
		/// weights sum to 1, so a white pixel gives exactly 255.
		/// </summary>
		private byte ColorBgraToGray(ColorBgra bgra)
		{
			return (byte)(0.2126 * bgra.R + 0.7152 * bgra.G + 0.0722 * bgra.B + 0.5);
		}

		/// <summary>
		/// Scratch space for TextAddDecimal; an int needs at most 10 digits.
		/// </summary>
		byte[] decimalBuffer = new byte[20];

		/// <summary>
		/// Appends value in decimal to text at textLen and returns the new length. Digits are
		/// produced least significant first into decimalBuffer and then copied in reverse, so 305
		/// is buffered as 5,0,3 and written as 3,0,5; zero or a negative value writes a single '0'.
		/// </summary>
		private int TextAddDecimal(byte[] text, int textLen, int value)
		{
			int i = 0;
			if (value > 0)
			{
				do 
				{
					decimalBuffer[i++] = (byte)('0' +  value % 10);
					value /= 10;
				} while (value > 0);
			}
			else
			{
				decimalBuffer[i++] = (byte)'0';
			}
			while (i > 0)
				text[textLen++] = decimalBuffer[--i];
		
			return textLen;
		}
	}
}
