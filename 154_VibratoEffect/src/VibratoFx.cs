/*
 * Paint.NET effect that shifts each pixel's red, green and blue values by a polynomial of the
 * pixel's position relative to the center of the selection. OnCreatePropertyCollection defines six
 * per-channel X/Y values and a scale Z, and OnCreateConfigUI labels them in French or English.
 * OnSetRenderInfo copies the chosen values into fields, and OnRender reads them for every pixel of
 * each rectangle it is given. Per pixel, the position is normalized against the selection bounds,
 * each channel gets its own weight, and the weight times Z is added to the source channel.
 */
using System.Drawing;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using ColorBgra = PaintDotNet.ColorBgra;

namespace VibratoEffect
{
    public sealed class VibratoFx : PropertyBasedEffect
    {
        /// <summary>
        /// Holds the English name of the UI culture, read once when the type initializes.
        /// OnCreateConfigUI compares it exactly with "French", and any other value gets the English
        /// labels.
        /// </summary>
        public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;

        public static Bitmap StaticImage
        {
            get
            {
                return Vibrato.Resource.Vibrato;
            }
        }

        public static string StaticName
        {
            get
            {
                return "Vibrato";
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return "Texture";
            }
        }

        /// <summary>
        /// The Configurable flag makes the host show the dialog built by OnCreateConfigUI before
        /// rendering.
        /// </summary>
        public VibratoFx()
            : base(VibratoFx.StaticName, VibratoFx.StaticImage, VibratoFx.StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// These names key the property collection, the UI labels and the token reads in
        /// OnSetRenderInfo, so all three must use the same member.
        /// </summary>
        public enum PropertyNames
        {
            RZoomX,
            RZoomY,
            GZoomX,
            GZoomY,
            BZoomX,
            BZoomY,
            Zcoef,
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Each zoom value defaults to 1.0 within -30..30. In OnRender it sets where its
            // channel's weight crosses zero: at kx = ±X and ky = ±Y.
            props.Add(new DoubleProperty(PropertyNames.RZoomX, 1.0, -30.0, 30.0));
            props.Add(new DoubleProperty(PropertyNames.RZoomY, 1.0, -30.0, 30.0));
            props.Add(new DoubleProperty(PropertyNames.GZoomX, 1.0, -30.0, 30.0));
            props.Add(new DoubleProperty(PropertyNames.GZoomY, 1.0, -30.0, 30.0));
            props.Add(new DoubleProperty(PropertyNames.BZoomX, 1.0, -30.0, 30.0));
            props.Add(new DoubleProperty(PropertyNames.BZoomY, 1.0, -30.0, 30.0));
            // Z converts the unitless weight into a color offset. It defaults to 200 with range
            // 1..2000, so larger values make stronger bands.
            props.Add(new DoubleProperty(PropertyNames.Zcoef, 200.0, 1.0, 2000.0));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);
            if (VibratoFx.CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.RZoomX, ControlInfoPropertyNames.DisplayName, "Canal ROUGE:Zoom X");
                configUI.SetPropertyControlValue(PropertyNames.RZoomY, ControlInfoPropertyNames.DisplayName, "Canal ROUGE:Zoom Y");
                configUI.SetPropertyControlValue(PropertyNames.GZoomX, ControlInfoPropertyNames.DisplayName, "Canal VERT:Zoom X");
                configUI.SetPropertyControlValue(PropertyNames.GZoomY, ControlInfoPropertyNames.DisplayName, "Canal VERT:Zoom Y");
                configUI.SetPropertyControlValue(PropertyNames.BZoomX, ControlInfoPropertyNames.DisplayName, "Canal BLEU:Zoom X");
                configUI.SetPropertyControlValue(PropertyNames.BZoomY, ControlInfoPropertyNames.DisplayName, "Canal BLEU:Zoom Y");
                configUI.SetPropertyControlValue(PropertyNames.Zcoef, ControlInfoPropertyNames.DisplayName, "Coefficient d'ajustement (Z)");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.RZoomX, ControlInfoPropertyNames.DisplayName, "Red Chanel:Zoom X");
                configUI.SetPropertyControlValue(PropertyNames.RZoomY, ControlInfoPropertyNames.DisplayName, "Red Chanel:Zoom Y");
                configUI.SetPropertyControlValue(PropertyNames.GZoomX, ControlInfoPropertyNames.DisplayName, "Green Chanel:Zoom X");
                configUI.SetPropertyControlValue(PropertyNames.GZoomY, ControlInfoPropertyNames.DisplayName, "Green Chanel:Zoom Y");
                configUI.SetPropertyControlValue(PropertyNames.BZoomX, ControlInfoPropertyNames.DisplayName, "Blue Chanel:Zoom X");
                configUI.SetPropertyControlValue(PropertyNames.BZoomY, ControlInfoPropertyNames.DisplayName, "Blue Chanel:Zoom Y");
                configUI.SetPropertyControlValue(PropertyNames.Zcoef, ControlInfoPropertyNames.DisplayName, "Adjustment factor (Z)");
            }

