/*
 * Paint.NET effect that fills fully transparent pixels with a fading mirror image of the content
 * above them, like a reflection on a wet floor. OnSetRenderInfo turns the dialog's percentages
 * into fractions and stores them in fields, and OnRender reads those fields. For each transparent
 * pixel, OnRender scans upward to the nearest pixel with nonzero alpha and mirrors across that
 * edge. The reflection's alpha fades linearly with the gap, and quality² supersamples are averaged
 * per pixel. The effect name and dialog labels switch to French when the UI culture's English name
 * is exactly "French".
 */
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;
using System.Collections.Generic;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Globalization;

namespace WetFloorEffect
{
    public sealed class WetFloorFx : PropertyBasedEffect
    {

        public enum PropertyNames
        {
            Distance,
            MaxAlpha,
            Offset,
            Quality,
            PCTrans
        }

        /// <summary>
        /// Read once when the type is initialized; StaticName and the dialog compare it with
        /// "French", and any other value gives English text.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        public static string StaticName
        {
            get
            {
                if (CICC == "French")
                {
                    return "Réflexion sol mouillé";
                }
                else
                {
                    return "Wet Floor reflection";
                }
            }
        }

        public static System.Drawing.Bitmap StaticImage
        {
            get
            {
                return (WetFloor.Resource.WetFloor);
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Distort;
            }
        }

        // Parameters

        private double distance;
        /// <summary>
        /// alpha holds MaxAlpha and distance holds Distance, each as a fraction (0.0001 to 1) set
        /// by OnSetRenderInfo.
        /// </summary>
        private double alpha;
        /// <summary>
        /// Offset in pixels, from -100 to 100: positive values move the mirrored sample up,
        /// skipping that many bottom rows of the object, and negative values move it down.
        /// </summary>
        private int ignore;
        /// <summary>
        /// From 1 to 5; its square is the number of supersamples per pixel.
        /// </summary>
        private int quality;
        /// <summary>
        /// When set, pixels exactly equal to the primary color are neither reflected nor kept.
        /// </summary>
        private bool pctrans;

        public WetFloorFx() : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Both percentage properties range from 0.01 to 100 and are divided by 100 in
            // OnSetRenderInfo.
            props.Add(new DoubleProperty(PropertyNames.Distance, 50, 0.01, 100));
            props.Add(new DoubleProperty(PropertyNames.MaxAlpha, 50, 0.01, 100));
            props.Add(new Int32Property(PropertyNames.Offset, 0, -100, 100));
            props.Add(new Int32Property(PropertyNames.Quality, 2, 1, 5));
            props.Add(new BooleanProperty(PropertyNames.PCTrans, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            Surface surface = EnvironmentParameters.SourceSurface;
            Bitmap bitmap = surface.CreateAliasedBitmap();
            ImageResource imageSource = ImageResource.FromImage(bitmap);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance maximum de réflexion en %");
                configUI.SetPropertyControlValue(PropertyNames.MaxAlpha, ControlInfoPropertyNames.DisplayName, "Niveau de réflexion le plus sombre en %");
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "Pixels au bas des objets à ignorer");
                configUI.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Qualité");
                configUI.SetPropertyControlValue(PropertyNames.PCTrans, ControlInfoPropertyNames.DisplayName, "Si vous utilisez la couleur primaire comme masque, cochez cette case:");
                configUI.SetPropertyControlValue(PropertyNames.PCTrans, ControlInfoPropertyNames.Description, "ON: Ne reflète pas la couleur primaire et la rend transparente.");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Maximum distance of the reflection in %");
                configUI.SetPropertyControlValue(PropertyNames.MaxAlpha, ControlInfoPropertyNames.DisplayName, "Darkest reflection in %");
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "Bottom pixels of object to ignore");
                configUI.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Quality");
                configUI.SetPropertyControlValue(PropertyNames.PCTrans, ControlInfoPropertyNames.DisplayName, "If you use the Primary color as a mask check the box:");
                configUI.SetPropertyControlValue(PropertyNames.PCTrans, ControlInfoPropertyNames.Description, "ON: Don't reflect the primary color and make it transparent.");
            }

