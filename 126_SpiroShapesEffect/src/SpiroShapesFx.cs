/*
 * Renders a Paint.NET effect that draws a sine-modulated polar curve over a copy of the source
 * image, sized to the selection's bounds, as lines, dots or rays from the centre.
 * OnCreatePropertyCollection and OnCreateConfigUI define the controls and their French or English
 * labels. OnSetRenderInfo copies the chosen values into private fields, which OnRender then reads
 * for each tile. For each tile, RenderRI copies the source pixels, recomputes the whole curve and
 * draws it clipped to that tile, so the pieces drawn in neighbouring tiles meet. When colour
 * cycling is on, segment colours come from Func, a phase-shifted sine palette.
 */
using System;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet.PropertySystem;
using System.Collections.Generic;
using PaintDotNet.IndirectUI;
using System.Globalization;

namespace SpiroShapesEffect
{
    public sealed class SpiroShapesFx : PropertyBasedEffect
    {

        /// <summary>
        /// English name of the current UI culture. StaticName and OnCreateConfigUI use French text
        /// only when it equals "French" exactly, and English otherwise.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        /// <summary>
        /// Keys that tie each property in the collection to its control and to the value read back
        /// in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Frequency, 
            Amplitude, 
            Vertices, 
            Rotate, 
            Steps, 
            DisplayOption,
            Zoom, 
            ColorX, 
            Transp, 
            BWidth, 
            Fit, 
            FitBW, 
            DrawL, 
            DrawD, 
            DrawR, 
            AntiA
        }

        private double freq;
        private double ampl;
        /// <summary>
        /// Half-range of the sweep in multiples of π: the angle runs from -rang·π to rang·π.
        /// </summary>
        private double rang;
        /// <summary>
        /// Number of points per rang·π of sweep, which sets the angle step.
        /// </summary>
        private double verticies;
        /// <summary>
        /// In radians, already sign-flipped by OnSetRenderInfo.
        /// </summary>
        private double rotation;
        private double zoom;
        /// <summary>
        /// Number of angle steps each drawn chord spans. Above 1, both ends are recomputed at every
        /// step.
        /// </summary>
        private int star; 
        private bool drawl;
        private bool drawd;
        private bool drawr;
        private bool aa;

        private bool colorvariation;
        private ColorBgra PrimColor;
        /// <summary>
        /// Colour-cycle speed multiplier; 0 keeps the primary colour.
        /// </summary>
        private int colvar;
        private int BrushWidth;
        private byte AlphaC;

