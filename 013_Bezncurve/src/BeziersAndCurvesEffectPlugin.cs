/*
 * Draws one stroke in the primary color through six control points that the user places, as an
 * open or closed Bezier chain, a spline through the points, or straight lines, and can add colored
 * markers and guide lines for those points on top. OnCreatePropertyCollection and OnCreateConfigUI
 * define and label the settings, and show the canvas image under each point picker.
 * OnSetRenderInfo copies the token values into fields, takes the selection bounds and prepares the
 * stroke pen. OnRender then copies the source into the destination once per settings change,
 * holding a lock, and calls Render for each rectangle. Render reads only those fields, so it
 * depends on OnSetRenderInfo having run first.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.Rendering;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace Bezncurve
{
    /// <summary>
    /// The effect keeps every setting in instance fields, which OnSetRenderInfo overwrites before
    /// each render pass.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Bezncurve")]
    public class BeziersAndCurvesEffectPlugin : PropertyBasedEffect
    {
        /// <summary>
        /// Bounding box of the selection, set in OnSetRenderInfo; Render places every control point
        /// relative to this box.
        /// </summary>
        Rectangle selection;
        /// <summary>
        /// Primary color read in OnSetRenderInfo; it is used only when priPen is created.
        /// </summary>
        ColorBgra primaryColor;
        /// <summary>
        /// The colored pens have width 5 and draw the outer ring of each point marker; their colors
        /// match the picker names. All pens belong to the effect and are released in OnDispose.
        /// </summary>
        Pen oraPen;
        Pen redPen;
        Pen magPen;
        Pen blaPen;
        Pen whiPen;
        Pen bluPen;
        Pen cyaPen;
        Pen grePen;
        /// <summary>
        /// The gray dashed and dotted pens draw the guide lines between control points when the
        /// markers are shown.
        /// </summary>
        Pen grayDashPen;
        Pen grayDotPen;
        /// <summary>
        /// Stroke pen for the curve. It is created on the first OnSetRenderInfo call, reused after
        /// that, and its Width is set again on every call.
        /// </summary>
        Pen priPen;
        /// <summary>
        /// True once the destination holds a copy of the source for the current settings;
        /// OnSetRenderInfo resets it so the next render starts from a clean copy.
        /// </summary>
        bool copiedSurface;
        /// <summary>
        /// Makes OnRender calls run one at a time, because they share DstArgs.Graphics and the
        /// copiedSurface flag.
        /// </summary>
        readonly object renderLock = new object();
        
        /// <summary>
        /// Name passed to the base constructor as the menu and effect name.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return "Bezncurve";
            }
        }

        /// <summary>
        /// Icon loaded from the assembly's embedded resources and passed to the base constructor.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                Image icon = Bezncurve.Properties.Resources.bezncurve;

                return icon;
            }
        }
        
        /// <summary>
        /// Enum members are the choices of the CurveType list property; OnCreateConfigUI gives each
        /// one a readable label.
        /// </summary>
        public enum CurveTypes
        {
            Bezier,
            ClosedBezier,
            Curve,
            ClosedCurve,
            StraightLines,
            ClosedStraightLines
        }

        /// <summary>
        /// Keys that tie each property to its UI control and to the reads in OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {

            CurveType,
            LineWidth,
            ShowControlPoints,
            Orange,
            Red,
            Magenta,
            Blue,
            Cyan,
            Green,
            AntiAlias
        }


        /// <summary>
        /// Starting values only; OnSetRenderInfo replaces all of them with token values before any
        /// render.
        /// </summary>
        CurveTypes curveType = CurveTypes.ClosedBezier;
        int lineWidth = 2;
        bool showControlPoints = true;
        Pair<double, double> orangePair = Pair.Create(0.0, 0.0);
        Pair<double, double> redPair = Pair.Create(0.0, 0.0);
        Pair<double, double> magentaPair = Pair.Create(0.0, 0.0);
        Pair<double, double> bluePair = Pair.Create(0.0, 0.0);
        Pair<double, double> cyanPair = Pair.Create(0.0, 0.0);
        Pair<double, double> greenPair = Pair.Create(0.0, 0.0);
        bool antiAlias = true;

        /// <summary>
        /// Registers the effect under the Render submenu as configurable and creates the fixed
        /// marker and guide pens; priPen waits until the primary color is known.
        /// </summary>
        public BeziersAndCurvesEffectPlugin() : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
            oraPen = new Pen(Color.Orange, 5);
            redPen = new Pen(Color.Red, 5);
            magPen = new Pen(Color.Magenta, 5);
            blaPen = new Pen(Color.Black, 5);
            whiPen = new Pen(Color.White, 2);
            bluPen = new Pen(Color.Blue, 5);
            cyaPen = new Pen(Color.Cyan, 5);
            grePen = new Pen(Color.Green, 5);
            grayDashPen = new Pen(Color.Gray, 2) { DashStyle = DashStyle.Dash };
            grayDotPen = new Pen(Color.Gray, 1) { DashStyle = DashStyle.Dot };
            priPen = null;
            copiedSurface = false;
        }

        /// <summary>
        /// Disposes each pen and then nulls it, so a second call skips pens that are already
        /// released.
        /// </summary>
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                if (oraPen != null)
                {
                    oraPen.Dispose();
                    oraPen = null;
                }

                if (redPen != null)
                {
                    redPen.Dispose();
                    redPen = null;
                }

                if (magPen != null)
                {
                    magPen.Dispose();
                    magPen = null;
                }

                if (blaPen != null)
                {
                    blaPen.Dispose();
                    blaPen = null;
                }

                if (whiPen != null)
                {
                    whiPen.Dispose();
                    whiPen = null;
                }

                if (bluPen != null)
                {
                    bluPen.Dispose();
                    bluPen = null;
                }

                if (cyaPen != null)
                {
                    cyaPen.Dispose();
                    cyaPen = null;
                }

                if (grePen != null)
                {
                    grePen.Dispose();
                    grePen = null;
                }

                if (grayDashPen != null)
                {
                    grayDashPen.Dispose();
                    grayDashPen = null;
                }

                if (grayDotPen != null)
                {
                    grayDotPen.Dispose();
                    grayDotPen = null;
                }

                if (priPen != null)
                {
                    priPen.Dispose();
                    priPen = null;
                }
             }
             base.OnDispose(disposing);
         }

        /// <summary>
        /// Each point offset ranges from -2 to 2 in units of half the selection size: -1 is the
        /// left or top edge, 0 the center, 1 the right or bottom edge. With the defaults the six
        /// points form a hexagon around the center, for example orange at (-0.33, -0.9) near the
        /// top left.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(StaticListChoiceProperty.CreateForEnum<CurveTypes>(PropertyNames.CurveType, CurveTypes.Bezier, false));
            // Line width in pixels, default 2, limited to 1 through 100; OnSetRenderInfo copies it
            // into priPen.Width.
            props.Add(new Int32Property(PropertyNames.LineWidth, 2, 1, 100));
            props.Add(new BooleanProperty(PropertyNames.ShowControlPoints, true));
            props.Add(new DoubleVectorProperty(PropertyNames.Orange, Pair.Create(-0.33, -0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Red, Pair.Create(-0.66, 0.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Magenta, Pair.Create(-0.33, 0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Blue, Pair.Create(0.33, 0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Cyan, Pair.Create(0.66, 0.0), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new DoubleVectorProperty(PropertyNames.Green, Pair.Create(0.33, -0.9), Pair.Create(-2.0, -2.0), Pair.Create(2.0, 2.0)));
            props.Add(new BooleanProperty(PropertyNames.AntiAlias, true));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Builds the default UI, then sets labels, slider steps and the canvas underlay for each
        /// point picker.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            // One bitmap of the source surface is created here and shared as the underlay of all
            // six pickers, so the user places points over the real image.
            ImageResource importFromCanvasImageResource = ImageResource.FromImage(EnvironmentParameters.SourceSurface.CreateAliasedBitmap());
            configUI.SetPropertyControlValue(PropertyNames.CurveType, ControlInfoPropertyNames.DisplayName, "type of curve");
            PropertyControlInfo CurveTypeControl = configUI.FindControlForPropertyName(PropertyNames.CurveType);
            CurveTypeControl.SetValueDisplayName(CurveTypes.Bezier, "Bezier");
            CurveTypeControl.SetValueDisplayName(CurveTypes.ClosedBezier, "closed Bezier");
            CurveTypeControl.SetValueDisplayName(CurveTypes.Curve, "curve through points");
            CurveTypeControl.SetValueDisplayName(CurveTypes.ClosedCurve, "closed curve through points");
            CurveTypeControl.SetValueDisplayName(CurveTypes.StraightLines, "straight lines to points");
            CurveTypeControl.SetValueDisplayName(CurveTypes.ClosedStraightLines, "closed straight lines to points");
            configUI.SetPropertyControlValue(PropertyNames.LineWidth, ControlInfoPropertyNames.DisplayName, "line width  (uses primary color)");
            // An empty display name leaves only the description text beside the checkbox.
            configUI.SetPropertyControlValue(PropertyNames.ShowControlPoints, ControlInfoPropertyNames.DisplayName, string.Empty);
            // The markers are drawn into the output itself, which is why the label tells the user
            // to clear this before confirming.
            configUI.SetPropertyControlValue(PropertyNames.ShowControlPoints, ControlInfoPropertyNames.Description, "show control points (uncheck before 'OK')");
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.DisplayName, "ORANGE");
            // Steps are in offset units: with a 800-pixel-wide selection (halfW 400), the 0.01
            // up-down step moves a point 4 pixels and the 0.25 large slider step moves it 100
            // pixels.
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Orange, ControlInfoPropertyNames.StaticImageUnderlay, importFromCanvasImageResource);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.DisplayName, "RED");

            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Red, ControlInfoPropertyNames.StaticImageUnderlay, importFromCanvasImageResource);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.DisplayName, "MAGENTA");

            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Magenta, ControlInfoPropertyNames.StaticImageUnderlay, importFromCanvasImageResource);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.DisplayName, "BLUE");

            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Blue, ControlInfoPropertyNames.StaticImageUnderlay, importFromCanvasImageResource);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.DisplayName, "CYAN");

            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Cyan, ControlInfoPropertyNames.StaticImageUnderlay, importFromCanvasImageResource);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.DisplayName, "GREEN");

            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
            configUI.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.StaticImageUnderlay, importFromCanvasImageResource);
            configUI.SetPropertyControlValue(PropertyNames.AntiAlias, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.AntiAlias, ControlInfoPropertyNames.Description, "anti-alias");

            return configUI;
        }

        /// <summary>
        /// Copies every token value into fields so that Render works only from fields and not from
        /// the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            curveType = (CurveTypes)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.CurveType).Value;
            lineWidth = newToken.GetProperty<Int32Property>(PropertyNames.LineWidth).Value;
            showControlPoints = newToken.GetProperty<BooleanProperty>(PropertyNames.ShowControlPoints).Value;
            orangePair = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Orange).Value;
            redPair = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Red).Value;
            magentaPair = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Magenta).Value;
            bluePair = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Blue).Value;
            cyanPair = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Cyan).Value;
            greenPair = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Green).Value;
            antiAlias = newToken.GetProperty<BooleanProperty>(PropertyNames.AntiAlias).Value;
            // Forces the next OnRender to copy the source again, which erases the curve drawn with
            // the previous settings.
            copiedSurface = false;
            // Only the bounding rectangle of the selection is kept, so for a non-rectangular
            // selection the points are placed relative to its box.
            selection = base.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();
            primaryColor = EnvironmentParameters.PrimaryColor;
            
            if (priPen == null)
            {
                 priPen = new Pen(primaryColor.ToColor());
            }

            // Width is set on every call, so a change of the line width setting reaches the reused
            // pen.
            priPen.Width = lineWidth;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Sets the dialog title and lets the user resize the window.
        /// </summary>
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Bezncurve                 July 2014    Sam Painter ";
            props[ControlInfoPropertyNames.WindowIsSizable].Value = true;
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// Copies the source into the destination, then draws the curve clipped to each requested
        /// rectangle.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
         {
             // An empty batch returns before taking the lock or copying anything.
             if (length == 0)
             {
                return;
             }

            lock (renderLock)
            {
            // The whole source is copied once for all rectangles, so later rectangles never
            // overwrite strokes already drawn for earlier ones.
            if (!copiedSurface)
            {
                DstArgs.Surface.CopySurface(SrcArgs.Surface);
                copiedSurface = true;
            }

             for (int i = startIndex; i < startIndex + length; ++i)
             {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
             }
            }
         }
      
        /// <summary>
        /// The full set of points and the whole curve are computed on every call; only the clip
        /// limits which pixels this rectangle receives.
        /// </summary>
        void Render(Surface dst, Surface src, Rectangle rect)
        {

           int top = selection.Top;
           int bottom = selection.Bottom;
           int left = selection.Left;
           int right = selection.Right;
           int height = bottom - top;
           int width = right - left;
           // width / 2 is integer division done before the conversion to double, so a width of 801
           // gives halfW 400.0.
           double halfW = width / 2;
           double halfH = height / 2;
           double orX = orangePair.First;
           double orY = orangePair.Second;
           double reX = redPair.First;
           double reY = redPair.Second;
           double maX = magentaPair.First;
           double maY = magentaPair.Second;
           double blX = bluePair.First;
           double blY = bluePair.Second;
           double cyX = cyanPair.First;
           double cyY = cyanPair.Second;
           double grX = greenPair.First;
           double grY = greenPair.Second;

           // Maps an offset to pixels as left + (1 + offset) * halfW, then truncates. With left 0,
           // halfW 400 and orX -0.33: 0.67 * 400 = 268. An offset of 2 reaches left + 3 * halfW,
           // outside the selection.
           int or1X = (int)(left + ((1.0 + orX) * halfW));
           int or1Y = (int)(top + ((1.0 + orY) * halfH));

           int re1X = (int)(left + ((1.0 + reX) * halfW));
           int re1Y = (int)(top + ((1.0 + reY) * halfH));

           int ma1X = (int)(left + ((1.0 + maX) * halfW));
           int ma1Y = (int)(top + ((1.0 + maY) * halfH));

           int bl1X = (int)(left + ((1.0 + blX) * halfW));
           int bl1Y = (int)(top + ((1.0 + blY) * halfH));

           int cy1X = (int)(left + ((1.0 + cyX) * halfW));
           int cy1Y = (int)(top + ((1.0 + cyY) * halfH));

           int gr1X = (int)(left + ((1.0 + grX) * halfW));
           int gr1Y = (int)(top + ((1.0 + grY) * halfH));

           // Integer midpoints of three point pairs: orange-red, magenta-blue and cyan-green.
           // These become the joins between Bezier segments.
           int or22X = (int)((or1X + re1X) / 2);
           int or22Y = (int)((or1Y + re1Y) / 2);
           int re22X = (int)((ma1X + bl1X) / 2);
           int re22Y = (int)((ma1Y + bl1Y) / 2);
           int cya22X = (int)((cy1X + gr1X) / 2);
           int cya22Y = (int)((cy1Y + gr1Y) / 2);

           // The clip keeps this call from drawing outside rect, so each pixel is drawn by the
           // call that owns its rectangle.
           Graphics g = DstArgs.Graphics;
           g.SetClip(rect);
           // Both branches together set the smoothing mode from the checkbox on every call.
           if(antiAlias == true)
           {
               g.SmoothingMode = SmoothingMode.AntiAlias;
           }
           else if(antiAlias == false)
           {
               g.SmoothingMode = SmoothingMode.None;
           }

           PointF or1 = new PointF(or1X, or1Y);
           PointF re1 = new PointF(re1X, re1Y);
           PointF ma1 = new PointF(ma1X, ma1Y);
           PointF bl1 = new PointF(bl1X, bl1Y);
           PointF cy1 = new PointF(cy1X, cy1Y);
           PointF gr1 = new PointF(gr1X, gr1Y);

           PointF or2 = new PointF(or22X, or22Y);
           PointF re2 = new PointF(re22X, re22Y);
           PointF cya2 = new PointF(cya22X, cya22Y);

           
           // DrawBeziers takes 3n+1 points, and seven gives two segments: or1 to re2 with controls
           // re1 and ma1, then re2 to gr1 with controls bl1 and cy1. re2 is the midpoint of ma1
           // and bl1, so both sides of the join share a tangent and the curve stays smooth there.
           PointF[] points = { or1, re1, ma1, re2, bl1, cy1, gr1 };
           // The six points in order, with no midpoints, used by the spline and straight-line
           // shapes.
           PointF[] pointsB = { or1, re1, ma1, bl1, cy1, gr1 };
           // Ten points give three segments that start and end at or2. Each join (re2, cya2, or2)
           // is the midpoint of the two controls around it, so the loop has no corners, including
           // where it closes.
           PointF[] pointsC = { or2, re1, ma1, re2, bl1, cy1, cya2, gr1, or1, or2 };

            switch (curveType)
            {


                case CurveTypes.Bezier:
                    g.DrawBeziers(priPen, points); 
                    break;

                case CurveTypes.ClosedBezier:
                    // The path is disposed at the end of the using block; CloseFigure joins the
                    // end back to the start, which already coincide at or2.
                    using (GraphicsPath bClosed = new GraphicsPath())
                    {
                        bClosed.StartFigure();
                        bClosed.AddBeziers(pointsC); 
                        bClosed.CloseFigure();
                        g.DrawPath(priPen, bClosed);
                    } 
                    break;

                case CurveTypes.Curve:
                    // Cardinal spline that passes through all six points with the default tension.
                    g.DrawCurve(priPen, pointsB);
                    break;

               case CurveTypes.ClosedCurve:
                    // Like the open spline, but it also curves from the last point back to the
                    // first.
                    g.DrawClosedCurve(priPen, pointsB);
                    break;

                case CurveTypes.StraightLines:
                    g.DrawLines(priPen, pointsB);
                    break;

                case CurveTypes.ClosedStraightLines:
                    // Draws the polyline and adds the closing segment from green back to orange.
                    g.DrawPolygon(priPen, pointsB);
                    break;

            }
           
            // Markers and guide lines are drawn after the curve so they lie on top of it.
            if (showControlPoints)
            {
                // Dotted lines join points that lie within the same open segment; the dashed line
                // joins magenta and blue, whose midpoint is the hidden join re2.
                if (curveType == CurveTypes.Bezier)
                {
                    g.DrawLine(grayDotPen, or1, re1);
                    g.DrawLine(grayDotPen, re1, ma1);
                    g.DrawLine(grayDotPen, bl1, cy1);
                    g.DrawLine(grayDotPen, cy1, gr1);
                    g.DrawLine(grayDashPen, ma1, bl1);
                }
                else if (curveType == CurveTypes.ClosedBezier)
                {
                    g.DrawLine(grayDotPen, re1, ma1);
                    g.DrawLine(grayDotPen, bl1, cy1);
                    g.DrawLine(grayDotPen, gr1, or1);
                    g.DrawLine(grayDashPen, ma1, bl1);
                    g.DrawLine(grayDashPen, cy1, gr1);
                    g.DrawLine(grayDashPen, or1, re1);
                }

                // Each marker is a 10-pixel ring in the point's color, drawn with a width-5 pen,
                // and a 6-pixel white ring inside it, both centered on the point.
                g.DrawEllipse(oraPen, or1X - 5, or1Y - 5, 10, 10);
                g.DrawEllipse(whiPen, or1X - 3, or1Y - 3, 6, 6);
            
                g.DrawEllipse(redPen, re1X - 5, re1Y - 5, 10, 10);
                g.DrawEllipse(whiPen, re1X - 3, re1Y - 3, 6, 6);
            
                g.DrawEllipse(magPen, ma1X - 5, ma1Y - 5, 10, 10);
                g.DrawEllipse(whiPen, ma1X - 3, ma1Y - 3, 6, 6);
           
                g.DrawEllipse(bluPen, bl1X - 5, bl1Y - 5, 10, 10);
                g.DrawEllipse(whiPen, bl1X - 3, bl1Y - 3, 6, 6);
            
                g.DrawEllipse(cyaPen, cy1X - 5, cy1Y - 5, 10, 10);
                g.DrawEllipse(whiPen, cy1X - 3, cy1Y - 3, 6, 6);
            
                g.DrawEllipse(grePen, gr1X - 5, gr1Y - 5, 10, 10);
                g.DrawEllipse(whiPen, gr1X - 3, gr1Y - 3, 6, 6);


                // Black markers show the computed joins the user cannot drag: re2 for both Bezier
                // types, plus or2 and cya2 for the closed one.
                if ((curveType == CurveTypes.Bezier) || (curveType == CurveTypes.ClosedBezier))
                {
                    g.DrawEllipse(blaPen, re22X - 5, re22Y - 5, 10, 10);
                    g.DrawEllipse(whiPen, re22X - 4, re22Y - 4, 8, 8);
                }
                if (curveType == CurveTypes.ClosedBezier)
                {
                    g.DrawEllipse(blaPen, or22X - 5, or22Y - 5, 10, 10);
                    g.DrawEllipse(whiPen, or22X - 4, or22Y - 4, 8, 8);

                    g.DrawEllipse(blaPen, cya22X - 5, cya22Y - 5, 10, 10);
                    g.DrawEllipse(whiPen, cya22X - 4, cya22Y - 4, 8, 8);
                }
            }
       }

    }
}
