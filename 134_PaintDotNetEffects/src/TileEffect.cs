/*
 * Paint.NET distort effect that resamples the source through a tangent-shaped displacement, which
 * repeats every tile size along rotated X and Y axes. OnCreatePropertyCollection declares the
 * parameters, and OnCreateConfigUI labels them in French or English. OnSetRenderInfo turns the
 * token's values into cached fields: sines and cosines, tan scales, intensities and offsets.
 * OnRender may handle a subset of rectangles per call and only reads those fields, so
 * OnSetRenderInfo must have run first. Each destination pixel is the blend of quality² subsamples
 * taken from the wrapped source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.Rendering;
using PaintDotNet.PropertySystem;
using System.Globalization;
using Tiles;
namespace PaintDotNet.Effects
{
    public sealed class TileEffect : PropertyBasedEffect
    {
        /// <summary>
        /// Raw settings from the last token; angles are stored negated, and the Y values are copies
        /// of X when the SizeEqual box is checked.
        /// </summary>
        double rotationX;
        double rotationY;
        double sizex;
        double sizey;
        double curvaturex;
        double curvaturey;
        int quality;
        /// <summary>
        /// Sine and cosine of each axis angle, cached so OnRender does no trigonometry per pixel
        /// apart from the tan calls.
        /// </summary>
        float sin;
        float siny;
        float cos;
        float cosy;
        /// <summary>
        /// Pi divided by tile size, so that tan(coordinate * scale) repeats every tile size pixels.
        /// </summary>
        float scalex;
        float scaley;
        float offsetx;
        float offsety;
        /// <summary>
        /// Signed displacement strengths derived from the curvature settings.
        /// </summary>
        float intensitx;
        float intensity;
        public enum PropertyNames { RotationX, RotationY, SizeX, SizeY, DecalX, DecalY, CurvatureX, CurvatureY, SizeEqual, Quality };
        /// <summary>
        /// UI culture English name; StaticName and OnCreateConfigUI show French text only when it
        /// equals "French", and English for any other value.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;
                public static new string StaticName
        {
            get
            {
                if (CICC == "French")
                { return "Réflexion mosaïque XY"; }
                else
                { return "Tiles Reflection XY"; }

            }
        }
        public static new Bitmap StaticImage
        {
            get { return Resource.Tiles; }
        }
        public static new string StaticSubMenuName
        {
            get { return SubmenuNames.Distort; }
        }
        public TileEffect()
: base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            {
                // SizeX and SizeY have a minimum of 1, which keeps pi/size finite in
                // OnSetRenderInfo; Quality 1 to 5 gives 1 to 25 subsamples per pixel.
                props.Add(new DoubleProperty(PropertyNames.RotationX, 45, -180, 180));
                props.Add(new DoubleProperty(PropertyNames.SizeX, 100, 1, 5000));
                props.Add(new DoubleProperty(PropertyNames.CurvatureX, 10, -5000, 5000));
                props.Add(new DoubleProperty(PropertyNames.DecalX, 0, -5000, 5000));
                props.Add(new BooleanProperty(PropertyNames.SizeEqual, true));
                props.Add(new DoubleProperty(PropertyNames.RotationY, 45, -180, 180));
                props.Add(new DoubleProperty(PropertyNames.SizeY, 100, 1, 5000));
                props.Add(new DoubleProperty(PropertyNames.CurvatureY, 10, -5000, 5000));
                props.Add(new DoubleProperty(PropertyNames.DecalY, 0, -5000, 5000));
                props.Add(new Int32Property(PropertyNames.Quality, 2, 1, 5));
            }
            return new PropertyCollection(props);
        }
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.RotationX, ControlInfoPropertyNames.DisplayName, "Angle X");
                configUI.SetPropertyControlValue(PropertyNames.RotationY, ControlInfoPropertyNames.DisplayName, "Angle Y");
                configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.DisplayName, "Taille de carreau X");
                configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.DisplayName, "Taille de carreau Y");
                configUI.SetPropertyControlValue(PropertyNames.SizeEqual, ControlInfoPropertyNames.Description, "Cocher pour lier Y avec X");
                configUI.SetPropertyControlValue(PropertyNames.CurvatureX, ControlInfoPropertyNames.DisplayName, "Courbure X");
                configUI.SetPropertyControlValue(PropertyNames.CurvatureY, ControlInfoPropertyNames.DisplayName, "Courbure Y");
                configUI.SetPropertyControlValue(PropertyNames.DecalX, ControlInfoPropertyNames.DisplayName, "Décalage X");
                configUI.SetPropertyControlValue(PropertyNames.DecalY, ControlInfoPropertyNames.DisplayName, "Décalage Y");
                configUI.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Qualité");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.RotationX, ControlInfoPropertyNames.DisplayName, "Angle X");
                configUI.SetPropertyControlValue(PropertyNames.RotationY, ControlInfoPropertyNames.DisplayName, "Angle Y");
                configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.DisplayName, "Tile size X");
                configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.DisplayName, "Tile size Y");
                configUI.SetPropertyControlValue(PropertyNames.SizeEqual, ControlInfoPropertyNames.Description, "Check to link Y with X");
                configUI.SetPropertyControlValue(PropertyNames.CurvatureX, ControlInfoPropertyNames.DisplayName, "Curvature X");
                configUI.SetPropertyControlValue(PropertyNames.CurvatureY, ControlInfoPropertyNames.DisplayName, "Curvature Y");
                configUI.SetPropertyControlValue(PropertyNames.DecalX, ControlInfoPropertyNames.DisplayName, "Offset X");
                configUI.SetPropertyControlValue(PropertyNames.DecalY, ControlInfoPropertyNames.DisplayName, "Offset Y");
                configUI.SetPropertyControlValue(PropertyNames.Quality, ControlInfoPropertyNames.DisplayName, "Quality");
            }
            // Both angle properties use the angle chooser control; the size properties also get
            // up/down arrows.
            configUI.SetPropertyControlType(PropertyNames.RotationX, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlType(PropertyNames.RotationY, PropertyControlType.AngleChooser);
            configUI.SetPropertyControlValue(PropertyNames.SizeX, ControlInfoPropertyNames.ShowUpDown, true);
            configUI.SetPropertyControlValue(PropertyNames.SizeY, ControlInfoPropertyNames.ShowUpDown, true);
            // The checkbox has no display name, so only its description text appears beside it.
            configUI.SetPropertyControlValue(PropertyNames.SizeEqual, ControlInfoPropertyNames.DisplayName, string.Empty);
            return configUI;
        }
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // When this is true, the Y angle, size, curvature and offset properties are ignored
            // and their X counterparts are used.
            bool test = newToken.GetProperty<BooleanProperty>(PropertyNames.SizeEqual).Value;
            rotationX = -newToken.GetProperty<DoubleProperty>(PropertyNames.RotationX).Value;
            rotationY = -newToken.GetProperty<DoubleProperty>(PropertyNames.RotationY).Value;
            sizex = newToken.GetProperty<DoubleProperty>(PropertyNames.SizeX).Value;
            curvaturex = newToken.GetProperty<DoubleProperty>(PropertyNames.CurvatureX).Value;
            // Degrees to radians on the negated angle, so a 45° setting gives sin ≈ -0.707 and cos
            // ≈ 0.707.
            sin = (float)Math.Sin((rotationX * Math.PI) / 180);
            cos = (float)Math.Cos((rotationX * Math.PI) / 180);
            offsetx = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.DecalX).Value;
            // Squaring strengthens the effect quickly while Math.Sign keeps the direction. For
            // example, curvature 10 gives 10, -10 gives -10, 30 gives 90, and 0 gives 0, which
            // removes the warp on that axis.
            intensitx = (float)(((curvaturex * curvaturex) / 10) * Math.Sign(curvaturex));
            // Linking copies every X-derived value, including sizey from SizeX, so both axes share
            // one rotation, and OnRender's forward and back transforms become an exact rotation
            // and its inverse.
            if (test == true)
            {
                sizey = newToken.GetProperty<DoubleProperty>(PropertyNames.SizeX).Value;
                siny = sin;
                cosy = cos;
                curvaturey = curvaturex;
                intensity = intensitx;
                offsety = offsetx;
            }
            else
            {
                sizey = newToken.GetProperty<DoubleProperty>(PropertyNames.SizeY).Value;
                siny = (float)Math.Sin((rotationY * Math.PI) / 180);
                cosy = (float)Math.Cos((rotationY * Math.PI) / 180);
                curvaturey = newToken.GetProperty<DoubleProperty>(PropertyNames.CurvatureY).Value;
                intensity = (float)(((curvaturey * curvaturey) / 10) * Math.Sign(curvaturey));
                offsety = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.DecalY).Value;


            }
            // With size 100, scalex ≈ 0.0314. The tan term is 0 at the tile centres, where x1 is a
            // multiple of 100, and it grows without bound as x1 nears 50 plus a multiple of 100.
            scalex = (float)(Math.PI / sizex);
            scaley = (float)(Math.PI / sizey);
            quality = newToken.GetProperty<Int32Property>(PropertyNames.Quality).Value;
            // The base call runs after the fields are set, so they are ready before any render
            // pass.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Maps each destination pixel back into the source. It takes the pixel's position from the
        /// image centre, rotates it into the tile frame, pushes each axis by
        /// intensity·tan(coord·scale), rotates back, and samples the source there.
        /// </summary>
        protected override unsafe void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            Surface dst = DstArgs.Surface;
            Surface src = SrcArgs.Surface;
            int width = dst.Width;
            int height = dst.Height;
            float centerx = width / 2f;
            float centery = height / 2f;

            // quality 2 gives 4 subsamples. Both buffers live on the stack for this call only and
            // hold at most 25 entries.
            int sampleCount = quality * quality;
            PointF* offsets = stackalloc PointF[sampleCount];
            // Fills the subpixel positions of the supersampling grid once; every pixel reuses
            // them.
            Utility.GetRgssOffsets(offsets, sampleCount, quality);
            ColorBgra* samples = stackalloc ColorBgra[sampleCount];
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                for (int y = rect.Top; y < rect.Bottom; ++y)
                {
                    // Coordinates are measured from the image centre, so rotation and tiling pivot
                    // there rather than at the top-left corner.
                    float diffy = y - centery;
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);
                    for (int x = rect.Left; x < rect.Right; ++x)
                    {
                        float diffx = x - centerx;
                        for (int sample = 0; sample < sampleCount; ++sample)
                        {
                            PointF offset = offsets[sample];
                            float tempx = diffx + offset.X + offsetx;
                            // The subsample's Y offset is subtracted while its X offset is added.
                            // The user offset shifts the pattern before rotation.
                            float tempy = diffy - offset.Y + offsety;
                            // Forward rotation: x1 uses the X angle's sin/cos and y1 uses the Y
                            // angle's, so unlinked angles give a non-orthogonal frame.
                            float x1 = cos * tempx + sin * tempy;
                            float y1 = -siny * tempx + cosy * tempy;
                            // Each axis is displaced only by its own coordinate. The tan grows
                            // without bound near tile edges, which stretches those regions
                            // strongly.
                            float x2 = x1 + intensitx * (float)Math.Tan(x1 * scalex);
                            float y2 = y1 + intensity * (float)Math.Tan(y1 * scaley);
                            // Rotation back. With zero intensities and linked angles, x3 =
                            // (cos²+sin²)·tempx = tempx, so the pixel samples itself shifted only
                            // by the offsets.
                            float x3 = cos * x2 - sin * y2;
                            float y3 = siny * x2 + cosy * y2;
                            float sx = centerx + x3;
                            float sy = centery + y3;
                            // The wrapped sample makes coordinates beyond the image, common near
                            // tan's poles, wrap around to the opposite side instead of failing.
                            samples[sample] = src.GetBilinearSampleWrapped(sx, sy);
                        }
                        *dstPtr = ColorBgra.Blend(samples, sampleCount);
                        ++dstPtr;
                    }
                }
            }
        }
    }
}
