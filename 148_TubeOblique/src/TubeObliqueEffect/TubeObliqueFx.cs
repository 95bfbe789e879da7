/*
 * A Paint.NET distortion effect that moves each pixel of the selection's bounding box by a curved
 * amount and wraps the result within that box. The horizontal shift depends on the row through
 * cos(asin), and the vertical shift depends on the column through sin(acos). Each output pixel
 * averages several sub-pixel samples. OnCreatePropertyCollection defines six settings.
 * OnCreateConfigUI labels them in French or English. OnSetRenderInfo copies the chosen values into
 * fields, and OnRender reads those fields for each batch of rectangles.
 */
using System;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.Globalization;
using System.Drawing;
using System.CodeDom.Compiler;
using System.Resources;

namespace TubeObliqueEffect
{
    public class TubeObliqueFx : PropertyBasedEffect
    {
        /// <summary>
        /// Returns the French title only when CICC is exactly "French". A culture whose English
        /// name adds a region in parentheses, such as "French (France)", does not match and gets
        /// the English title.
        /// </summary>
        public static string StaticName
        {
            get
            {
                if (CICC == "French")
                {
                    return "Déformation cylindrique";
                }
                else
                {
                    return "TubeOblique";
                }
            }
        }
        public static Bitmap StaticImage
        {
            get
            {
                return TubeOblique.Resource.Icon;
            }
        }
        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Distort;
            }
        }

        /// <summary>
        /// EffectFlags.Configurable makes the host open the dialog built by OnCreateConfigUI before
        /// rendering.
        /// </summary>
        public TubeObliqueFx() : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        #region UI Initialization
        public enum PropertyNames
        {
            Step,
            Offset,
            AALevel,
            Centered,
            FlipH,
            FlipV
        }
        /// <summary>
        /// Read once when the type is initialized, so a UI culture change after that point leaves
        /// both the menu name and the labels unchanged.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;
        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();

            // Each axis ranges from -2 to 2. OnRender multiplies this pair by Step, so the default
            // (0, 0) produces no displacement whatever Step is.
            props.Add(new DoubleVectorProperty(PropertyNames.Offset, Pair.Create(0.0, 0.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            // Step scales Offset and has no effect of its own. Its range is 0.01 to 2000, and the
            // default is 50.
            props.Add(new DoubleProperty(PropertyNames.Step, 50.0, 0.01, 2000.0));
            // OnRender squares this level to get the number of samples per pixel, so 1 gives a
            // single sample and 5 gives 25.
            props.Add(new Int32Property(PropertyNames.AALevel, 2, 1, 5));
            props.Add(new BooleanProperty(PropertyNames.Centered, true));
            props.Add(new BooleanProperty(PropertyNames.FlipH, false));
            props.Add(new BooleanProperty(PropertyNames.FlipV, false));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // The source image is drawn beneath the offset pad, which lets the user aim the
            // direction against the picture.
            Surface src = EnvironmentParameters.SourceSurface;
            Bitmap bitmap = (src.CreateAliasedBitmap());
            ImageResource image = ImageResource.FromImage(bitmap);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.StaticImageUnderlay, image);
            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "Décallage X,Y (direction)");
                configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.DisplayName, "Facteur de pas");
                configUI.SetPropertyControlValue(PropertyNames.AALevel, ControlInfoPropertyNames.DisplayName, "Niveau de qualité (antialiasing)");
                configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.Description, "Centré");
                configUI.SetPropertyControlValue(PropertyNames.FlipH, ControlInfoPropertyNames.Description, "Torsion horizontale");
                configUI.SetPropertyControlValue(PropertyNames.FlipV, ControlInfoPropertyNames.Description, "Torsion verticale");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.DisplayName, "X,Y Offset (direction)");
                configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.DisplayName, "Steps factor");
                configUI.SetPropertyControlValue(PropertyNames.AALevel, ControlInfoPropertyNames.DisplayName, "Quality level (anti-aliasing)");
                configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.Description, "Centered");
                configUI.SetPropertyControlValue(PropertyNames.FlipH, ControlInfoPropertyNames.Description, "Horizontal Flip");
                configUI.SetPropertyControlValue(PropertyNames.FlipV, ControlInfoPropertyNames.Description, "Vertical Flip");
            }

            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Offset, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.SliderLargeChange, 1.0);
            configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.SliderSmallChange, 0.5);
            configUI.SetPropertyControlValue(PropertyNames.Step, ControlInfoPropertyNames.UpDownIncrement, 1.0);

            // The display names are blanked, so each checkbox shows only its description text.
            configUI.SetPropertyControlValue(PropertyNames.Centered, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropertyNames.FlipH, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropertyNames.FlipV, ControlInfoPropertyNames.DisplayName, String.Empty);
            return configUI;
        }
        #endregion

        #region Render

        /// <summary>
        /// These hold the last token's values between OnSetRenderInfo and the OnRender calls that
        /// follow it.
        /// </summary>
        bool centered;
        bool fliph;
        bool flipv;
        double step;
        int aalvl;
        Pair<double, double> offset;
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            step = newToken.GetProperty<DoubleProperty>(PropertyNames.Step).Value;
            aalvl = newToken.GetProperty<Int32Property>(PropertyNames.AALevel).Value;
            offset = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Offset).Value;
            centered = newToken.GetProperty<BooleanProperty>(PropertyNames.Centered).Value;
            fliph = newToken.GetProperty<BooleanProperty>(PropertyNames.FlipH).Value;
            flipv = newToken.GetProperty<BooleanProperty>(PropertyNames.FlipV).Value;

            // The fields are filled before the base call, so they already hold the current values
            // when rendering starts.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override unsafe void OnRender(Rectangle[] rois, int startIndex, int length)
        {

            // Every calculation is relative to this bounding rectangle, even when the selection
            // itself is not rectangular.
            Rectangle selection = this.EnvironmentParameters.GetSelection(this.SrcArgs.Bounds).GetBoundsInt();

            // The Y component is negated. For example, Step 50 with Offset (0.5, 0.2) gives
            // xOffset 25 and yOffset -10.
            double xOffset = step * offset.First;
            double yOffset = step * -offset.Second;

            int aaLevel2 = aalvl;
            int aaSampleCount = aaLevel2 * aaLevel2;
            // The stack buffers hold at most 25 entries, because AALevel is capped at 5.
            PointF* aaOffsets = stackalloc PointF[aaSampleCount];
            // This fills aaOffsets with aaSampleCount sub-pixel offsets, which are later added to
            // each source position.
            Utility.GetRgssOffsets(aaOffsets, aaSampleCount, aaLevel2);
            ColorBgra* samples = stackalloc ColorBgra[aaSampleCount];

            Surface srcSurface = SrcArgs.Surface;
            Surface dstSurface = DstArgs.Surface;

            // When centering is 1, the shift is subtracted at the middle row and column, so the
            // centre stays fixed and the edges move. When it is 0, the centre moves and the edges
            // stay put.
            int centering = 0;
            if (centered)
            {
                centering = 1;
            }
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Rectangle roi = rois[i];

                long w = selection.Right - selection.Left;
                long h = selection.Bottom - selection.Top;

                // Integer halves of the size. For example, w = 201 gives cx = 100.
                long cx = (long)(w / 2);
                long cy = (long)(h / 2);

                // These are the peak shifts in pixels. With xOffset 25 and cy 100, svert is
                // -(25*100)/100 = -25. With yOffset -10 and cx 150, shori is -15.
                float svert = -(float)(xOffset * cy) / 100;
                float shori = (float)(yOffset * cx) / 100;

                // Multiplying by 2 maps half the height or width to 1, which is the limit of the
                // Asin and Acos arguments.
                float mult = 2;
                for (int y = roi.Top; y < roi.Bottom; ++y)
                {
                    // Asin argument is 2*(y-top-cy)/h, so for rows inside the selection it spans
                    // about -1..1 and cos(z) is 1 at the centre row, falling toward 0 at the top and
                    // bottom edges. Example: h=200, cy=100, y=150 gives asin(0.5), cos≈0.866.
                    float z = (float)(Math.Asin(mult * (y - selection.Top - cy) / h));
                    // With centering and svert = -25, the middle row gets (1-1)*(-25) = 0. A row
                    // near the top or bottom edge gets about (0-1)*(-25) = 25 pixels.
                    float vertshift = (float)((Math.Cos(z) - centering) * svert);
                    // For rows below the centre, the sign is reversed, so the two halves shift in
                    // opposite directions.
                    if (fliph && y - selection.Top > cy)
                    {
                        vertshift = -vertshift;
                    }
                    for (int x = roi.Left; x < roi.Right; ++x)
                    {
                        // Acos argument is 2*(x-cx)/w, so sin(a) is 1 at the centre column and
                        // near 0 at the left and right edges. Coordinates are taken relative to
                        // selection.Left/Top, so the arguments stay within -1..1 wherever the
                        // selection lies.
                        float a = (float)(Math.Acos(mult * (x - selection.Left - cx) / w));
                        // This mirrors the row case on the other axis. With centering, the centre
                        // column gets 0, and an edge column gets about -shori.
                        float horijhift = (float)(Math.Sin(a) * shori - centering * shori);
                        // For columns right of the centre, the sign is reversed.
                        if (flipv && x - selection.Left > cx)
                        {
                            horijhift = -horijhift;
                        }

                        // IEEERemainder returns a value in about [-w/2, w/2] rather than [0, w),
                        // so a negative one is moved up by w; the sample then wraps within the
                        // selection, taken relative to its left and top.
                        float rx = (float)(Math.IEEERemainder(vertshift + x - selection.Left, w));
                        float ry = (float)(Math.IEEERemainder(horijhift + y - selection.Top, h));
                        rx = selection.Left + (rx < 0 ? rx + w : rx);
                        ry = selection.Top + (ry < 0 ? ry + h : ry);


                        // Each sample adds its X offset to rx and subtracts its Y offset from ry.
                        // GetBilinearSampleWrapped then interpolates between the neighbouring
                        // source pixels.
                        for (int j = 0; j < aaSampleCount; j++)
                        {
                            PointF point = aaOffsets[j];
                            float rrx = rx + point.X;
                            float rry = ry - point.Y;

                            samples[j] = srcSurface.GetBilinearSampleWrapped(rrx, rry);
                        }
                        // Blend combines the aaSampleCount samples into the single written pixel,
                        // which smooths the stepped edges the fractional shifts would leave.
                        dstSurface[x, y] = ColorBgra.Blend(samples, aaSampleCount);
                    }
                }
            }
        }
        #endregion
    }
}
