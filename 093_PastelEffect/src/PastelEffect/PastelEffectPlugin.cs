/*
 * Implements a Paint.NET artistic effect that first runs the oil painting effect over each region,
 * then reworks every pixel of that result in HSV space. Hue is snapped to 10-degree steps and
 * brightness is lifted into a narrow light band, which gives flat, pale tones. The two user
 * properties feed the oil pass as brush size and coarseness. OnSetRenderInfo copies their values
 * into fields before rendering. OnRender hands each rectangle to Render, which converts every
 * pixel to HSV and back and writes it into the destination surface.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PastelEffect
{
    /// <summary>
    /// Supplies the plugin's about information by reading assembly-level attributes; each lookup
    /// takes element 0 of the result, so the attribute must be declared on the assembly.
    /// </summary>
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string Copyright
        {
            get
            {
                return ((AssemblyDescriptionAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)[0]).Description;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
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
                return new Uri("http://www.elvoza.com/pdn");
            }
        }
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Pastel")]
    public class PastelEffectPlugin : PropertyBasedEffect
    {

            public static string StaticName
            {
            get
            {
                return "Pastel";
            }
        }


/// <summary>
/// Each read loads a new Bitmap from the embedded resource PastelIcon.png, resolved against this
/// type's namespace.
/// </summary>
public static Image StaticIcon
            {
            get
            {
                return new Bitmap(typeof(PastelEffectPlugin), "PastelIcon.png");
            }
        }

/// <summary>
/// These defaults mirror the property defaults, and OnSetRenderInfo overwrites both before
/// rendering.
/// </summary>
int Amount1 = 3;
int Amount2 = 50;
        PropertyCollection oilPaintProps;
/// <summary>
/// One oil-painting instance is reused for every rectangle, which is why Render locks on it.
/// </summary>
OilPaintingEffect oilPaintEffect = new OilPaintingEffect();

        public PastelEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Artistic, EffectFlags.Configurable)
        {
        }

        public enum PropertyNames
        {
            Amount1,
            Amount2
        }
        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();

            // Pastel Size defaults to 3 within the range 1 to 8, and is passed to the oil pass as
            // brush size.
            props.Add(new Int32Property(PropertyNames.Amount1, 3, 1, 8));
            // Roughness defaults to 50 within the range 3 to 255, and is passed to the oil pass as
            // coarseness.
            props.Add(new Int32Property(PropertyNames.Amount2, 50, 3, 255));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Pastel Size");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Roughness");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }


        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "ElvoZa's Pastel Effect v4.0";
            base.OnCustomizeConfigUIWindowProperties(props);


        }

        /// <summary>
        /// Renders the slice from rois[startIndex] through rois[startIndex + length - 1], one
        /// rectangle at a time.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {


            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {

                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }


private unsafe void Render(Surface dst, Surface src, Rectangle rect)
{
    double H = 0;
    double S = 0;
    double V = 0;
    // With 36 hue buckets, SortingValue is 360 / 36 = 10 degrees per bucket.
    double aVal = Convert.ToDouble(36);
    double rounded;
    double anothervar;
    anothervar = 1;
    double param3 = Convert.ToDouble(30);
    double SortingValue = Convert.ToDouble(360) / aVal;

    lock (oilPaintEffect)
    {
    //simple oil painting filter
    oilPaintProps = oilPaintEffect.CreatePropertyCollection();
    PropertyBasedEffectConfigToken oilToken = new PropertyBasedEffectConfigToken(oilPaintProps);
    oilToken.SetPropertyValue(OilPaintingEffect.PropertyNames.BrushSize, Amount1);
    oilToken.SetPropertyValue(OilPaintingEffect.PropertyNames.Coarseness, Amount2);

    // The oil-paint pass writes its result into dst for this rectangle. The loop below then reads
    // and rewrites dst in place, so the paint must run first. The shared oil-paint effect is held
    // by one rectangle at a time.
    oilPaintEffect.SetRenderInfo(oilToken, new RenderArgs(dst), new RenderArgs(src));
    oilPaintEffect.Render(new Rectangle[] { rect }, 0, 1);
    }
    for (int y = rect.Top; y < rect.Bottom; ++y)
    {
        // Cancellation is checked once per row, so rows not yet reached keep the oil-painted
        // pixels.
        if (IsCancelRequested) return;
        ColorBgra* pixel = dst.GetPointAddressUnchecked(rect.Left, y);
        for (int x = rect.Left; x < rect.Right; ++x)
        {
            ColorBgra col = *pixel;
            EvanRGBtoHSV(col.R, col.G, col.B, ref H, ref S, ref V);
            // Snaps hue to the nearest multiple of 10: 123 becomes 120, and 357 becomes 360, which
            // the HSV-to-RGB step wraps to 0. Math.Round rounds halves to even, so 125 becomes
            // 120. Gray pixels carry H = -999, but their S is 0, so the snapped hue is ignored.
            rounded = Convert.ToDouble((SortingValue) * System.Math.Round(H / SortingValue));
            // anothervar is 1, so saturation passes through unchanged.
            S = S / anothervar;
            // With param3 = 30, these steps compute V/3 + 0.8. For example, V = 0.3 gives 0.1 +
            // 0.8 = 0.9, while any V of 0.6 or more reaches at least 1 and is clamped, so output
            // brightness stays between 0.8 and 1.
            V = V * 100;
            V = V / (param3 * 10);
            V = V + 1 - param3 / 100 + 0.1; 
            if (V > 1) { V = 1; }
            // col is a copy of the pixel, so alpha is kept and only R, G and B are replaced before
            // the write-back.
            EvanHSVtoRGB(rounded, S, V, ref col.R, ref col.G, ref col.B);
            *pixel = col;
            ++pixel;
        }
    }
}


        private void EvanHSVtoRGB(double H, double S, double V, ref byte bR, ref byte bG, ref byte bB)
        {

            // Zero saturation or the -999 gray marker yields three equal channels of V * 255,
            // truncated.
            if (S == 0 | H == -999)
            {

                bR = bG = bB = (byte)(int)((V) * 255);
                return;
            }

            // Only hues of 360 or more are wrapped, so 360 maps to sector 0 instead of falling
            // outside the six sector cases.
            if (H >= 360)
                H = AngleConstrain(H);

            double R = V;
            double G = V;
            double B = V;
            double fraction = 0;
            double I = Math.Floor((H) / 60);

            fraction = ((H) / 60 - I);

            double M = V * (1 - S);
            double N = V * (1 - fraction * S);
            double k = V * (1 - (1 - fraction) * S);
            if (I == 0)
            {
                R = V; G = k; B = M;
            }
            else if (I == 1)
            {
                R = N; G = V; B = M;
            }
            else if (I == 2)
            {
                R = M; G = V; B = k;
            }
            else if (I == 3)
            {
                R = M; G = N; B = V;
            }
            else if (I == 4)
            {
                R = k; G = M; B = V;
            }
            else if (I == 5)
            {
                R = V; G = M; B = N;
            }

            // The casts truncate, so 0.9 * 255 = 229.5 becomes 229, not 230.
            int rRed = (int)(R * 255);
            int rGreen = (int)(G * 255);
            int rBlue = (int)(B * 255);

            bR = (byte)rRed;
            bG = (byte)rGreen;
            bB = (byte)rBlue;
            return;
        }

        /// <summary>
        /// Produces V as the largest channel over 255, S as (max - min) / max, and H in degrees
        /// 0..360 based on which channel is largest; black and grays get H = -999.
        /// </summary>
        private void EvanRGBtoHSV(int R, int G, int B, ref double outH, ref double outS, ref double outV)
        {
            double nR = (double)R / 255;
            double nG = (double)G / 255;
            double nB = (double)B / 255;
            double nH;

            double nMax = EvanMax3(nR, nG, nB);
            double nMin = EvanMin3(nR, nG, nB);

            double nDif = nMax - nMin;

            outV = nMax;

            // For black, S is set to 0 and H gets the marker, which avoids dividing by a zero
            // maximum.
            if (nMax == 0)
            {
                outH = -999;
                outS = 0;
                return;
            }

            outS = nDif / nMax;

            // For gray, nDif is 0, so hue is undefined; S has already been computed as 0 here.
            if (nMax == nMin)
            {
                outH = -999;
                return;
            }

            if (nR == nMax)
            {
                nH = ((double)nG - nB) / nDif;
                outH = (double)(nH * 60);
            }
            else if (nG == nMax)
            {
                nH = 2 + (double)(nB - nR) / nDif;
                outH = (double)(nH * 60);
            }
            else
            {
                nH = 4 + (double)(nR - nG) / nDif;
                outH = (double)(nH * 60);
            }

            // The red-max case can give a negative hue: pure magenta yields (0 - 1) / 1 * 60 =
            // -60, which becomes 300.
            if (outH < 0) { outH = (double)(outH + 360); }

            return;
        }

        double EvanMax3(double x, double y, double z)
        {
            if (x > y)
            {
                if (x > z)
                { return (x); }
                else
                { return (z); }
            }

            if (y > z)
            {
                return (y);
            }
            return (z);
        }

        double EvanMin3(double x, double y, double z)
        {
            if (x < y)
            {
                if (x < z)
                { return x; }
                else
                { return z; }
            }

            if (y < z)
            {
                return y;
            }
            return z;
        }

        /// <summary>
        /// Reduces an angle to 0..360 by removing whole turns, so 730 becomes 730 - 2 * 360 = 10.
        /// </summary>
        double AngleConstrain(double MyAngle)
        {
            if (MyAngle >= 360)
            {
                MyAngle = (double)(MyAngle - Math.Floor(MyAngle / 360) * 360);
            }

            if (MyAngle < 0)
            {
                MyAngle = MyAngle + 360;
            }

            return MyAngle;
        }

    }
}
