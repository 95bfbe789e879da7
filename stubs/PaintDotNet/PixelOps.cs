// Stand-in for the host's pixel operations: unary ops (identity, invert, desaturate, hue/
// saturation/lightness) and the layer blend ops, each doing the plain per-pixel work.
using System;
using System.Drawing;

namespace PaintDotNet
{
    public abstract class PixelOp
    {
        /// <summary>Applies the op to the rectangle, from src into dst.</summary>
        public abstract void Apply(Surface dst, Surface src, Rectangle roi);

        public void Apply(Surface dst, Surface src, Rectangle[] rois)
        {
            Apply(dst, src, rois, 0, rois.Length);
        }

        public void Apply(Surface dst, Surface src, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++) Apply(dst, src, rois[i]);
        }

        public void Apply(Surface dst, Surface src, PdnRegion roi)
        {
            Apply(dst, src, roi.GetRegionScansReadOnlyInt());
        }

        /// <summary>The alpha of a pixel of alpha rhs put over one of alpha lhs.</summary>
        public static byte ComputeAlpha(byte lhs, byte rhs)
        {
            return (byte)(rhs + lhs * (255 - rhs) / 255);
        }
    }

    /// <summary>An op on one pixel.</summary>
    public abstract class UnaryPixelOp : PixelOp
    {
        public abstract ColorBgra Apply(ColorBgra color);

        public override void Apply(Surface dst, Surface src, Rectangle roi)
        {
            roi.Intersect(dst.Bounds);
            roi.Intersect(src.Bounds);
            for (int y = roi.Top; y < roi.Bottom; y++)
            {
                for (int x = roi.Left; x < roi.Right; x++)
                {
                    dst[x, y] = Apply(src[x, y]);
                }
            }
        }

        /// <summary>Applies the op in place.</summary>
        public void Apply(Surface surface, Rectangle roi)
        {
            Apply(surface, surface, roi);
        }
    }

    /// <summary>An op combining two pixels: lhs (below) and rhs (on top).</summary>
    public abstract class BinaryPixelOp : PixelOp
    {
        public abstract ColorBgra Apply(ColorBgra lhs, ColorBgra rhs);

        /// <summary>Puts src over dst in the rectangle.</summary>
        public override void Apply(Surface dst, Surface src, Rectangle roi)
        {
            roi.Intersect(dst.Bounds);
            roi.Intersect(src.Bounds);
            for (int y = roi.Top; y < roi.Bottom; y++)
            {
                for (int x = roi.Left; x < roi.Right; x++)
                {
                    dst[x, y] = Apply(dst[x, y], src[x, y]);
                }
            }
        }

        public void Apply(Surface dst, Surface lhs, Surface rhs, Rectangle roi)
        {
            roi.Intersect(dst.Bounds);
            for (int y = roi.Top; y < roi.Bottom; y++)
            {
                for (int x = roi.Left; x < roi.Right; x++)
                {
                    dst[x, y] = Apply(lhs[x, y], rhs[x, y]);
                }
            }
        }

        public unsafe void Apply(ColorBgra* dst, ColorBgra* src, int length)
        {
            for (int i = 0; i < length; i++) dst[i] = Apply(dst[i], src[i]);
        }

        public unsafe void Apply(ColorBgra* dst, ColorBgra* lhs, ColorBgra* rhs, int length)
        {
            for (int i = 0; i < length; i++) dst[i] = Apply(lhs[i], rhs[i]);
        }
    }

    public static class UnaryPixelOps
    {
        /// <summary>Copies the pixel as it is.</summary>
        public class Identity : UnaryPixelOp
        {
            public override ColorBgra Apply(ColorBgra color)
            {
                return color;
            }
        }

        /// <summary>Inverts red, green and blue; keeps alpha.</summary>
        public class Invert : UnaryPixelOp
        {
            public override ColorBgra Apply(ColorBgra color)
            {
                return ColorBgra.FromBgra((byte)(255 - color.B), (byte)(255 - color.G), (byte)(255 - color.R), color.A);
            }
        }

        /// <summary>Grey of the pixel's intensity; keeps alpha.</summary>
        public class Desaturate : UnaryPixelOp
        {
            public override ColorBgra Apply(ColorBgra color)
            {
                byte i = color.GetIntensityByte();
                return ColorBgra.FromBgra(i, i, i, color.A);
            }
        }

        /// <summary>
        /// Shifts hue by hueDelta degrees, scales saturation by satDelta percent (100 = unchanged)
        /// and moves lightness by lightness (-100..100); keeps alpha.
        /// </summary>
        public class HueSaturationLightness : UnaryPixelOp
        {
            private readonly int hueDelta;
            private readonly int satFactor;
            private readonly int lightness;

            public HueSaturationLightness(int hueDelta, int satDelta, int lightness)
            {
                this.hueDelta = hueDelta;
                this.satFactor = satDelta;
                this.lightness = lightness;
            }

            public override ColorBgra Apply(ColorBgra color)
            {
                // Lightness first: towards white for positive values, towards black for negative.
                int r = color.R, g = color.G, b = color.B;
                if (lightness > 0)
                {
                    r += (255 - r) * lightness / 100;
                    g += (255 - g) * lightness / 100;
                    b += (255 - b) * lightness / 100;
                }
                else if (lightness < 0)
                {
                    r += r * lightness / 100;
                    g += g * lightness / 100;
                    b += b * lightness / 100;
                }
                HsvColor hsv = new RgbColor(r, g, b).ToHsv();
                hsv.Hue = ((hsv.Hue + hueDelta) % 360 + 360) % 360;
                hsv.Saturation = Utility.Clamp(hsv.Saturation * satFactor / 100, 0, 100);
                RgbColor rgb = hsv.ToRgb();
                return ColorBgra.FromBgra((byte)rgb.Blue, (byte)rgb.Green, (byte)rgb.Red, color.A);
            }
        }
    }

    /// <summary>A layer blend mode: the mode's colour mix, then composited by alpha.</summary>
    public abstract class UserBlendOp : BinaryPixelOp
    {
        /// <summary>The mode's mix of one channel: lhs below, rhs on top, both 0..255.</summary>
        protected abstract int Mix(int lhs, int rhs);

        /// <summary>Composites rhs over lhs: where both are opaque the result is the mix.</summary>
        public override ColorBgra Apply(ColorBgra lhs, ColorBgra rhs)
        {
            int la = lhs.A, ra = rhs.A;
            int a = ra + la * (255 - ra) / 255;
            if (a == 0) return ColorBgra.TransparentBlack;
            return ColorBgra.FromBgra(
                Channel(lhs.B, rhs.B, la, ra, a),
                Channel(lhs.G, rhs.G, la, ra, a),
                Channel(lhs.R, rhs.R, la, ra, a),
                (byte)a);
        }

        private byte Channel(int l, int r, int la, int ra, int a)
        {
            // Both present: the mix; only the top: the top; only the bottom: the bottom.
            int both = la * ra / 255;
            int onlyTop = ra - both;
            int onlyBottom = la - both;
            int sum = Mix(l, r) * both + r * onlyTop + l * onlyBottom;
            return Utility.ClampToByte(sum / a);
        }

        public override string ToString()
        {
            return UserBlendOps.GetBlendOpFriendlyName(GetType());
        }
    }

    public static class UserBlendOps
    {
        public class NormalBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return rhs; }

            public static ColorBgra ApplyStatic(ColorBgra lhs, ColorBgra rhs)
            {
                return Instance.Apply(lhs, rhs);
            }

            private static readonly NormalBlendOp Instance = new NormalBlendOp();
        }

        public class MultiplyBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return lhs * rhs / 255; }
        }

        public class AdditiveBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return Math.Min(255, lhs + rhs); }
        }

        public class ColorBurnBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return rhs == 0 ? 0 : Math.Max(0, 255 - (255 - lhs) * 255 / rhs); }
        }

        public class ColorDodgeBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return rhs == 255 ? 255 : Math.Min(255, lhs * 255 / (255 - rhs)); }
        }

        public class ReflectBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return rhs == 255 ? 255 : Math.Min(255, lhs * lhs / (255 - rhs)); }
        }

        public class GlowBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return lhs == 255 ? 255 : Math.Min(255, rhs * rhs / (255 - lhs)); }
        }

        public class OverlayBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs)
            {
                return lhs < 128 ? 2 * lhs * rhs / 255 : 255 - 2 * (255 - lhs) * (255 - rhs) / 255;
            }
        }

        public class DifferenceBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return Math.Abs(lhs - rhs); }
        }

        public class NegationBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return 255 - Math.Abs(255 - lhs - rhs); }
        }

        public class LightenBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return Math.Max(lhs, rhs); }
        }

        public class DarkenBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return Math.Min(lhs, rhs); }
        }

        public class ScreenBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return 255 - (255 - lhs) * (255 - rhs) / 255; }
        }

        public class XorBlendOp : UserBlendOp
        {
            protected override int Mix(int lhs, int rhs) { return lhs ^ rhs; }
        }

        private static readonly Type[] blendOps =
        {
            typeof(NormalBlendOp), typeof(MultiplyBlendOp), typeof(AdditiveBlendOp), typeof(ColorBurnBlendOp),
            typeof(ColorDodgeBlendOp), typeof(ReflectBlendOp), typeof(GlowBlendOp), typeof(OverlayBlendOp),
            typeof(DifferenceBlendOp), typeof(NegationBlendOp), typeof(LightenBlendOp), typeof(DarkenBlendOp),
            typeof(ScreenBlendOp), typeof(XorBlendOp),
        };

        /// <summary>The blend op types, in menu order.</summary>
        public static Type[] GetBlendOps()
        {
            return (Type[])blendOps.Clone();
        }

        /// <summary>The op's name for a menu: its class name less "BlendOp".</summary>
        public static string GetBlendOpFriendlyName(Type opType)
        {
            string name = opType.Name;
            return name.EndsWith("BlendOp") ? name.Substring(0, name.Length - "BlendOp".Length) : name;
        }

        public static UserBlendOp CreateBlendOp(Type opType)
        {
            return (UserBlendOp)Activator.CreateInstance(opType);
        }

        public static UserBlendOp CreateDefaultBlendOp()
        {
            return new NormalBlendOp();
        }
    }

    /// <summary>The layer blend modes, in the order of UserBlendOps.GetBlendOps.</summary>
    public enum LayerBlendMode
    {
        Normal,
        Multiply,
        Additive,
        ColorBurn,
        ColorDodge,
        Reflect,
        Glow,
        Overlay,
        Difference,
        Negation,
        Lighten,
        Darken,
        Screen,
        Xor,
    }

    public static class LayerBlendModeUtil
    {
        /// <summary>The op that puts a layer of the blend mode at the opacity (0..255) over what lies below.</summary>
        public static BinaryPixelOp CreateCompositionOp(LayerBlendMode blendMode, int opacity)
        {
            UserBlendOp op = UserBlendOps.CreateBlendOp(UserBlendOps.GetBlendOps()[(int)blendMode]);
            return opacity >= 255 ? (BinaryPixelOp)op : new OpacityOp(op, opacity);
        }

        private sealed class OpacityOp : BinaryPixelOp
        {
            private readonly UserBlendOp op;
            private readonly int opacity;

            public OpacityOp(UserBlendOp op, int opacity)
            {
                this.op = op;
                this.opacity = opacity;
            }

            public override ColorBgra Apply(ColorBgra lhs, ColorBgra rhs)
            {
                return op.Apply(lhs, rhs.NewAlpha((byte)(rhs.A * Math.Max(0, opacity) / 255)));
            }
        }
    }
}
