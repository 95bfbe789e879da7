/*
 * Quantises colours to a reduced palette. NoDithering walks a rectangle row by row with raw
 * pointers into both surfaces and writes each pixel's GetClosestColor result. GetClosestColor
 * picks one of fifteen quantisers by mode index 0 to 14 and returns the colour unchanged for any
 * other index. Each quantiser either treats the three channels separately or sums them into one
 * grey value. In both cases integer division drops the low part and a scale factor stretches the
 * remaining steps back over 0 to 255. The division is integer, so Math.Floor always receives a
 * whole number.
 */
using System;
using PaintDotNet;

namespace SimulateColorDepthEffect
{
    static class Dithering
    {
        /// <summary>
        /// The rectangle must lie inside both surfaces, because the unchecked pointers are advanced
        /// in step across each row with no bounds checks.
        /// </summary>
        internal unsafe static void NoDithering(Surface src, Surface dst, System.Drawing.Rectangle rect, int BitDepth)
        {
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                ColorBgra* ptr2 = dst.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* ptr = src.GetPointAddressUnchecked(rect.Left, y);
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    *ptr2 = GetClosestColor(*ptr, BitDepth);
                    ptr2++;
                    ptr++;
                }
            }
        }

        internal static ColorBgra GetClosestColor(ColorBgra c, int BitDepth)
        {
            switch (BitDepth)
            {
                case 0:
                    return bit1(c);
                case 1:
                    return bit2(c);
                case 2:
                    return bit3(c);
                case 3:
                    return bit3rgb(c);
                case 4:
                    return bit4(c);
                case 5:
                    return bit5(c);
                case 6:
                    return bit6(c);
                case 7:
                    return bit6rgb(c);
                case 8:
                    return bit7(c);
                case 9:
                    return bit9(c);
                case 10:
                    return bit12(c);
                case 11:
                    return bit15(c);
                case 12:
                    return bit16(c);
                case 13:
                    return bit18(c);
                case 14:
                    return bit21(c);
            }
            return c;
        }

        /// <summary>
        /// Gives 128 levels per channel: c.B / 2 runs 0 to 127, and 127 * 2.007875 is just over
        /// 255, so the top step lands on 255.
        /// </summary>
        internal static ColorBgra bit21(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 2)) * 2.007875);
            byte G = (byte)(Math.Floor((double)(c.G / 2)) * 2.007875);
            byte R = (byte)(Math.Floor((double)(c.R / 2)) * 2.007875);
            return ColorBgra.FromBgr(B, G, R);
        }
        internal static ColorBgra bit18(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 4)) * 4.04762);
            byte G = (byte)(Math.Floor((double)(c.G / 4)) * 4.04762);
            byte R = (byte)(Math.Floor((double)(c.R / 4)) * 4.04762);
            return ColorBgra.FromBgr(B, G, R);
        }
        /// <summary>
        /// Blue and red keep 32 levels and green keeps 64, as in a 5-6-5 pixel layout; green reuses
        /// the bit18 scaling.
        /// </summary>
        internal static ColorBgra bit16(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 8)) * 8.225806);
            byte G = (byte)(Math.Floor((double)(c.G / 4)) * 4.04762);
            byte R = (byte)(Math.Floor((double)(c.R / 8)) * 8.225806);
            return ColorBgra.FromBgr(B, G, R);
        }
        internal static ColorBgra bit15(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 8)) * 8.225806);
            byte G = (byte)(Math.Floor((double)(c.G / 8)) * 8.225806);
            byte R = (byte)(Math.Floor((double)(c.R / 8)) * 8.225806);
            return ColorBgra.FromBgr(B, G, R);
        }
        /// <summary>
        /// Gives 16 levels per channel with exact scaling: 200 / 16 = 12 and 12 * 17 = 204, while
        /// 15 * 17 = 255.
        /// </summary>
        internal static ColorBgra bit12(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 16)) * 17);
            byte G = (byte)(Math.Floor((double)(c.G / 16)) * 17);
            byte R = (byte)(Math.Floor((double)(c.R / 16)) * 17);
            return ColorBgra.FromBgr(B, G, R);
        }
        /// <summary>
        /// Gives 8 levels per channel: 100 / 32 = 3, and 3 * 36.428571 = 109.3, which the cast cuts
        /// to 109.
        /// </summary>
        internal static ColorBgra bit9(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 32)) * 36.428571);
            byte G = (byte)(Math.Floor((double)(c.G / 32)) * 36.428571);
            byte R = (byte)(Math.Floor((double)(c.R / 32)) * 36.428571);
            return ColorBgra.FromBgr(B, G, R);
        }
        internal static ColorBgra bit7(ColorBgra c)
        {
            // The grey sum reaches 765/6 = 127, and 127*2.007875 is about 255; this mode clamps
            // instead of casting.
            byte G = Int32Util.ClampToByte((int)(Math.Floor((double)((c.R + c.G + c.B) / 6)) * 2.007875));
            return ColorBgra.FromBgr(G, G, G);
        }
        /// <summary>
        /// Gives 4 levels per channel, each landing on 0, 85, 170 or 255.
        /// </summary>
        internal static ColorBgra bit6rgb(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 64)) * 85);
            byte G = (byte)(Math.Floor((double)(c.G / 64)) * 85);
            byte R = (byte)(Math.Floor((double)(c.R / 64)) * 85);
            return ColorBgra.FromBgr(B, G, R);
        }
        /// <summary>
        /// Works on the channel sum, which is at most 765; 765 / 12 = 63, giving 64 grey levels.
        /// </summary>
        internal static ColorBgra bit6(ColorBgra c)
        {
            byte G = (byte)(Math.Floor((double)((c.R + c.G + c.B) / 12)) * 4.04762);
            return ColorBgra.FromBgr(G, G, G);
        }
        internal static ColorBgra bit5(ColorBgra c)
        {
            byte G = (byte)(Math.Floor((double)((c.R + c.G + c.B) / 24)) * 8.225806);
            return ColorBgra.FromBgr(G, G, G);
        }
        /// <summary>
        /// A sum of 600 gives 600 / 48 = 12 and 12 * 17 = 204; the largest sum, 765, gives 15 and
        /// 255.
        /// </summary>
        internal static ColorBgra bit4(ColorBgra c)
        {
            byte G = (byte)(Math.Floor((double)((c.R + c.G + c.B) / 48)) * 17);
            return ColorBgra.FromBgr(G, G, G);
        }
        /// <summary>
        /// Each channel becomes 0 below 128 and 255 from 128 up, which gives eight colours.
        /// </summary>
        internal static ColorBgra bit3rgb(ColorBgra c)
        {
            byte B = (byte)(Math.Floor((double)(c.B / 128)) * 255);
            byte G = (byte)(Math.Floor((double)(c.G / 128)) * 255);
            byte R = (byte)(Math.Floor((double)(c.R / 128)) * 255);
            return ColorBgra.FromBgr(B, G, R);
        }
        /// <summary>
        /// The sum divided by 96 is at most 765 / 96 = 7, so there are eight grey levels.
        /// </summary>
        internal static ColorBgra bit3(ColorBgra c)
        {
            byte G = (byte)(Math.Floor((double)((c.R + c.G + c.B) / 96)) * 36.428571);
            return ColorBgra.FromBgr(G, G, G);
        }
        /// <summary>
        /// The sum divided by 192 runs 0 to 3, giving a grey of 0, 85, 170 or 255.
        /// </summary>
        internal static ColorBgra bit2(ColorBgra c)
        {
            byte G = (byte)(Math.Floor((double)((c.R + c.G + c.B) / 192)) * 85);
            return ColorBgra.FromBgr(G, G, G);
        }
        /// <summary>
        /// Produces black or white: a sum of 384 or more gives 255, and anything less gives 0.
        /// </summary>
        internal static ColorBgra bit1(ColorBgra c)
        {
            byte G = (byte)(Math.Floor((double)((c.R + c.G + c.B) / 384)) * 255);
            return ColorBgra.FromBgr(G, G, G);
        }
    }
}