            configUI.SetPropertyControlValue(PropertyNames.RZoomX,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            configUI.SetPropertyControlValue(PropertyNames.RZoomY,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            configUI.SetPropertyControlValue(PropertyNames.GZoomX,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            configUI.SetPropertyControlValue(PropertyNames.GZoomY,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            configUI.SetPropertyControlValue(PropertyNames.BZoomX,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            configUI.SetPropertyControlValue(PropertyNames.BZoomY,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            configUI.SetPropertyControlValue(PropertyNames.BZoomY,
                                             ControlInfoPropertyNames.DisplayUnits,
                                             true);
            return configUI;
        }

        /////// Configuration
        double vRX; double vRY;
        /// <summary>
        /// These fields are written only in OnSetRenderInfo, before any rendering, and OnRender
        /// only reads them, so concurrent render calls see the same settings.
        /// </summary>
        double vGX; double vGY;
        double vBX; double vBY;
        double vZ;

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken,
                                                RenderArgs dstArgs,
                                                RenderArgs srcArgs)
        {
            vRX = newToken.GetProperty<DoubleProperty>(PropertyNames.RZoomX).Value;
            vRY = newToken.GetProperty<DoubleProperty>(PropertyNames.RZoomY).Value;
            vGX = newToken.GetProperty<DoubleProperty>(PropertyNames.GZoomX).Value;
            vGY = newToken.GetProperty<DoubleProperty>(PropertyNames.GZoomY).Value;
            vBX = newToken.GetProperty<DoubleProperty>(PropertyNames.BZoomX).Value;
            vBY = newToken.GetProperty<DoubleProperty>(PropertyNames.BZoomY).Value;
            vZ = newToken.GetProperty<DoubleProperty>(PropertyNames.Zcoef).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender (Rectangle[] rois, int startIndex , int length )
        {
            // Handles only the slice rois[startIndex] through rois[startIndex + length - 1]. Other
            // slices may be rendered by separate calls on other threads, and each call writes only
            // the pixels of its own rectangles.
            for (int ri = startIndex; ri < startIndex + length; ++ri)
            {
                Rectangle roi = rois[ri];
                
                Surface src = SrcArgs.Surface;
                Surface dst = DstArgs.Surface;

                EnvironmentParameters.GetSelection(src.Bounds);
                Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

                double px;
                double py;

                // px and py are the center of the selection's bounding box. For example, Left =
                // 100 and Right = 300 give px = 100 + 200 / 2 = 200.
                px = ((double)(selection.Right - selection.Left) / 2.0 + (double)selection.Left);
                py = ((double)(selection.Bottom - selection.Top) / 2.0 + (double)selection.Top);

                ColorBgra pixel = EnvironmentParameters.PrimaryColor ;

                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    for (int x = roi.Left; x < roi.Right; ++x)
                    {

                        double wR = 0.0;
                        double wG = 0.0;
                        double wB = 0.0;

                        // Normalizes x so that the selection's left edge maps to -1, its center to
                        // 0 and its Right bound to +1. With px = 200 and Left = 100, x = 100 gives
                        // -1 and x = 250 gives 0.5. Pixels outside the selection give values
                        // beyond that range.
                        double kx = ((double)x - px) / (px - (double)selection.Left);
                        double ky = ((double)y - py) / (py - (double)selection.Top);

                        // The weight is zero along the diagonal kx = ky and on the lines kx = ±vRX
                        // and ky = ±vRY, with a change of sign across each line. For example, kx =
                        // 0.5, ky = 0 and vRX = vRY = 1 give 0.5 · -0.5 · 1.5 · -1 · 1 = 0.375,
                        // and with Z = 200 that becomes an offset of 75.
                        wR = wR + (kx - ky) * (kx - vRX) * (kx + vRX) * (ky - vRY) * (ky + vRY);
                        wG = wG + (kx - ky) * (kx - vGX) * (kx + vGX) * (ky - vGY) * (ky + vGY);
                        wB = wB + (kx - ky) * (kx - vBX) * (kx + vBX) * (ky - vBY) * (ky + vBY);

                        // Reads the source at the pixel's own integer coordinates. Only R, G and B
                        // are changed afterwards, so alpha passes through from the source.
                        pixel = src.GetBilinearSample(x, y);
                        // The int sum is cast back to byte, which keeps its low 8 bits, so results
                        // wrap rather than clamp. For example, R = 200 plus an offset of 75 gives
                        // 275, which is stored as 19.
                        pixel.R = (byte)(pixel.R + (byte)(wR * vZ));
                        pixel.G = (byte)(pixel.G + (byte)(wG * vZ));
                        pixel.B = (byte)(pixel.B + (byte)(wB * vZ));

                        // Writes only to the destination surface, so the source stays unchanged
                        // for every other pixel and rectangle that reads it.
                        dst[x, y] = pixel;
                    }
                }
            }
        }
    }
}
