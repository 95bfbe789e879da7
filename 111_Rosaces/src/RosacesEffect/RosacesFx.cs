/*
 * Renders a closed, rose-like curve as a Paint.NET render effect. OnCreatePropertyCollection and
 * OnCreateConfigUI define the settings and their French or English labels. OnSetRenderInfo copies
 * the token values into fields, and RenderRI reads them later. OnRender holds a lock and calls
 * RenderRI for each tile. RenderRI copies the source tile, computes every curve point, scales the
 * points to the selection bounds when fitting is on, and strokes the closed polyline clipped to
 * that tile, so every tile redraws the whole curve but keeps only its own part.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Globalization;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using PaintDotNet;
using System.Collections.Generic;
using System.CodeDom.Compiler;

namespace RosacesEffect
{
    public sealed class RosacesFx : PropertyBasedEffect
    {
        /// <summary>
        /// OnSetRenderInfo fills these fields from the current token, and RenderRI reads them. vAng
        /// holds radians, not the degrees the user picks.
        /// </summary>
        double vA, vK, vAng;
        int vQ, vN, vS, vCV;
        bool aa;
        bool fit, colorvariation, fitbw;
        /// <summary>
        /// When color variation is on, RenderRI overwrites this field, so after a render it holds
        /// the last segment's color. The next OnSetRenderInfo restores it from the token.
        /// </summary>
        ColorBgra PrimColor;
        int BrushWidth;
        byte AlphaC;

        public static string StaticName
        {
            get
            {
                // The French name is used only when the UI culture's English name is exactly
                // "French". Every other culture gets "Roses".
                return CICC == "French" ? "Rosaces" : "Roses"; ;
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return Rosaces.Resource.Rosaces;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        /// <summary>
        /// Registers the effect under the Render submenu, with a dialog because of the Configurable
        /// flag.
        /// </summary>
        public RosacesFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }
        /// <summary>
        /// Read once when the class is initialized. StaticName and OnCreateConfigUI both compare it
        /// with "French".
        /// </summary>
        public static string CICC = System.Globalization.CultureInfo.CurrentUICulture.EnglishName;

        public enum PropertyNames
        {
            Q,
            A,
            K,
            N,
            Steps,
            Angle,
            Color,
            ColorX,
            Transp,
            BWidth,
            Fit,
            FitBW,
            AntiA
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            ColorBgra i = this.EnvironmentParameters.PrimaryColor;
            // The Color property stores a 24-bit int in 0..0xffffff, so the primary color is
            // forced opaque here. Its own alpha becomes the Transp default instead.
            ColorBgra c = ColorBgra.FromBgra(i.B, i.G, i.R, 255);

            List<Property> props = new List<Property>();

            // With the defaults Q=5, A=200, K=3 and angle 0, the first point is x = 200/5 * (4*1 +
            // 3*1) = 280, y = 0 before any fitting.
            props.Add(new Int32Property(PropertyNames.Q, 5, -400, 400));
            props.Add(new DoubleProperty(PropertyNames.A, 200, -1000, 1000));
            props.Add(new DoubleProperty(PropertyNames.K, 3, -400, 400));
            props.Add(new Int32Property(PropertyNames.N, 400, 1, 10000));
            // Steps multiplies the angle between consecutive points. This lets the walk skip
            // around the curve rather than trace it in order.
            props.Add(new Int32Property(PropertyNames.Steps, 1, 1, 4000));
            props.Add(new DoubleProperty(PropertyNames.Angle, 0, -180, 180));
            props.Add(new Int32Property(PropertyNames.Color, ColorBgra.ToOpaqueInt32(c), 0x000000, 0xffffff));
            // 0 keeps the wheel color. Any other value colors each segment from Func, and the
            // color phase advances ColorX times as fast as the curve parameter.
            props.Add(new Int32Property(PropertyNames.ColorX, 0, 0, 400));
            props.Add(new Int32Property(PropertyNames.Transp, EnvironmentParameters.PrimaryColor.A, 0, 255));
            props.Add(new Int32Property(PropertyNames.BWidth, (int)EnvironmentParameters.BrushWidth, 1, 500));
            props.Add(new BooleanProperty(PropertyNames.Fit, true));
            props.Add(new BooleanProperty(PropertyNames.FitBW, true));
            props.Add(new BooleanProperty(PropertyNames.AntiA, true));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Both language branches turn Angle into an angle chooser and Color into a color wheel.
        /// Checkbox properties get an empty display name, so their label comes only from the
        /// Description text.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.Q, ControlInfoPropertyNames.DisplayName, "Nombre de boucles");
                configUI.SetPropertyControlValue(PropertyNames.A, ControlInfoPropertyNames.DisplayName, "Rayon");
                configUI.SetPropertyControlValue(PropertyNames.K, ControlInfoPropertyNames.DisplayName, "Courbure");
                configUI.SetPropertyControlValue(PropertyNames.N, ControlInfoPropertyNames.DisplayName, "Quantité de points");
                configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.DisplayName, "Pas entre chaque point");
                configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle");
                configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);
                configUI.SetPropertyControlType(PropertyNames.Color, PropertyControlType.ColorWheel);
                configUI.SetPropertyControlValue(PropertyNames.ColorX, ControlInfoPropertyNames.DisplayName, "Couleur variable?, 0=fixée : couleur de la roue");
                configUI.SetPropertyControlValue(PropertyNames.Transp, ControlInfoPropertyNames.DisplayName, "Transparence");
                configUI.SetPropertyControlValue(PropertyNames.BWidth, ControlInfoPropertyNames.DisplayName, "Epaisseur du trait");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
                configUI.SetPropertyControlValue(PropertyNames.Fit, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.Fit, ControlInfoPropertyNames.Description, "Ajuster la taille à la sélection");
                configUI.SetPropertyControlValue(PropertyNames.FitBW, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.FitBW, ControlInfoPropertyNames.Description, "Inclure l'épaisseur du trait pour ajuster la taille");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.Q, ControlInfoPropertyNames.DisplayName, "Q factor");
                configUI.SetPropertyControlValue(PropertyNames.A, ControlInfoPropertyNames.DisplayName, "A factor");
                configUI.SetPropertyControlValue(PropertyNames.K, ControlInfoPropertyNames.DisplayName, "K factor");
                configUI.SetPropertyControlValue(PropertyNames.N, ControlInfoPropertyNames.DisplayName, "Quantity of vertex");
                configUI.SetPropertyControlValue(PropertyNames.Steps, ControlInfoPropertyNames.DisplayName, "Steps");
                configUI.SetPropertyControlValue(PropertyNames.Angle, ControlInfoPropertyNames.DisplayName, "Angle");
                configUI.SetPropertyControlType(PropertyNames.Angle, PropertyControlType.AngleChooser);
                configUI.SetPropertyControlType(PropertyNames.Color, PropertyControlType.ColorWheel);
                configUI.SetPropertyControlValue(PropertyNames.ColorX, ControlInfoPropertyNames.DisplayName, "Variable Color?, 0=fixed color from the wheel");
                configUI.SetPropertyControlValue(PropertyNames.Transp, ControlInfoPropertyNames.DisplayName, "Transparency");
                configUI.SetPropertyControlValue(PropertyNames.BWidth, ControlInfoPropertyNames.DisplayName, "Brush width");
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.AntiA, ControlInfoPropertyNames.Description, "Anti-Aliasing");
                configUI.SetPropertyControlValue(PropertyNames.Fit, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.Fit, ControlInfoPropertyNames.Description, "Fit the image size");
                configUI.SetPropertyControlValue(PropertyNames.FitBW, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.FitBW, ControlInfoPropertyNames.Description, "Take care of the brushwidth to fit the image size");
            }

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            vQ = newToken.GetProperty<Int32Property>(PropertyNames.Q).Value;
            vA = newToken.GetProperty<DoubleProperty>(PropertyNames.A).Value;
            vK = newToken.GetProperty<DoubleProperty>(PropertyNames.K).Value;
            // The degrees are converted to radians with the sign flipped, which reverses the
            // direction the curve turns for a given angle.
            vAng = newToken.GetProperty<DoubleProperty>(PropertyNames.Angle).Value * Math.PI / -180;
            vN = newToken.GetProperty<Int32Property>(PropertyNames.N).Value;
            vS = newToken.GetProperty<Int32Property>(PropertyNames.Steps).Value;
            PrimColor = ColorBgra.FromOpaqueInt32(newToken.GetProperty<Int32Property>(PropertyNames.Color).Value);
            vCV = newToken.GetProperty<Int32Property>(PropertyNames.ColorX).Value;
            BrushWidth = newToken.GetProperty<Int32Property>(PropertyNames.BWidth).Value;
            // Transp replaces the alpha of the opaque wheel color. The line that sets PrimColor.A
            // below applies this after the color is decoded.
            AlphaC = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Transp).Value;
            aa = newToken.GetProperty<BooleanProperty>(PropertyNames.AntiA).Value;
            fit = newToken.GetProperty<BooleanProperty>(PropertyNames.Fit).Value;
            fitbw = newToken.GetProperty<BooleanProperty>(PropertyNames.FitBW).Value;
            colorvariation = (vCV != 0);
            PrimColor.A = AlphaC;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // The lock serializes tile rendering on the destination graphics. RenderRI also
            // rewrites shared fields such as PrimColor while it draws.
            lock (DstArgs.Graphics)
                for (int i = startIndex; i < startIndex + length; ++i)
                    RenderRI(DstArgs.Surface, SrcArgs.Surface, rois[i]);
        }

        /// <summary>
        /// Maps a phase t to a color using three sine waves shifted by 0, pi/2 and pi for blue,
        /// green and red, each in 1..255. For example, t=0 gives B=128, G=255, R=128.
        /// </summary>
        ColorBgra Func(double t)
        {
            return ColorBgra.FromBgr(Int32Util.ClampToByte((int)(128 + 127 * Math.Sin(t))),
                Int32Util.ClampToByte((int)(128 + 127 * Math.Sin(Math.PI / 2 + t))),
                Int32Util.ClampToByte((int)(128 + 127 * Math.Sin(Math.PI + t))));
        }

        /// <summary>
        /// Draws the complete curve for one tile: it copies src to dst inside rect, then strokes
        /// all vN segments through a Graphics clipped to rect.
        /// </summary>
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            EffectEnvironmentParameters EnvironmentParameters = this.EnvironmentParameters;

            EnvironmentParameters.GetSelection(src.Bounds);
            Rectangle bb = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // Spans are one less than the selection's bounding box. A 801-pixel-wide selection
            // gives width 800, so the half-width vXMax is 400.
            long width = bb.Right - bb.Left - 1;
            long Height = bb.Bottom - bb.Top - 1;
            int vX = bb.Left;
            int vY = bb.Top;

            // This shrinks the drawing area by one brush width and shifts the origin by half of
            // it, so a thick stroke at the fitted extremes stays inside the selection.
            if (fitbw)
            {
                width -= BrushWidth;
                Height -= BrushWidth;
                vX += BrushWidth / 2;
                vY += BrushWidth / 2;
            }

            double vXMax = (double)width / 2.0;
            double vYMax = (double)Height / 2.0;
            System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(PrimColor.A, PrimColor.R, PrimColor.G, PrimColor.B));
            System.Drawing.Pen pen1 = new System.Drawing.Pen(brush, BrushWidth);
            // Round caps let consecutive segments meet without gaps at their joints.
            pen1.StartCap = pen1.EndCap = System.Drawing.Drawing2D.LineCap.Round;

            double[] vCordX = new Double[2 + vN];
            double[] vCordY = new Double[2 + vN];
            // vTeta divides a full turn into vN parts. For example, N=400 gives about 0.0157
            // radians per point.
            double vTeta = 2 * Math.PI / (double)vN;
            float lastX;
            float lastY;
            float x;
            float y;
            double angleI = 0;
            // The radius A is split across Q lobes. With A=200 and Q=5 this gives 40. When Q=0 the
            // division yields a non-finite value, and the check further down returns before any
            // drawing.
            double vAA = vA / vQ;
            double maxX = 1;
            double maxY = 1;
            double ratioX = 1;
            double ratioY = 1;
            double factor = 1;
            int i = 0;

            for (i = 0; i < vN; i++)
            {
                // Point i sits at parameter i*vTeta*vS. The x term pairs cos(angle) with
                // cos((Q-1)*angle), and the y term pairs sin with a subtracted sin of the
                // (Q-1)-fold angle.
                angleI = i * vTeta * vS;
                vCordX[i] = (double)(vAA * ((vQ - 1) * Math.Cos(vAng + angleI) + vK * Math.Cos(vAng + (vQ - 1) * angleI)));
                vCordY[i] = (double)(vAA * ((vQ - 1) * Math.Sin(vAng + angleI) - vK * Math.Sin(vAng + (vQ - 1) * angleI)));
                if (fit)
                {
                    // The maxima start at 1, so a curve smaller than one pixel in some direction
                    // is scaled as if its extent were 1. When fit is off they stay 1 and are not
                    // used.
                    maxX = ((Math.Abs(vCordX[i]) > maxX) ? Math.Abs(vCordX[i]) : maxX);
                    maxY = ((Math.Abs(vCordY[i]) > maxY) ? Math.Abs(vCordY[i]) : maxY);
                }
            }

            // The source tile is copied before drawing, so areas outside the stroke keep the
            // original pixels.
            for (int j = rect.Top; j < rect.Bottom; ++j)
            {
                for (int k = rect.Left; k < rect.Right; ++k)
                {
                    dst[k, j] = src[k, j];
                }
            }

            // With vQ of zero there is no finite curve, so the tile keeps only the source copy.
            if (vQ == 0)
                return;

            if (fit)
            {
                // The smaller ratio is used for both axes, so the curve keeps its shape. For
                // example, half-width 400 over maxX 280 (about 1.43) against half-height 300 over
                // maxY 280 (about 1.07) picks 1.07. With fit off both ratios stay 1, so
                // coordinates are pixel offsets from the center.
                ratioX = vXMax / maxX;
                ratioY = vYMax / maxY;
                if (ratioX < ratioY)
                {
                    ratioY = ratioX;
                }
                else
                {
                    ratioX = ratioY;
                }
            }

            RenderArgs dstRenderArgs = new RenderArgs(dst);
            Graphics dstGraphics = dstRenderArgs.Graphics;

            if (aa)
                dstGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            else
                dstGraphics.SmoothingMode = SmoothingMode.None;
            // Each call draws the full curve, but the clip keeps it from painting outside this
            // tile.
            dstGraphics.Clip = new System.Drawing.Region(rect);

            i = 0;
            double ci = (double)i;
            // Because co equals vTeta*vS*vCV, segment i gets phase vCV times its curve parameter
            // angleI.
            double co = (double)vTeta * vS * vCV;

            if (colorvariation)
            {
                ci = (double)i * co;
                PrimColor = Func(ci);
                PrimColor.A = AlphaC;
                brush.Color = System.Drawing.Color.FromArgb(PrimColor.A, PrimColor.R, PrimColor.G, PrimColor.B);
                pen1.Brush = brush;
            }

            // Points are offset from the selection center (vX+vXMax, vY+vYMax). The scaled curve
            // coordinate is added to that center.
            lastX = (float)(vX + (vXMax + vCordX[i] * ratioX));
            lastY = (float)(vY + (vYMax + vCordY[i] * ratioY));

            // Each segment ends at point i and takes the color computed for that end point.
            for (i = 1; i < vN; i++)
            {
                if (colorvariation)
                {
                    ci = (double)i * co;
                    PrimColor = Func(ci);
                    PrimColor.A = AlphaC;
                    brush.Color = System.Drawing.Color.FromArgb(PrimColor.A, PrimColor.R, PrimColor.G, PrimColor.B);
                    pen1.Brush = brush;
                }

                x = (float)(vX + (vXMax + vCordX[i] * ratioX));
                y = (float)(vY + (vYMax + vCordY[i] * ratioY));
                dstGraphics.DrawLine(pen1, lastX, lastY, x, y);
                lastX = x;
                lastY = y;
            }

            // The closing segment returns to point 0 and reuses point 0's color, which closes the
            // shape.
            i = 0;
            if (colorvariation)
            {
                ci = (double)i * co;
                PrimColor = Func(ci);
                PrimColor.A = AlphaC;
                brush.Color = System.Drawing.Color.FromArgb(PrimColor.A, PrimColor.R, PrimColor.G, PrimColor.B);
                pen1.Brush = brush;
            }

            x = (float)(vX + (vXMax + vCordX[i] * ratioX));
            y = (float)(vY + (vYMax + vCordY[i] * ratioY));
            dstGraphics.DrawLine(pen1, lastX, lastY, x, y);
            // Only the RenderArgs is disposed here. The pen and brush made above are not.
            dstRenderArgs.Dispose();
        }
    }
}
