/*
 * Paint.NET distortion effect that shifts each pixel along sine waves: the source row it reads is
 * offset by a sine of the column, and the source column by a sine of the row.
 * OnCreatePropertyCollection and OnCreateConfigUI define six settings and their labels.
 * OnSetRenderInfo copies the chosen values into instance fields, and OnRender reads those fields
 * for each rectangle it is given. Displaced coordinates wrap around the image edges, and with
 * anti-aliasing on, each output pixel averages several samples taken at sub-pixel offsets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using SinWaves;


namespace SinWavesEffect
{
    public sealed class SinWavesFx : PropertyBasedEffect
    {
        /// <summary>
        /// Display name picked from the UI culture captured in CICC.
        /// </summary>
        public static string StaticName
        {
            get
            {
                // The French name is used only when the culture's English name equals "French"
                // exactly.
                if (CICC == "French")
                    return "Vagues sinueuses";
                else
                    return "SinWaves";
            }
        }


        public static Bitmap StaticImage
        {
            get
            {
                return Resource.SinWaves;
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
        /// Keys shared by the property collection, the UI setup and OnSetRenderInfo. Radius is the
        /// wave amplitude in pixels, XCoef and YCoef the number of wave cycles across the
        /// selection, Angle the phase, AntiAL the supersampling level and AntiA its on/off switch.
        /// </summary>
        public enum PropertyNames
        {
            Radius,
            YCoef,
            XCoef,
            Angle,
            AntiAL,
            AntiA
        }


        public SinWavesFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }


        #region UI initialization

        /// <summary>
        /// Initializes the token values and their types
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Amplitude 5 with XCoef 1 and YCoef 0 gives one vertical ripple cycle across the
            // selection width and no horizontal shift by default.
            props.Add(new DoubleProperty(SinWavesFx.PropertyNames.Radius, 5, -500, 500));
            props.Add(new DoubleProperty(SinWavesFx.PropertyNames.YCoef, 0, -500, 500));
            props.Add(new DoubleProperty(SinWavesFx.PropertyNames.XCoef, 1, -500, 500));
            props.Add(new DoubleProperty(SinWavesFx.PropertyNames.Angle, 0, -180, 180));
            // A level of n yields n*n+1 samples per pixel in OnRender, so the top value 10 means
            // 101 samples.
            props.Add(new Int32Property(SinWavesFx.PropertyNames.AntiAL, 2, 0, 10));
            props.Add(new BooleanProperty(SinWavesFx.PropertyNames.AntiA, true));
            
            return new PropertyCollection(props);
        }


        /// <summary>
        /// Initialize the various controls
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Radius, ControlInfoPropertyNames.DisplayName, "Amplitude");
                configUI.SetPropertyControlValue(PropertyNames.YCoef, ControlInfoPropertyNames.DisplayName, "Fréquence horizontale");
                configUI.SetPropertyControlValue(PropertyNames.XCoef, ControlInfoPropertyNames.DisplayName, "Fréquence verticale");
                configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle de départ");
                configUI.SetPropertyControlValue(PropertyNames.AntiAL, ControlInfoPropertyNames.DisplayName, "Qualité (Anti-alias)");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Activer Anti-alias");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Radius, ControlInfoPropertyNames.DisplayName, "Amplitude");
                configUI.SetPropertyControlValue(PropertyNames.YCoef, ControlInfoPropertyNames.DisplayName, "Horizontal period");
                configUI.SetPropertyControlValue(PropertyNames.XCoef, ControlInfoPropertyNames.DisplayName, "Vertical period");
                configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle of start");
                configUI.SetPropertyControlValue(PropertyNames.AntiAL, ControlInfoPropertyNames.DisplayName, "Anti-alias level");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Activate Anti-alias");
            }

            // The display name is emptied so the checkbox is labelled only by its description
            // text.
            configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);

            // Angle is edited in degrees on an angle dial; OnSetRenderInfo converts it to radians.
            configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);

            return configUI;
        }

        /// <summary>
        /// Render settings copied from the token. OnRender reads them and, when anti-aliasing is
        /// off, overwrites iAntiAL with 0.
        /// </summary>
        double iRadius, iYCoef, iXCoef, iAngle;
        int iAntiAL;
        bool iAntiA;


        /// <summary>
        /// Setup the values of the variables
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            iRadius = newToken.GetProperty<DoubleProperty>(SinWavesFx.PropertyNames.Radius).Value;
            iYCoef = newToken.GetProperty<DoubleProperty>(SinWavesFx.PropertyNames.YCoef).Value;
            iXCoef = newToken.GetProperty<DoubleProperty>(SinWavesFx.PropertyNames.XCoef).Value;

            // Degrees to radians, e.g. 90 becomes π/2, so the value can be added directly to the
            // sine's argument.
            iAngle = ((newToken.GetProperty<DoubleProperty>(SinWavesFx.PropertyNames.Angle).Value) * Math.PI) / 180;

            iAntiAL = newToken.GetProperty<Int32Property>(SinWavesFx.PropertyNames.AntiAL).Value;
            iAntiA = newToken.GetProperty<BooleanProperty>(SinWavesFx.PropertyNames.AntiA).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }
        #endregion

        #region Rendering

        /// <summary>
        /// Do the rendering
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Wave periods are scaled to the selection's bounding box, while coordinate wrapping
            // uses the full source size.
            Rectangle selection = EnvironmentParameters.GetSelection(SrcArgs.Bounds).GetBoundsInt();

            int w = selection.Width;
            int h = selection.Height;

            int iAntiAL2 = 0;
            PointF[] AntiALAF;

            if (iAntiA)
            {
                // Sample offsets: x is the fractional part of i*n/(n*n+1), and y is i/(n*n+1). For
                // n=2 this gives 5 points, (0,0), (0.4,0.2), (0.8,0.4), (0.2,0.6) and (0.6,0.8),
                // spread over the pixel's unit square.
                iAntiAL2 = iAntiAL * iAntiAL + 1;
                AntiALAF = new PointF[iAntiAL2];

                for (int i = 0; i < iAntiAL2; i++)
                {
                    double x1 = (i * iAntiAL) / (double)iAntiAL2;
                    double y1 = i / (double)iAntiAL2;
                    x1 = x1 - (int)x1;
                    AntiALAF[i] = new PointF((float)x1, (float)y1);
                }
            }
            else
            {
                // Zeroing the level sends every pixel down the single-sample branch below;
                // OnSetRenderInfo reloads the field from the token next time.
                iAntiAL = 0;
                AntiALAF = new PointF[0];
            }

            // Precalculate values
            double XR = 0.0;
            // Radians per column are 2π·XCoef/w, so with w=200 and XCoef=1 the sine completes one
            // cycle over 200 columns. XR stays 0 when amplitude or frequency is zero, and the
            // per-pixel checks then skip the sine term.
            if ((iRadius != 0.0) && (iXCoef != 0.0))
                XR = (2.0 * Math.PI / (w / iXCoef));

            double YR = 0.0;
            if ((iRadius != 0.0) && (iYCoef != 0.0))
                YR = (2.0 * Math.PI / (h / iYCoef));

            // Locking on the destination Graphics object makes concurrent OnRender calls run one
            // after another.
            lock (DstArgs.Graphics)
            {
                for (int index = startIndex; index < startIndex + length; ++index)
                {
                    Rectangle roi = rois[index];

                    for (int y = roi.Top; y < roi.Bottom; y++)
                    {
                        for (int x = roi.Left; x < roi.Right; x++)
                        {
                            if (iAntiAL <= 0)
                            {
                                // The vertical shift depends on the column: y plus Radius·sin(x·XR
                                // + angle). The product is reduced modulo h, so its magnitude
                                // stays below the selection height.
                                double t2 = y;

                                if ((iRadius != 0.0) && (iXCoef != 0.0))
                                    t2 += iRadius * Math.Sin(x * XR + iAngle) % h;

                                // Adding 0.5 before truncating rounds the position. One addition
                                // or subtraction of the source height then wraps rows that moved
                                // off the top or bottom edge; a single wrap is enough because the
                                // modulo keeps the shift below h.
                                int y2 = (int)(0.5 + t2);
                                if (y2 < 0)
                                    y2 += SrcArgs.Height;

                                if (y2 >= SrcArgs.Height)
                                    y2 -= SrcArgs.Height;


                                double t1 = x;

                                // The horizontal shift mirrors the vertical one, driven by the row
                                // through YR and reduced modulo w.
                                if ((iRadius != 0.0) && (iYCoef != 0.0))
                                    t1 += iRadius * Math.Sin(y * YR + iAngle) % w;

                                int x2 = (int)(0.5 + t1);
                                if (x2 < 0)
                                    x2 += SrcArgs.Width;

                                if (x2 >= SrcArgs.Width)
                                    x2 -= SrcArgs.Width;


                                // Only whole-number coordinates are passed here, so each output
                                // pixel copies one displaced source position.
                                DstArgs.Surface[x, y] = SrcArgs.Surface.GetBilinearSample(x2, y2);
                            }
                            else
                            {
                                // Per-channel sums over all samples. At most 101 samples of 255
                                // each fit easily in an int.
                                int c1 = 0;
                                int c2 = 0;
                                int c3 = 0;
                                int c4 = 0;

                                foreach (PointF pt in AntiALAF)
                                {
                                    // Each sample adds its sub-pixel offset before the same
                                    // displacement and wrap as the single-sample path, so the
                                    // offsets move where the rounding falls. The sine terms still
                                    // use the integer x and y.
                                    double t2 = pt.Y + y;

                                    if ((iRadius != 0.0) && (iXCoef != 0.0))
                                        t2 += iRadius * Math.Sin(x * XR + iAngle) % h;

                                    int y2 = (int)(0.5 + t2);
                                    if (y2 < 0)
                                        y2 += SrcArgs.Height;

                                    if (y2 >= SrcArgs.Height)
                                        y2 -= SrcArgs.Height;


                                    double t1 = pt.X + x;

                                    if ((iRadius != 0.0) && (iYCoef != 0.0))
                                        t1 += iRadius * Math.Sin(y * YR + iAngle) % w;

                                    int x2 = (int)(0.5 + t1);
                                    if (x2 < 0)
                                        x2 += SrcArgs.Width;

                                    if (x2 >= SrcArgs.Width)
                                        x2 -= SrcArgs.Width;

                                    ColorBgra scr = SrcArgs.Surface.GetBilinearSample(x2, y2);

                                    c1 += scr.B;
                                    c2 += scr.G;
                                    c3 += scr.R;
                                    c4 += scr.A;
                                }
                                
                                // Each channel is the truncated integer average over iAntiAL2
                                // samples; e.g. blue sums of 255, 255, 0, 0 and 0 over 5 samples
                                // give 102.
                                DstArgs.Surface[x, y] = ColorBgra.FromBgra(
                                    (byte)(c1 / iAntiAL2),
                                    (byte)(c2 / iAntiAL2),
                                    (byte)(c3 / iAntiAL2),
                                    (byte)(c4 / iAntiAL2));
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Read once when the class is initialized. StaticName and OnCreateConfigUI both compare it
        /// with "French" to choose the label language.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        #endregion
    }
}