            // The up/down buttons step by 10, while both slider steps are 1.
            configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.UpDownIncrement, (double)10);
            configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.SliderSmallChange, (double)1);
            configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.SliderLargeChange, (double)1);
            configUI.SetPropertyControlValue(PropertyNames.MaxAlpha, ControlInfoPropertyNames.UpDownIncrement, (double)10);
            configUI.SetPropertyControlValue(PropertyNames.MaxAlpha, ControlInfoPropertyNames.SliderSmallChange, (double)1);
            configUI.SetPropertyControlValue(PropertyNames.MaxAlpha, ControlInfoPropertyNames.SliderLargeChange, (double)1);
          
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Percent to fraction, for example 50 becomes 0.5.
            distance = newToken.GetProperty<DoubleProperty>(PropertyNames.Distance).Value / 100;
            alpha = newToken.GetProperty<DoubleProperty>(PropertyNames.MaxAlpha).Value / 100;
            ignore = newToken.GetProperty<Int32Property>(PropertyNames.Offset).Value;
            quality = newToken.GetProperty<Int32Property>(PropertyNames.Quality).Value;
            pctrans = newToken.GetProperty<BooleanProperty>(PropertyNames.PCTrans).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        // Main effect rendering loop
        unsafe protected override void 
            OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            PdnRegion selection = EnvironmentParameters.GetSelection(SrcArgs.Bounds);
            // The reflection is measured against the selection's bounding rectangle, not the whole
            // image.
            Rectangle bounds = EnvironmentParameters.GetSelection(SrcArgs.Bounds).GetBoundsInt();
            ColorBgra px = ColorBgra.Blue;
            ColorBgra primaryCol = EnvironmentParameters.PrimaryColor;
            
            // Quality 3 gives sa = 9. sp receives the sub-pixel offsets and col receives one color
            // per offset before they are blended; both live on the stack for this call only.
            int sa = quality * quality;
            PointF* sp = stackalloc PointF[sa];
            Utility.GetRgssOffsets(sp, sa, quality);
            ColorBgra* col = stackalloc ColorBgra[sa];

            int left = bounds.Left;
            int right = bounds.Right;
            int top = bounds.Top;
            int bottom = bounds.Bottom;
            // Reflection length in pixels: a selection 200 high with Distance 50% gives h = 100,
            // so rows 100 or more below an edge get no reflection. a is the peak alpha, 127.5 for
            // MaxAlpha 50%.
            double h = (double)bounds.Height * distance;
            double a = alpha * 255;

            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle roi = rois[i];
                for (int y = roi.Top; y < roi.Bottom; y++)
                {
                    for (int x = roi.Left; x < roi.Right; x++)
                    {
                        px = SrcArgs.Surface[x, y];
                        // Only fully transparent pixels receive a reflection; any pixel with alpha
                        // above zero is copied unchanged apart from primary-color masking.
                        if (px.A == 0)
                        {
                            for (int j = 0; j < sa; j++)
                            {
                                PointF pt = sp[j];
                                // The sample position is truncated toward zero and clamped into
                                // the selection bounds, so the scan and reads stay inside them.
                                int u = (int)(x + pt.X);
                                if (u < left) u = left;
                                if (u >= right) u = right - 1;
                                int v = (int)(y + pt.Y);
                                if (v < top) v = top;
                                if (v >= bottom) v = bottom - 1;
                                int newv;
                                int z = 0;
                                // Walks up column u from v, counting in z the transparent rows
                                // passed. It stops at the first pixel with nonzero alpha or at the
                                // selection top, and the loop condition also stops it at row 0.
                                for (newv = v; newv > 0; newv --)
                                {
                                    if (newv == bounds.Top || SrcArgs.Surface[u, newv].A != 0)
                                        break;
                                    z++;
                                }

                                // Mirrors v across the edge: with the object's lowest pixel at row
                                // newv, v = newv+1 (z = 1) reads row newv, and v = newv+3 (z = 3)
                                // reads newv−2. ignore then moves the read further up by its
                                // value.
                                int n = newv + 1 - z - ignore;
                                // The read happens only when n lies between row 0 and bottom−1.
                                if ( n >= 0 && n < bottom)
                                {
                                    px = SrcArgs.Surface[u, n];
                                    // With PCTrans on, a primary-colored source pixel counts as
                                    // transparent, so it adds nothing to the reflection.
                                    if (px == primaryCol && pctrans)
                                    {
                                        px.A = 0;
                                    }                               
                                    if (px.A > 0)
                                    {
                                        if (z < h)
                                        {
                                            // Alpha falls linearly from a at z = 0 to 0 at z = h
                                            // and is scaled by the source alpha. For example, a =
                                            // 127.5, h = 100, z = 20 and an opaque source give
                                            // 1.275 × 80 × 255 / 255 = 102.
                                            px.A = (byte)((a / h) * (h - z) * px.A / 255);
                                        }
                                        else
                                        {
                                            px.A = 0;
                                        }
                                    }
                                }
                                col[j] = px;
                            }
                            // Combines the sa sample colors into one pixel, which softens the
                            // reflection's edges.
                            px = ColorBgra.Blend(col, sa);
                        }
                        // This test also applies to pixels that were not transparent, so
                        // primary-colored areas of the image itself become transparent in the
                        // output.
                        if (px == primaryCol && pctrans)
                        {
                            px.A = 0;
                        }
 
                        // Every read comes from the source surface, so a reflection written here
                        // never feeds into another pixel's reflection.
                        DstArgs.Surface[x, y] = px;                       
                    }
                }
            }
        }
    }
}
