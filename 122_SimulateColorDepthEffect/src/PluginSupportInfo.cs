using System;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;

namespace SimulateColorDepthEffect
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get 
            { 
                return "Sample Author"; 
            }
        }

        /// <summary>
        /// Indexing [0] requires the assembly to carry an AssemblyCopyrightAttribute; DisplayName
        /// has the same requirement for AssemblyProductAttribute.
        /// </summary>
        public string Copyright
        {
            get 
            { 
                Assembly custom = GetType().Assembly;
                return ((AssemblyCopyrightAttribute)custom.GetCustomAttributes(typeof(AssemblyCopyrightAttribute),false)[0]).Copyright; 
            }
        }

        public string DisplayName
        {
            get 
            { 
                Assembly custom = GetType().Assembly;
                return ((AssemblyProductAttribute)custom.GetCustomAttributes(typeof(AssemblyProductAttribute),false)[0]).Product;
            }
        }

        public Version Version
        {
            get 
            { 
                return GetType().Assembly.GetName().Version; 
            }
        }

        public Uri WebsiteUri
        {
            get 
            { 
                return new Uri("http://plugins.example"); 
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Simulate Color Depth")]
    public class SimulateColorDepthEffectPlugin : Effect
    {
        public static string StaticName
        {
            get
            {
                return "Simulate Color Depth";
            }
        }

        public static System.Drawing.Image StaticIcon
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Map, Offset, Divisor and Type form the ThresholdMaps entry chosen by DitherMethod; they
        /// are set together on each OnSetRenderInfo call.
        /// </summary>
        private int[][] Map = null;
        private int[] Offset = null;
        private int Divisor;
        private DitherType Type;
        ThresholdMaps ThresholdMaps = new ThresholdMaps();
        /// <summary>
        /// Working copy of the source that Desaturate and error diffusion change in place; it is
        /// replaced on each OnSetRenderInfo call.
        /// </summary>
        Surface SrcClone = null;
        int BitDepth = 0;
        int DitherMethod = 0;
        bool Dither = true;

        public SimulateColorDepthEffectPlugin()
            : base(SimulateColorDepthEffectPlugin.StaticName, SimulateColorDepthEffectPlugin.StaticIcon, PaintDotNet.Effects.SubmenuNames.Photo, EffectFlags.Configurable)
        {
            // The dialog and the renderer share this one object, so a token's index names the same
            // entry in both.
            ThresholdMaps.Load();
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new bdform(ThresholdMaps);
        }
        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            base.OnSetRenderInfo (parameters, dstArgs, srcArgs);

            BitDepthConfigToken token = parameters as BitDepthConfigToken;
            Dither = token.dither;
            DitherMethod = token.index;
            BitDepth = token.bitdepth;
            Map = ThresholdMaps.GetMap(DitherMethod);
            Offset = ThresholdMaps.GetOffset(DitherMethod);
            Divisor = ThresholdMaps.GetDivisor(DitherMethod);
            Type = ThresholdMaps.GetDitherType(DitherMethod);
            // Cloning here lets Render change pixels without touching the real source surface.
            SrcClone = srcArgs.Surface.Clone(); // store a copy of the source surface
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            // The selection limits error diffusion: error is spread only onto pixels inside it.
            PdnRegion srcRegion = EnvironmentParameters.GetSelection(srcArgs.Bounds);
            for (int i = startIndex; i < startIndex + length; i++)
            {
                System.Drawing.Rectangle rect = rois[i];

                // Modes 3, 7 and 9 to 14 are colour modes and the rest are grey; OrderedDithering
                // quantises each channel separately, so the clone is desaturated first to keep
                // grey modes grey.
                if (BitDepth != 3 && BitDepth != 7 && BitDepth < 9)
                    new UnaryPixelOps.Desaturate().Apply(SrcClone, rois[i]);

                if (Dither)
                {
                    if (Type == DitherType.ErrorDiffusion)
                    {
                        ErrorDiffusionSimple error = new ErrorDiffusionSimple(Divisor, Map, Offset);
                        error.ProcessDither(SrcClone, dstArgs.Surface, srcRegion, rect, BitDepth);
                    }
                    else
                    {
                        OrderedDithering ord = new OrderedDithering(Map, Divisor);
                        ord.ApplyDither(SrcClone, dstArgs.Surface, rect, BitDepth);
                    }
                }
                else
                {
                    Dithering.NoDithering(SrcClone, dstArgs.Surface, rect, BitDepth);
                }
            }
        }
    }

    /// <summary>
    /// Quantises each pixel and adds the weighted difference from its original to neighbours on the
    /// right and below. Row 0 of the multiplier map weights the pixels directly to the right. Each
    /// later row r weights row y + r, starting at column x + offset[r]. The default map sends 7 to
    /// the right, then 3, 5 and 1 starting one column left, all over 16.
    /// </summary>
    class ErrorDiffusionSimple
    {
        int divisor = 16;
        int[][] multiply = { new int[] { 7 }, new int[] { 3, 5, 1 } };
        int[] offset = { 0, -1 }; //offset may be minus value

        internal ErrorDiffusionSimple()
        {
        }

        internal ErrorDiffusionSimple(int divisor, int[][] multiply, int[] offset)
        {
            this.divisor = divisor;
            this.multiply = multiply;
            this.offset = offset;
        }

        /// <summary>
        /// Each source pixel is read after earlier pixels have pushed error into it, so error
        /// builds up along the scan; neighbours are written back into src, so the caller must pass
        /// a surface it may change.
        /// </summary>
        internal unsafe void ProcessDither(Surface src, Surface dst, PdnRegion reg, System.Drawing.Rectangle rect, int BitDepth)
        {
            int stop, i, j;
            

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    ColorBgra src_col = *src.GetPointAddressUnchecked(x, y);
                    ColorBgra dst_col = Dithering.GetClosestColor(src_col, BitDepth);
                    stop = x + multiply[0].Length;
                    // Weight k of row 0 goes to column x + 1 + k on the same row.
                    for (int _x = x + 1; _x <= stop; _x++) //first maps
                    {
                        i = _x - 1 - x;
                        if (multiply[0][i] != 0 && reg.IsVisible(_x, y))
                            *src.GetPointAddress(_x, y) = errorDiffuse(src_col, dst_col, *src.GetPointAddress(_x, y), multiply[0][i]);
                    }

                    for (int square = 1; square < multiply.Length; square++) // rest map
                    {
                        // For row 1 of the default map, offset -1 makes the loop cover columns x -
                        // 1 to x + 1 with weights 3, 5 and 1.
                        int offsetsq = offset[square];
                        stop = offsetsq + multiply[square].Length;
                        for (int sy = offsetsq; sy < stop; sy++)
                        {
                            i = x + sy; 
                            j = offsetsq * -1 + sy; 
                            // Zero weights and neighbours outside the selection are skipped.
                            if (multiply[square][j] != 0 && reg.IsVisible(i, y + square))
                            {
                                *src.GetPointAddress(i, y + square) = errorDiffuse(src_col, dst_col, *src.GetPointAddress(i, y + square), multiply[square][j]);
                            }
                        }
                    }
                    *dst.GetPointAddressUnchecked(x, y) = dst_col;
                }
            }
        }

        /// <summary>
        /// Error is the original colour minus the chosen one, per channel, scaled by multiplier /
        /// divisor with integer division that truncates toward zero: original B 100, chosen 85,
        /// weight 7 and divisor 16 give 7 * 15 / 16 = 6 added to the neighbour.
        /// </summary>
        private ColorBgra errorDiffuse(ColorBgra c1, ColorBgra c2, ColorBgra c3, int multiplier)
        {
            int error_b = (int)(c1.B - c2.B);
            int error_g = (int)(c1.G - c2.G);
            int error_r = (int)(c1.R - c2.R);

            return ColorBgra.FromBgr(
                Clamp(c3.B + multiplier * error_b / divisor),
                Clamp(c3.G + multiplier * error_g / divisor),
                Clamp(c3.R + multiplier * error_r / divisor));
        }

        private byte Clamp(int b)
        {
            return Convert.ToByte(b < 0 ? 0 : (b > 255 ? 255 : b));
        }
    }


    /// <summary>
    /// Scales each channel to a whole number of palette steps plus a remainder. A threshold taken
    /// from a matrix tiled over the image decides whether the channel rounds up. The defaults are a
    /// 4 by 4 matrix holding 1 to 16.
    /// </summary>
    public class OrderedDithering
    {
        int rows = 4;
        int cols = 4;
        internal int d = 16;
        int[][] matrix = { new int[] { 1, 9, 3, 11}, new int[] { 13, 5, 15, 7 }, new int[] { 4, 12, 2, 10 }, new int[] { 16, 8, 14, 6 } };


        public OrderedDithering()
        {
        }

        public OrderedDithering(int[][] matrix, int divisor) :
            this()
        {
            this.rows = matrix.Length; 
            this.cols = matrix[0].Length;
            // The built-in Bayer map has divisor 65, so d becomes 64, matching its values 1 to 64.
            this.d = divisor-1; 
            this.matrix = matrix;
        }

        public unsafe void ApplyDither(Surface src, Surface dst, System.Drawing.Rectangle rect, int BitDepth)
        {
            // Turns level counts into step counts: 2 levels become 1 step between 0 and 255.
            int[] level = getLevel(BitDepth);
            level[0] -= 1;
            level[1] -= 1;
            double d1 = 0.00392156862745098; // 1.0 / 255.0;
            int div, rem;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                ColorBgra* p1 = dst.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* p0 = src.GetPointAddressUnchecked(rect.Left, y);
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    ColorBgra pix = *p0;
                    // The matrix is indexed by absolute image coordinates, so the pattern lines up
                    // across rectangle edges.
                    int threshold = matrix[y % rows][x % cols];

                    // With one step and d = 64, a value of 128 gives 128 / 255 * 65 = 32.6, cast
                    // to 32: 0 whole steps and remainder 32, so the pixel becomes 255 wherever the
                    // threshold is 32 or less, half of the 64 cells.
                    div = (int)(d1 * pix.R * (level[0] * d + 1));
                    rem = div / d;
                    div -= rem * d;
                    // If rem already equals the top step and the remainder passes the threshold,
                    // the product exceeds 255, and Clamp cuts it back.
                    pix.R = Clamp((rem + (div < threshold ? 0 : 1)) * 255 / level[0]);

                    div = (int)(d1 * pix.G * (level[1] * d + 1));
                    rem = div / d;
                    div -= rem * d;
                    pix.G = Clamp((rem + (div < threshold ? 0 : 1)) * 255 / level[1]);

                    div = (int)(d1 * pix.B * (level[0] * d + 1));
                    rem = div / d;
                    div -= rem * d;
                    pix.B = Clamp((rem + (div < threshold ? 0 : 1)) * 255 / level[0]);

                    *p1 = pix;

                    p0++;
                    p1++;
                }
            }
        }

        /// <summary>
        /// Returns level counts per channel, the first for red and blue and the second for green;
        /// only mode 12 differs, with 32 and 64 to match its 5-6-5 quantiser.
        /// </summary>
        private int[] getLevel(int BitDepth)
        {
            int B = 1;
            int G = 1;
            switch (BitDepth)
            {
                case 0: case 3:
                    B = G = 2;
                    break;
                case 1: case 7:
                    B = G = 4;
                    break;
                case 2: case 9:
                    B = G = 8;
                    break;
                case 4: case 10:
                    B = G = 16;
                    break;
                case 5: case 11:
                    B = G = 32;
                    break;
                case 6: case 13:
                    B = G = 64;
                    break;
                case 8: case 14:
                    B = G = 128;
                    break;
                case 12:
                    B = 32;
                    G = 64;
                    break;
            }
            return new int[2] { B, G };
        }

        private byte Clamp(int val)
        {
            return (byte)(val < 0 ? 0 : (val > 255 ? 255 : val));
        }
    }
}