        public static string StaticName
        {
            get
            {
                if (CICC == "French")
                    return "Formes Spirales";
                else
                    return "SpiroShapes";
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return SpiroShapes.Resource.SpiroShapes;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        public SpiroShapesFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Builds the sliders and check boxes with their defaults and ranges. Transparency and
        /// brush width start from the current primary colour's alpha and brush width. The width
        /// conversion is checked, so a value outside int range throws rather than wraps.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            ColorBgra ENV = EnvironmentParameters.PrimaryColor;
            ColorBgra CEN = ColorBgra.FromBgra(ENV.B, ENV.G, ENV.R, 255);

            List<Property> props = new List<Property>();
            props.Add(new DoubleProperty(PropertyNames.Frequency, 2, 1, 500));
            props.Add(new DoubleProperty(PropertyNames.Amplitude, 3, 1, 500));
            props.Add(new DoubleProperty(PropertyNames.Vertices, 100, 1, 2000));
            props.Add(new DoubleProperty(PropertyNames.Zoom, 100, 1, 400));
            props.Add(new Int32Property(PropertyNames.Steps, 1, 1, 2000));
            props.Add(new DoubleProperty(PropertyNames.Rotate, 0, -180, 180));
            props.Add(new BooleanProperty(PropertyNames.DrawL, true));
            props.Add(new BooleanProperty(PropertyNames.DrawD, false));
            props.Add(new BooleanProperty(PropertyNames.DrawR, false));
            props.Add(new Int32Property(PropertyNames.ColorX, 0, 0, 400));
            props.Add(new Int32Property(PropertyNames.Transp, EnvironmentParameters.PrimaryColor.A, 0, 255));
            props.Add(new Int32Property(PropertyNames.BWidth, checked((int)EnvironmentParameters.BrushWidth), 1, 500));
            props.Add(new BooleanProperty(PropertyNames.AntiA, true));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Labels each control with the same culture test used by StaticName. DrawD, DrawR and
        /// AntiA get an empty display name, so each shows only its description text beside its
        /// check box.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Frequency, ControlInfoPropertyNames.DisplayName, "Fréquence");
                configUI.SetPropertyControlValue(PropertyNames.Amplitude, ControlInfoPropertyNames.DisplayName, "Amplitude");
                configUI.SetPropertyControlValue(PropertyNames.Vertices, ControlInfoPropertyNames.DisplayName, "Quantité de points");
                configUI.SetPropertyControlValue(PropertyNames.Zoom, ControlInfoPropertyNames.DisplayName, "Zoom");
                configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.DisplayName, "Pas entre chaque point");
                configUI.SetPropertyControlValue(PropertyNames.Rotate, ControlInfoPropertyNames.DisplayName, "Rotation");
                // Rotate gets an angle dial instead of a plain slider.
                configUI.SetPropertyControlType(PropertyNames.Rotate, PropertyControlType.AngleChooser);

                configUI.SetPropertyControlValue(PropertyNames.DrawL, ControlInfoPropertyNames.DisplayName, "Options de traçage");
                configUI.SetPropertyControlValue(PropertyNames.DrawL, ControlInfoPropertyNames.Description, "Lignes");
                configUI.SetPropertyControlValue(PropertyNames.DrawD, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.DrawD, ControlInfoPropertyNames.Description, "Sommets");
                configUI.SetPropertyControlValue(PropertyNames.DrawR, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.DrawR, ControlInfoPropertyNames.Description, "Médianes");
                configUI.SetPropertyControlValue(PropertyNames.ColorX, ControlInfoPropertyNames.DisplayName, "Couleur variable?, 0=couleur principale");
                configUI.SetPropertyControlValue(PropertyNames.Transp, ControlInfoPropertyNames.DisplayName, "Transparence");
                configUI.SetPropertyControlValue(PropertyNames.BWidth, ControlInfoPropertyNames.DisplayName, "Epaisseur du trait");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Frequency, ControlInfoPropertyNames.DisplayName, "Frequency");
                configUI.SetPropertyControlValue(PropertyNames.Amplitude, ControlInfoPropertyNames.DisplayName, "Amplitude");
                configUI.SetPropertyControlValue(PropertyNames.Vertices, ControlInfoPropertyNames.DisplayName, "Vertices");
                configUI.SetPropertyControlValue(PropertyNames.Zoom, ControlInfoPropertyNames.DisplayName, "Zoom");
                configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.DisplayName, "Steps");
                configUI.SetPropertyControlValue(PropertyNames.Rotate, ControlInfoPropertyNames.DisplayName, "Rotate");
                configUI.SetPropertyControlType(PropertyNames.Rotate, PropertyControlType.AngleChooser);

                configUI.SetPropertyControlValue(PropertyNames.DrawL, ControlInfoPropertyNames.DisplayName, "Drawing options");
                configUI.SetPropertyControlValue(PropertyNames.DrawL, ControlInfoPropertyNames.Description, "Lines");
                configUI.SetPropertyControlValue(PropertyNames.DrawD, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.DrawD, ControlInfoPropertyNames.Description, "Dots");
                configUI.SetPropertyControlValue(PropertyNames.DrawR, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.DrawR, ControlInfoPropertyNames.Description, "Rays from center");
                configUI.SetPropertyControlValue(PropertyNames.ColorX, ControlInfoPropertyNames.DisplayName, "Variable Color?, 0=Primary color");
                configUI.SetPropertyControlValue(PropertyNames.Transp, ControlInfoPropertyNames.DisplayName, "Transparency");
                configUI.SetPropertyControlValue(PropertyNames.BWidth, ControlInfoPropertyNames.DisplayName, "Brush width");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
            }

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            freq = newToken.GetProperty<DoubleProperty>(PropertyNames.Frequency).Value;
            ampl = newToken.GetProperty<DoubleProperty>(PropertyNames.Amplitude).Value;
            // Because the sweep half-range equals the amplitude, the sine argument freq·θ/ampl
            // always spans -freq·π to freq·π, while the polar angle winds ampl times as far. For
            // example, ampl 3 sweeps ±3π, which is three full turns.
            rang = ampl;
            star = newToken.GetProperty<Int32Property>(PropertyNames.Steps).Value;
            verticies = newToken.GetProperty<DoubleProperty>(PropertyNames.Vertices).Value;
            // Converts degrees to radians with the sign flipped. Image y grows downward, so a
            // positive dial angle then turns the figure counterclockwise on screen.
            rotation = newToken.GetProperty<DoubleProperty>(PropertyNames.Rotate).Value * Math.PI / -180;
            // A slider value of 100 gives 1.0 and 400 gives 4.0.
            zoom = newToken.GetProperty<DoubleProperty>(PropertyNames.Zoom).Value / 100;
            PrimColor = EnvironmentParameters.PrimaryColor;
            colvar = newToken.GetProperty<Int32Property>(PropertyNames.ColorX).Value;
            BrushWidth = newToken.GetProperty<Int32Property>(PropertyNames.BWidth).Value;
            // The slider range 0..255 fits a byte; the checked cast throws on anything outside it.
            AlphaC = checked((byte)(newToken.GetProperty<Int32Property>(PropertyNames.Transp).Value));
            drawl = newToken.GetProperty<BooleanProperty>(PropertyNames.DrawL).Value;
            drawd = newToken.GetProperty<BooleanProperty>(PropertyNames.DrawD).Value;
            drawr = newToken.GetProperty<BooleanProperty>(PropertyNames.DrawR).Value;
            aa = newToken.GetProperty<BooleanProperty>(PropertyNames.AntiA).Value;

            // A ColorX of 0 uses the primary colour as is; any other value turns on per-segment
            // colour cycling.
            if (colvar == 0)
                colorvariation = false;
            else
                colorvariation = true;

            // Keeps the primary colour's RGB but applies the chosen transparency.
            PrimColor.A = AlphaC;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Locks the shared destination Graphics so that tiles rendered on different threads draw
        /// one at a time, each through RenderRI.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            lock (DstArgs.Graphics)
            {
                for (int i = startIndex; i < startIndex + length; ++i)
                {
                    Rectangle rect = rois[i];
                    RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
                }
            }
        }

        /// <summary>
        /// Maps t to a colour on a sine wheel: blue, green and red follow sin(t) shifted by 0, π/2
        /// and π, each scaled into 1..255. At t = 0 this gives blue 128, green 255 and red 128. Red
        /// and blue stay roughly mirrored about 128.
        /// </summary>
        private ColorBgra Func(double t)
        {
            return ColorBgra.FromBgr(
                Int32Util.ClampToByte((int)(128 + 127 * Math.Sin(t))),
                Int32Util.ClampToByte((int)(128 + 127 * Math.Sin((Math.PI / 2) + t))),
                Int32Util.ClampToByte((int)(128 + 127 * Math.Sin(Math.PI + t)))
                );
        }

        /// <summary>
        /// Draws the full curve for one tile. The centre is the middle of the selection's bounding
        /// box. The radius scale is the shorter side rounded down to even, so at zoom 100 the
        /// sine's peaks reach about half that side.
        /// </summary>
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            PdnRegion roi = EnvironmentParameters.GetSelection(src.Bounds);
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            SolidBrush SurfaceBrush = new SolidBrush(System.Drawing.Color.FromArgb((int)PrimColor.A, (int)PrimColor.R, (int)PrimColor.G, (int)PrimColor.B));
            Pen surfacePen = new Pen(SurfaceBrush, (float)BrushWidth);
            surfacePen.StartCap = LineCap.Round;
            surfacePen.EndCap = LineCap.Round;

            long Width = ((long)selection.Right - (long)selection.Left);
            long Height = ((long)selection.Bottom - (long)selection.Top);
            long Size = Height;

            // Size becomes the shorter side; the halving and doubling below round it down to even.
            // For example, 601 wide by 800 high gives 600.
            if (Width <= Height) Size = Width;

            long HalfWidth = (Width / 2L) + (long)selection.Left;
            long HalfHeight = (Height / 2L) + (long)selection.Top;

            long HalfSize = Size / 2;

            Size = HalfSize * 2;
            long size2 = Size * Size + 1;
            // At zoom 1, this scales the sine's peak Size down to HalfSize.
            float capr = (float)(0.5 * zoom);
            // Angle step: rang·π split into verticies parts. Amplitude 3 and Vertices 100 give
            // about 0.0942 rad, so the sweep from -3π to 3π takes about 201 steps.
            float stepa = (float)(rang * Math.PI / verticies);
            // The value -999 marks that no point has been computed yet, which forces the first
            // segment to compute its start point.
            float r2 = -999;
            float xpp = 0, ypp = 0;
            float xp = 0, yp = 0, xd = 0, yd = 0;
            float ra = 0;
            // Copies the source into this tile first, so the curve is drawn on top of the image.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    dst[x, y] = src[x, y];
                }
            }

            RenderArgs args = new RenderArgs(dst);
            Graphics g = args.Graphics;

            // With anti-aliasing off, only brushes wider than 1 are drawn aliased; a 1-pixel brush
            // is still smoothed.
            if (aa) g.SmoothingMode = SmoothingMode.AntiAlias;
            else if (BrushWidth > 1)
                g.SmoothingMode = SmoothingMode.None;
            else
                g.SmoothingMode = SmoothingMode.AntiAlias;

            // Each tile draws the whole curve, so clipping keeps its strokes inside this tile.
            g.SetClip(rect);
            // vcounter restarts at 0 for each tile, so every tile gives the same colour to the
            // same segment, and strokes crossing tile edges keep their colour.
            int vcounter = 0;
            double t = vcounter;
            // stepc reduces to 1/(stepa·rang): with the numbers above, about 3.54 rad per segment.
            // stepcm multiplies that by Steps and ColorX.
            double stepc = Math.PI / (stepa * rang * Math.PI);
            double stepcm = stepc * star * colvar;
            float angle_upper = (float)(-rang * Math.PI);
            for (; angle_upper <= rang * Math.PI; angle_upper += stepa)
            {
                // With Steps 1, each segment starts where the previous one ended, so only the
                // first start point is computed. Above 1, the previous end lies Steps-1 angle
                // steps ahead of angle_upper, so the start must be recomputed.
                bool calcz = false;
                if (star > 1) calcz = true;
                if (r2 == -999) calcz = true;
                if (calcz)
                {
                    // Polar point: the radius is Size·sin(freq·θ/ampl) plus rotation and the angle
                    // is θ plus rotation, scaled by capr and moved to the selection centre.
                    ra = (float)(Size * (Math.Sin(freq * angle_upper / ampl)) + rotation);
                    xpp = (float)(capr * (ra * (Math.Cos(angle_upper + rotation))) + HalfWidth);
                    ypp = (float)(capr * (ra * (Math.Sin(angle_upper + rotation))) + HalfHeight);
                }
                else
                {
                    xpp = xp;
                    ypp = yp;

                }
                // The end point lies Steps angle steps ahead, so Steps above 1 makes each line cut
                // across the curve as a star-like chord.
                xd = angle_upper + stepa * star;
                ra = (float)(Size * Math.Sin((freq * xd) / ampl) + rotation);
                xp = (float)(capr * (ra * Math.Cos(xd + rotation)) + HalfWidth);
                yp = (float)(capr * (ra * Math.Sin(xd + rotation)) + HalfHeight);
                // Storing xp here clears the -999 marker for the following iterations.
                r2 = xp;
                yd = yp;
                // The colour depends only on the segment's index, not on its angle.
                if (colorvariation)
                {
                    t = vcounter++ * stepcm;
                    PrimColor = Func(t);
                    PrimColor.A = AlphaC;
                    SurfaceBrush.Color = System.Drawing.Color.FromArgb((int)PrimColor.A, (int)PrimColor.R, (int)PrimColor.G, (int)PrimColor.B);
                    surfacePen.Brush = SurfaceBrush;
                }
                // Lines join each start point to its end point, and rays run from the selection
                // centre to each end point.
                if (drawl) g.DrawLine(surfacePen, xpp, ypp, xp, yp);
                if (drawr) g.DrawLine(surfacePen, HalfWidth, HalfHeight, xp, yp);
                // A dot is a 0.1-pixel diagonal stroke that the round caps widen into a disc about
                // one brush width across.
                if (drawd) g.DrawLine(surfacePen, xp - 0.05f, yp - 0.05f, xp + 0.05f, yp + 0.05f);
            }
            // Disposes the RenderArgs opened for this tile; g is not used after this.
            args.Dispose();
        }
    }
}
