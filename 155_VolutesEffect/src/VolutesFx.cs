/*
 * Renders a Paint.NET effect that draws a randomly curling, tapering band inside the selection's
 * bounding rectangle, with optional shapes set along both of its edges. OnSetRenderInfo copies
 * every property into instance fields and then calls RenderRI, which does all of the drawing at
 * once, so OnRender has nothing left to do. RenderRI copies the source into the destination and
 * seeds Rand. It then walks a random path that fills the static point arrays and bounding box, but
 * only on this instance's first render or when a setting differs from the static snapshot of the
 * last build. Those points are scaled into the margin-reduced selection, outlined and optionally
 * filled piece by piece in the primary color, and then decorated with dots in the secondary color.
 * The point arrays, bounding box and snapshot are static, so every instance of the class shares
 * them.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;

namespace VolutesEffect
{
    public sealed class VolutesFx : PropertyBasedEffect
    {
        /// <summary>
        /// English name of the current UI culture. OnCreateConfigUI picks French labels only when
        /// it equals "French" exactly; any other value gets English labels.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;
        /// <summary>
        /// Keys of the properties. OnCreatePropertyCollection defines them, OnCreateConfigUI labels
        /// them, and OnSetRenderInfo reads them back by the same keys.
        /// </summary>
        public enum PropertyNames { tPoints, tStartAngle, tAngle, tWidth, tLength, tSteps, tMargin, tDist, tReseed, tLines, tDotType, tDotMode, tDotSize, tDotAngle, tDot, tFit }

        /// <summary>
        /// Upper bound on the point count and the length of every static point array, so tPoints is
        /// kept within it by its property range.
        /// </summary>
        public const int MaxPoints = 600;

        public static string StaticName
        {
            get { if (CICC == "French") return "Volutes"; else return "Volutes"; }
        }

        public static Bitmap StaticImage
        {
            get { return Volutes.Resource.Volutes; }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Render; }
        }

        /// <summary>
        /// Current settings, copied from the token in OnSetRenderInfo and read by RenderRI. Angles
        /// are in degrees, and aStartAngle holds the negated UI value.
        /// </summary>
        private int aPoints;
        private float aStartAngle;
        private float aAngle;
        private float aMargin;
        private int aWidth;
        private int aSteps;
        private float aDist;
        private int aReseed;
        private bool aLines;
        private int aDotsType;
        private int aDotsMode;
        private float aDotsSize;
        private float aDotAngle;
        private bool aDots ;
        private bool aFit;
        private int aLength;
        public static float saMargin;

        /// <summary>
        /// Registers under the Render submenu with the Configurable flag, so the dialog built by
        /// OnCreateConfigUI is shown.
        /// </summary>
        public VolutesFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public enum DotType { Circle, Line, Diamon, Leaf, Square, Square2, Triangle1, Triangle2, Triangle3, Random }
        /// <summary>
        /// The ordinals drive the side tests in RenderRI. Left 1 draws on the central line's side
        /// and Right 2 on the offset line's side. Both 3 draws on each side, Altern 4 swaps sides
        /// dot by dot, Random 5 picks 0 to 4 for each dot, and None 0 skips dots entirely.
        /// </summary>
        public enum DotList { None, Left, Right, Both, Altern, Random }

        /// <summary>
        /// Sets defaults and ranges; the order of the Add calls sets the order of the controls in
        /// the dialog.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Capped at MaxPoints because RenderRI writes one entry per point into arrays of that
            // length.
            props.Add(new Int32Property (PropertyNames.tPoints, 150, 4, MaxPoints));
            props.Add(new DoubleProperty (PropertyNames.tStartAngle, 0, -180, 180));
            props.Add(new DoubleProperty (PropertyNames.tAngle, 0.75, -180, 180));
            // The margin is taken off every side of the selection, so a negative value lets the
            // drawing extend past the selection, where the clip cuts it off.
            props.Add(new DoubleProperty (PropertyNames.tMargin, 0, -600, 600));
            // Band thickness as a percent of the step length: 50 puts the offset line half a step
            // away from the central line. Negative values put it on the opposite side. The upper
            // bound reuses MaxPoints, which is 600.
            props.Add(new Int32Property (PropertyNames.tWidth, 50, -600, MaxPoints));
            // Upper bound of the random draw that decides how often the turn rate changes. A value
            // of 1 changes it on every step.
            props.Add(new Int32Property(PropertyNames.tLength, 2, 1, 100));
            // Stride over the points, used for both the band pieces and the dots.
            props.Add(new Int32Property (PropertyNames.tSteps, 3, 1, 50));
            props.Add(new BooleanProperty (PropertyNames.tLines, true));
            props.Add(StaticListChoiceProperty.CreateForEnum<DotType>(PropertyNames.tDotType, 0, false));
            // Created here but added after tDotMode, so the size control appears below the mode
            // list. It is a percent of the local step length, so dots shrink along with the band.
            DoubleProperty DotSize = new DoubleProperty(PropertyNames.tDotSize, 100, 0.01, 1800);
            props.Add(StaticListChoiceProperty.CreateForEnum<DotList>(PropertyNames.tDotMode , 0, false));
            props.Add(DotSize);
            props.Add(new DoubleProperty(PropertyNames.tDotAngle, 0, -180, 180));
            props.Add(new BooleanProperty(PropertyNames.tDot, true));
            // Extra outward gap between an edge and its dot, also scaled by the local step length.
            props.Add(new DoubleProperty(PropertyNames.tDist , 3, -600, 600));
            props.Add(new BooleanProperty(PropertyNames.tFit, false));
            // A value of 0 makes RenderRI pick a fresh seed and a random first heading on every
            // render. Any other value is the seed itself and lets tStartAngle set the first
            // heading.
            props.Add(new Int32Property(PropertyNames.tReseed, 35, 0, 100000));

            return new PropertyCollection(props);
        }
        /// <summary>
        /// Builds the default dialog, then replaces the labels and choice captions with French or
        /// English text depending on CICC.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.tPoints, ControlInfoPropertyNames.DisplayName, "Nombre de points");
                configUI.SetPropertyControlValue(PropertyNames.tStartAngle, ControlInfoPropertyNames.DisplayName, "Angle de départ");
                configUI.SetPropertyControlValue(PropertyNames.tAngle, ControlInfoPropertyNames.DisplayName, "Facteur de modification d'angle");
                configUI.SetPropertyControlValue(PropertyNames.tMargin, ControlInfoPropertyNames.DisplayName, "Marge autour");
                configUI.SetPropertyControlValue(PropertyNames.tWidth, ControlInfoPropertyNames.DisplayName, "Epaisseur initiale");
                configUI.SetPropertyControlValue(PropertyNames.tLength, ControlInfoPropertyNames.DisplayName, "Facteur de longueur");
                configUI.SetPropertyControlValue(PropertyNames.tSteps, ControlInfoPropertyNames.DisplayName, "Pas");
                // Check boxes get an empty display name, and their visible text goes into
                // Description instead.
                configUI.SetPropertyControlValue(PropertyNames.tLines, ControlInfoPropertyNames.DisplayName, "");
                configUI.SetPropertyControlValue(PropertyNames.tLines, ControlInfoPropertyNames.Description, "Remplir les lignes");
                configUI.SetPropertyControlValue(PropertyNames.tDot, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tDotType, ControlInfoPropertyNames.DisplayName, "Type de gomettes");
                configUI.SetPropertyControlValue(PropertyNames.tDotMode, ControlInfoPropertyNames.DisplayName, "Choix des gomettes");
                configUI.SetPropertyControlValue(PropertyNames.tDot, ControlInfoPropertyNames.Description, "Remplir les gomettes");
                configUI.SetPropertyControlValue(PropertyNames.tDotSize, ControlInfoPropertyNames.DisplayName, "Taille des gomettes");
                configUI.SetPropertyControlValue(PropertyNames.tDotAngle, ControlInfoPropertyNames.DisplayName, "Angle des gomettes");
                configUI.SetPropertyControlValue(PropertyNames.tDist, ControlInfoPropertyNames.DisplayName, "Distance des gomettes");
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.Description, "Ajuster à l'image");
                configUI.SetPropertyControlValue(PropertyNames.tReseed, ControlInfoPropertyNames.DisplayName, "Générateur aléatoire");
                configUI.SetPropertyControlValue(PropertyNames.tReseed, ControlInfoPropertyNames.Description, "0=hasard");

                // Captions for the drop-down values are set on the control looked up by property
                // name.
                PropertyControlInfo DotModeControl = configUI.FindControlForPropertyName(PropertyNames.tDotMode);
                DotModeControl.SetValueDisplayName(DotList.None, "Aucune");
                DotModeControl.SetValueDisplayName(DotList.Left, "Gauche");
                DotModeControl.SetValueDisplayName(DotList.Right, "Droite");
                DotModeControl.SetValueDisplayName(DotList.Both, "Deux côtés");
                DotModeControl.SetValueDisplayName(DotList.Altern, "Deux côtés alernés");
                DotModeControl.SetValueDisplayName(DotList.Random, "Aléatoire");
                PropertyControlInfo DotTypeControl = configUI.FindControlForPropertyName(PropertyNames.tDotType);
                DotTypeControl.SetValueDisplayName(DotType.Circle, "Cercle");
                DotTypeControl.SetValueDisplayName(DotType.Diamon, "Losange");
                DotTypeControl.SetValueDisplayName(DotType.Line, "Ligne");
                DotTypeControl.SetValueDisplayName(DotType.Square, "Carré");
                DotTypeControl.SetValueDisplayName(DotType.Triangle1, "Triangle 1");
                DotTypeControl.SetValueDisplayName(DotType.Triangle2, "Triangle 2");
                DotTypeControl.SetValueDisplayName(DotType.Triangle3, "Triangle 3");
                DotTypeControl.SetValueDisplayName(DotType.Square2, "Carré 2");
                DotTypeControl.SetValueDisplayName(DotType.Leaf, "Feuille");
                DotTypeControl.SetValueDisplayName(DotType.Random, "Aléatoire");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.tPoints, ControlInfoPropertyNames.DisplayName, "Quantity of points");
                configUI.SetPropertyControlValue(PropertyNames.tStartAngle, ControlInfoPropertyNames.DisplayName, "Angle of start");
                configUI.SetPropertyControlValue(PropertyNames.tAngle, ControlInfoPropertyNames.DisplayName, "Angle change factor");
                configUI.SetPropertyControlValue(PropertyNames.tMargin, ControlInfoPropertyNames.DisplayName, "Margin around");
                configUI.SetPropertyControlValue(PropertyNames.tWidth, ControlInfoPropertyNames.DisplayName, "Initial thickness");
                configUI.SetPropertyControlValue(PropertyNames.tLength, ControlInfoPropertyNames.DisplayName, "Length factor");
                configUI.SetPropertyControlValue(PropertyNames.tSteps, ControlInfoPropertyNames.DisplayName, "Steps");
                configUI.SetPropertyControlValue(PropertyNames.tLines, ControlInfoPropertyNames.DisplayName, "");
                configUI.SetPropertyControlValue(PropertyNames.tLines, ControlInfoPropertyNames.Description, "Fill the volutes");
                configUI.SetPropertyControlValue(PropertyNames.tDotType, ControlInfoPropertyNames.DisplayName, "Type of dots");
                configUI.SetPropertyControlValue(PropertyNames.tDotMode, ControlInfoPropertyNames.DisplayName, "Choice of dots");
                configUI.SetPropertyControlValue(PropertyNames.tDot, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tDot, ControlInfoPropertyNames.Description, "Fill the dots");
                configUI.SetPropertyControlValue(PropertyNames.tDotSize, ControlInfoPropertyNames.DisplayName, "Size of the dots");
                configUI.SetPropertyControlValue(PropertyNames.tDotAngle, ControlInfoPropertyNames.DisplayName, "Angle of the dots");
                configUI.SetPropertyControlValue(PropertyNames.tDist, ControlInfoPropertyNames.DisplayName, "Distance of the dots");
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.Description, "Adjust to the image");
                configUI.SetPropertyControlValue(PropertyNames.tReseed, ControlInfoPropertyNames.DisplayName, "Random generator");
                configUI.SetPropertyControlValue(PropertyNames.tReseed, ControlInfoPropertyNames.Description, "0=random");

                PropertyControlInfo DotModeControl = configUI.FindControlForPropertyName(PropertyNames.tDotMode);
                DotModeControl.SetValueDisplayName(DotList.None, "None");
                DotModeControl.SetValueDisplayName(DotList.Left, "Left");
                DotModeControl.SetValueDisplayName(DotList.Right, "Right");
                DotModeControl.SetValueDisplayName(DotList.Both, "Both sides");
                DotModeControl.SetValueDisplayName(DotList.Altern,"Both sides 1 on 2");
                DotModeControl.SetValueDisplayName(DotList.Random, "Randomized" );
                PropertyControlInfo DotTypeControl = configUI.FindControlForPropertyName(PropertyNames.tDotType);
                DotTypeControl.SetValueDisplayName(DotType.Circle, "Circle");
                DotTypeControl.SetValueDisplayName(DotType.Diamon, "Diamon");
                DotTypeControl.SetValueDisplayName(DotType.Line, "Line");
                DotTypeControl.SetValueDisplayName(DotType.Square ,"Square");
                DotTypeControl.SetValueDisplayName(DotType.Triangle1,"Triangle 1");
                DotTypeControl.SetValueDisplayName(DotType.Triangle2,"Triangle 2");
                DotTypeControl.SetValueDisplayName(DotType.Triangle3,"Triangle 3");
                DotTypeControl.SetValueDisplayName(DotType.Square2,"Square 2");
                DotTypeControl.SetValueDisplayName(DotType.Leaf,"Leaf");
                DotTypeControl.SetValueDisplayName(DotType.Random,"Randomized");
            }
            return configUI;
        }

        /// <summary>
        /// Copies every property into fields and then renders the whole effect here rather than in
        /// OnRender.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            aPoints = newToken.GetProperty<Int32Property>(PropertyNames.tPoints).Value;
            // Stored negated. RenderRI uses it as the first heading in degrees, but only when
            // tReseed is nonzero.
            aStartAngle = -(float)newToken.GetProperty<DoubleProperty>(PropertyNames.tStartAngle).Value;
            aAngle = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tAngle).Value;
            aMargin = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tMargin).Value;
            aWidth = newToken.GetProperty<Int32Property>(PropertyNames.tWidth).Value;
            aSteps = newToken.GetProperty<Int32Property>(PropertyNames.tSteps).Value;
            aDist = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tDist).Value;
            aReseed = newToken.GetProperty<Int32Property>(PropertyNames.tReseed).Value;
            aLines = newToken.GetProperty<BooleanProperty>(PropertyNames.tLines).Value;
            // Choice properties hold enum values; the int casts give the ordinals that RenderRI
            // compares against.
            aDotsType = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.tDotType).Value;
            aDotsMode = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.tDotMode).Value;
            aDotsSize = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tDotSize).Value;
            aDotAngle = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tDotAngle).Value;
            aDots = newToken.GetProperty<BooleanProperty>(PropertyNames.tDot).Value;
            aFit = newToken.GetProperty<BooleanProperty>(PropertyNames.tFit).Value;
            aLength = newToken.GetProperty<Int32Property>(PropertyNames.tLength).Value;
            // Cleared so that RenderRI chooses the seed again for this render.
            randgen = 0;
            // base.SrcArgs and base.DstArgs are read right after this call.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);

            // Bounding rectangle of the selection. RenderRI copies and clips to this rectangle,
            // not to the exact selection shape.
            Rectangle rect = this.EnvironmentParameters.GetSelection(base.SrcArgs.Surface.Bounds).GetBoundsInt();
            RenderRI(base.DstArgs.Surface, base.SrcArgs.Surface, rect);
        }

        /// <summary>
        /// Left empty because OnSetRenderInfo has already drawn the full result.
        /// </summary>
        protected override void OnRender( Rectangle[] rois, int startIndex, int length)
        {
        }

        // Public
        [ThreadStatic]
        public static Random Rand = new Random();
        /// <summary>
        /// Seed for the current render. OnSetRenderInfo sets it to 0, and RenderRI replaces it
        /// before creating Rand from it, so Rand is reassigned there before any use.
        /// </summary>
        public static int randgen = 0;

        /// <summary>
        /// Central line points (sX, sY) and offset line points (rX, rY), one per step, in unscaled
        /// path units. RenderRI rebuilds them only when settings change and maps them into the
        /// selection when drawing.
        /// </summary>
        public static float[] sX = new float[MaxPoints];
        public static float[] sY = new float[MaxPoints];
        public static float[] rX = new float[MaxPoints];
        public static float[] rY = new float[MaxPoints];
        /// <summary>
        /// pL holds the step length at each point, which falls linearly to about 0 at the last
        /// index and scales dot size and gap. pA holds the heading in degrees, used to orient the
        /// dots.
        /// </summary>
        public static float[] pL = new float[MaxPoints];
        public static float[] pA = new float[MaxPoints];

        /// <summary>
        /// Bounding box of both lines in path units. It is reset to extreme values before each
        /// rebuild and widened by the dot reach when dots are on.
        /// </summary>
        public static float MinX = 9999999;
        public static float MaxX = -9999999;
        public static float MinY = 9999999;
        public static float MaxY = -9999999;

        /// <summary>
        /// Stays 0 until this instance has built the arrays once, which forces a rebuild on its
        /// first render even when the static snapshot matches.
        /// </summary>
        private int Bcl = 0;
        /// <summary>
        /// Snapshot of the settings that built the current arrays. The -1 starting values differ
        /// from any valid setting, so the first comparison triggers a build.
        /// </summary>
        public static int saPoints = -1;
        public static float saStartAngle = -1;
        public static float saAngle = -1;
        public static int saWidth = -1;
        public static int saSteps = -1;
        public static float saDist = -1;
        public static int saReseed = -1;
        public static bool saLines = false;
        public static int saDotsType = -1;
        public static int saDotsMode = -1;
        public static float saDotAngle = -1;
        public static float saDotsSize = -1;
        public static bool saDots = false;
        public static bool saFit = false;
        public static int saLength = -1;

        /// <summary>
        /// Called only from OnSetRenderInfo with the base destination and source surfaces, so
        /// writing through base.DstArgs and drawing through dst reach the same surface.
        /// </summary>
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            // Starts from an exact copy of the source inside rect, so pixels the drawing does not
            // cover keep their original values.
            for (int y = rect.Top; y < rect.Bottom; ++y)
                for (int x = rect.Left; x < rect.Right; ++x)
                    base.DstArgs.Surface[x, y] = base.SrcArgs.Surface[x, y];

            Random seedRand = new Random();
            // randgen is always 0 here after OnSetRenderInfo, so this branch runs on every render:
            // a zero tReseed draws a new seed, and any other value is used as the seed.
            if ((randgen == 0) || (aReseed != 0))
            {
                // The seed mixes the thread's hash code with the clock ticks. The +1 keeps Next's
                // exclusive upper bound at least 1 when the mix is 0.
                if (aReseed == 0) randgen = seedRand.Next(1 + Math.Abs(Thread.CurrentThread.GetHashCode() ^ (unchecked((int)DateTime.Now.Ticks))));
                else randgen = aReseed;
            }
            // Rand is reseeded on each render. The path build, when it runs, and then the dot
            // choices draw from it in that order.
            Rand = new Random(randgen);

            // A stride below 1 would leave the stepping loops below stuck, so it is forced to at
            // least 1.
            if (aSteps < 1) aSteps = 1;

            Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // The drawing area is the selection shrunk by the margin on each side. For a selection
            // 400 wide starting at 0 with margin 20, X1 is 20 and W0 is 360.
            float X1 = selection.Left + aMargin;
            float Y1 = selection.Top + aMargin;
            float W0 = selection.Right - X1 - aMargin;
            float H0 = selection.Bottom - Y1 - aMargin;
            // XC, YC is the centre of the area and the start of the path. The mapping below
            // subtracts MinX and MinY, so the start position cancels out and does not move the
            // drawn result.
            float XC = (W0 / 2) + X1;
            float YC = (H0 / 2) + Y1;

            // prepare tools
            ColorBgra pc = this.EnvironmentParameters.PrimaryColor;
            // Secondary colour, used only for the dots.
            ColorBgra sc = this.EnvironmentParameters.SecondaryColor;
            // The app's brush width becomes the pen width for band outlines and for dot outlines
            // and lines.
            int radius = (int)this.EnvironmentParameters.BrushWidth;
            // The primary colour fills and outlines the band through backBrush and backPen;
            // frontBrush and frontPen carry the secondary colour for the dots.
            SolidBrush backBrush = new SolidBrush(Color.FromArgb(pc.A, pc.R, pc.G, pc.B));
            Pen backPen = new Pen(backBrush, (float)radius);
            SolidBrush frontBrush = new SolidBrush(Color.FromArgb(sc.A, sc.R, sc.G, sc.B));
            Pen frontPen = new Pen(frontBrush, (float)radius);

            // Components
            int Points = aPoints;
            // Band thickness as a fraction of the step length: tWidth 50 gives 0.5.
            float WW = aWidth / 100.0f;
            float X = XC;
            float Y = YC;
            // Converts degrees to radians. Every angle in this method is kept in degrees and
            // converted at each Math.Cos or Math.Sin call.
            const float Ang = (float)Math.PI / 180;
            float WW0 = 100.0f;
            float WW1 = WW0 * WW;
            float WW9 = X;
            float ZZ9 = Y;

				// RFac is the current heading in degrees and TFac is the turn added to it per
				// step. Both are set again before the path walk.
				float RFac = 0.0f;;
            float TFac = 0.0f;;

            // Make volutes
            Graphics graph = new RenderArgs(dst).Graphics;
            GraphicsPath trans = null;
            // Anti-aliasing is requested, and a failure to set it is ignored.
            try  { graph.SmoothingMode = SmoothingMode.AntiAlias; } catch {}
            // Clips to the selection's bounding rectangle, so shapes pushed outward by the scale
            // or a negative margin stop at its edge.
            graph.Clip = new Region(rect);

            // Rebuilds the path only on this instance's first render or when a setting differs
            // from the snapshot. Floats count as changed only when they move by more than 0.1.
            // tMargin is not compared; it affects only the mapping and the start point, which the
            // mapping cancels out.
            if ((Bcl == 0) || (aPoints != saPoints)
                 || (Math.Abs(aStartAngle-saStartAngle) > 0.1) 
                 || (Math.Abs(aAngle-saAngle) > 0.1) 
                 || (aWidth != saWidth)
                 || (aSteps != saSteps)
                 || (Math.Abs(aDist-saDist) > 0.1)
                 || (aReseed != saReseed)
                 || (aLines != saLines)
                 || (aDotsType != saDotsType)
                 || (aDotsMode != saDotsMode)
                 || (Math.Abs(aDotsSize-saDotsSize) > 0.1)
                 || (Math.Abs(aDotAngle-saDotAngle) > 0.1)
                 || (aDots != saDots)
                 || (aFit != saFit)
                 || (aLength != saLength))
            {
                // (Re)new situation
                Bcl = 0; MinX = 9999999; MaxX = -9999999; MinY = 9999999; MaxY = -9999999;
                // Records the settings the arrays are about to be built from.
                saPoints = aPoints;
                saStartAngle = aStartAngle;
                saAngle = aAngle;
                saWidth = aWidth;
                saSteps = aSteps;
                saDist = aDist;
                saReseed = aReseed;
                saLines = aLines;
                saDotsType = aDotsType;
                saDotsMode = aDotsMode;
                saDotsSize = aDotsSize;
                saDotAngle = aDotAngle;
                saDots = aDots;
                saFit = aFit;
                saLength = aLength;

                // With seed 0 the first heading is random, from 0 up to 360 degrees; otherwise it
                // is the negated tStartAngle.
                if (aReseed == 0) RFac = (float)(Rand.NextDouble() * 360.0f); else  RFac = aStartAngle;
                TFac = 0.0f;

                X = XC; Y = YC;
                // The first step length is just under 100, and each step is 100/Points shorter.
                // With 150 points, pL starts at about 99.33 and drops by about 0.667 per index,
                // reaching about 0 at the last one.
                WW0 = 100.0f - (100.0f / Points);
                WW1 = WW0 * WW;

                WW9 = X; ZZ9 = Y;
                // The offset point sits WW1 away from the start, at 90 degrees to the heading.
                WW9 = X + (float)(WW1 * Math.Cos((90.0f + RFac) * Ang));
                ZZ9 = Y + (float)(WW1 * Math.Sin((90.0f + RFac) * Ang));
                // Compute the central line
                for (int CLi = 0; CLi < Points; CLi++)
                {
                    // Stores the heading before this step's turn; it is used later to orient the
                    // dot at this index.
                    pA[CLi] = RFac;
                    // longu is a whole number from 1 to tLength with equal odds. Only a draw of 1
                    // changes the turn rate, so tLength 1 changes it on every step and tLength 4
                    // on about one step in four.
                    int longu = (int)(1.0 + Rand.NextDouble() * aLength);
                    // The turn rate changes by a uniform random amount between -tAngle and
                    // +tAngle, so the curvature drifts rather than jumping.
                    if (longu <= 1) TFac = TFac + (float)(Rand.NextDouble() * aAngle * 2.0f - aAngle);
                    // The heading advances by the turn rate unless longu exceeds 5, which can
                    // happen only when tLength is above 5. Those steps keep the previous heading.
                    if (longu <= 5) RFac = RFac + TFac;
                    sX[CLi] = X; sY[CLi] = Y;
                    rX[CLi] = WW9; rY[CLi] = ZZ9;
                    pL[CLi] = WW0;

                    // The bounding box covers both the central points and the offset points.
                    if (X < MinX) MinX = X;     if (X > MaxX) MaxX = X;
                    if (Y < MinY) MinY = Y;     if (Y > MaxY) MaxY = Y;
                    if (WW9 < MinX) MinX = WW9; if (WW9 > MaxX) MaxX = WW9;
                    if (ZZ9 < MinY) MinY = ZZ9; if (ZZ9 > MaxY) MaxY = ZZ9;

                    // The step shrinks before the move, and the band thickness shrinks with it, so
                    // later steps are shorter and the band narrows toward the end.
                    WW0 = WW0 - (100.0f / Points);
                    WW1 = WW0 * WW;
                    // Moves along the current heading by the shortened step, then places the
                    // matching offset point perpendicular to it for the next index.
                    X = X + (float)(WW0 * Math.Cos(RFac * Ang));
                    Y = Y + (float)(WW0 * Math.Sin(RFac * Ang));
                    WW9 = X + (float)(WW1 * Math.Cos((90.0f + RFac) * Ang));
                    ZZ9 = Y + (float)(WW1 * Math.Sin((90.0f + RFac) * Ang));
                }
                // Marks this instance as built, so an unchanged next render reuses the arrays.
                Bcl++;
				if (aDotsMode != 0)
				{
					// With dots on, each side of the box grows by dot size plus gap in path units,
					// so the scaling below also takes in room outside the lines.
					float Nd = aDotsSize + aDist;
					MinX -= Nd; MinY -= Nd; MaxX += Nd; MaxY += Nd;
				}
            }

            // Display
            float RMax; if (MaxX != MinX) RMax = W0 / (MaxX - MinX); else RMax = W0;
            // Scale from path units to pixels on each axis; a zero range falls back to the area
            // size itself. For a 360 by 200 area with ranges of 720 and 200, RMax is 0.5 and RMay
            // is 1.
            float RMay; if (MaxY != MinY) RMay = H0 / (MaxY - MinY); else RMay = H0;
            // Unless tFit is set, both axes take the smaller scale so shapes keep their
            // proportions. In the example above both become 0.5, and the drawing is anchored at
            // the top left of the area.
            if (!aFit)
            {
                if (RMax > RMay) RMax = RMay; else RMay = RMax;
            }

            // Draw the volutes
            backPen.LineJoin = LineJoin.Round;
            // One closed piece per stride, ending at vI = tSteps-1, 2*tSteps-1 and so on.
            for (int vI = aSteps - 1; vI < Points; vI = vI + aSteps)
            {
                // Skips indices below 3 so that the lookbacks vI-1, vI-2 and vI-dSt stay inside
                // the arrays.
                if (vI < 3) continue;
                // dSt is how far back the piece starts. It is 3 when tSteps is 1 or 2; otherwise
                // it is tSteps, except that the first piece uses vI itself and so begins at index
                // 0. With tSteps 5, the pieces cover 0 to 4, 4 to 9, 9 to 14.
                int dSt = 3; if (aSteps >= 3) { if ((vI - aSteps) >= 0) dSt = aSteps; else dSt = vI; }

                trans = new GraphicsPath();

                // Every point maps from path units into the area as (value - Min) * scale + area
                // origin.
                float X2 = ((rX[vI] - MinX) * RMax) + X1;
                float Y2 = ((rY[vI] - MinY) * RMay) + Y1;
                float X3 = ((rX[vI - 1] - MinX) * RMax) + X1;
                float Y3 = ((rY[vI - 1] - MinY) * RMay) + Y1;
                float X4 = ((rX[vI - 2] - MinX) * RMax) + X1;
                float Y4 = ((rY[vI - 2] - MinY) * RMay) + Y1;
                float X1b = ((rX[vI - dSt] - MinX) * RMax) + X1;
                float Y1b = ((rY[vI - dSt] - MinY) * RMay) + Y1;
                float X2b = ((sX[vI] - MinX) * RMax) + X1;
                float Y2b = ((sY[vI] - MinY) * RMay) + Y1;
                // The offset edge is a Bezier from the piece's start to vI, with vI-2 and vI-1 as
                // control points whatever dSt is. A segment then goes between the central and
                // offset points at vI.
                trans.AddBezier(X1b, Y1b, X4, Y4, X3, Y3, X2, Y2);
                trans.AddLine(X2b, Y2b, X2, Y2);

                X2 = ((sX[vI] - MinX) * RMax) + X1;
                Y2 = ((sY[vI] - MinY) * RMay) + Y1;
                X3 = ((sX[vI - 1] - MinX) * RMax) + X1;
                Y3 = ((sY[vI - 1] - MinY) * RMay) + Y1;
                X4 = ((sX[vI - 2] - MinX) * RMax) + X1;
                Y4 = ((sY[vI - 2] - MinY) * RMay) + Y1;
                X1b = ((sX[vI - dSt] - MinX) * RMax) + X1;
                Y1b = ((sY[vI - dSt] - MinY) * RMay) + Y1;
                float X2e = ((rX[vI - dSt] - MinX) * RMax) + X1;
                float Y2e = ((rY[vI - dSt] - MinY) * RMay) + Y1;
                // The central edge runs back the other way to the piece's start, and a last
                // segment reaches the offset line there. Closing the figure gives a slice of band
                // bounded by both lines.
                trans.AddBezier(X2, Y2, X3, Y3, X4, Y4, X1b, Y1b);
                trans.AddLine(X1b, Y1b, X2e, Y2e);
                trans.CloseAllFigures();

                // A drawing error in one piece is swallowed, and the loop carries on with the next
                // piece.
                try 
                {
                    graph.DrawPath(backPen, trans);
                    if (aLines) graph.FillPath(backBrush, trans);
                } catch {}
            }

            // Dots draw from the same Rand sequence right after the path.
            if (aDotsMode != 0)
            {
					 // The starting side for Altern is random. It flips before each dot, so the
					 // first dot gets the opposite of this value.
					 bool lLeft = true;
					 if (Rand.NextDouble() < 0.5) lLeft = !lLeft;
                // vI steps from 0, but dots use vvI = vI-1, so vI 0 is skipped. Dots sit at
                // tSteps-1, 2*tSteps-1 and so on, the same indices where band pieces end.
                for (int vI = 0; vI < Points; vI = vI + aSteps)
                {
                    int vvI = vI - 1;
                    if ((vvI >= 0) && (vvI < Points))
                    {
					      lLeft = !lLeft;
                        try 
                        {
                            // Dot size and gap scale with the local step length: size 100 at a pL
                            // of 50 gives a 50-unit dot. NNd2 is half the dot size.
                            float Nd = aDotsSize * pL[vvI] / 100.0f;
                            float NNd2 = Nd / 2.0f;
                            float NNd = aDist * pL[vvI] / 100.0f;
                            // Dots of 1 unit or less in path units are skipped, which drops those
                            // near the end where pL is close to 0.
                            if (Nd > 1.0f)
                            {
                            float carre = 4.0f;
                            float quoti, X1c, Y1c;
                            float X2, Y2, X3, Y3, X4, Y4, X2b, Y2b;
                            int iType = aDotsType;
                                // The Random type picks one of the ordinals 0 to 8 for each dot
                                // and enlarges that dot by a factor between 1 and 2, after the
                                // size check.
                                if (iType == 9) // Random
                            {
                                iType = (int)(Rand.NextDouble() * 9);
                                Nd = Nd * (1 + (float)Rand.NextDouble());
                            }
                            int iMode = aDotsMode;
                                // The Random mode picks 0 to 4 for each dot, where 0 draws
                                // nothing, and may flip the Altern side as well.
                                if (iMode == 5) // Random
                            {
                                iMode = (int)(Rand.NextDouble() * 5);
                                if (Rand.NextDouble() < 0.5) lLeft = !lLeft;
                            }
                                // Each case computes X1c, Y1c: a push at 90 degrees to the heading
                                // with length (Nd+NNd)/2. It is added on the offset side and
                                // subtracted on the central side, so for a positive tWidth both
                                // sides move away from the band.
                                switch (iType)
									 {
									     case 0: // circle
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    // Offset-line side: Right, Both, or Altern when lLeft is true.
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        // Box corner is the dot centre minus half the dot size,
                                        // scaled per axis. Circles and squares are not rotated
                                        // with the heading.
                                        X3 = ((rX[vvI] + X1c - MinX) * RMax) + X1 - (NNd2 * RMax);
                                        Y3 = ((rY[vvI] + Y1c - MinY) * RMay) + Y1 - (NNd2 * RMay);
                                        if (aDots) graph.FillEllipse(frontBrush, X3, Y3, Nd * RMax, Nd * RMay);
                                        else graph.DrawEllipse(frontPen, X3, Y3, Nd * RMax, Nd * RMay);
                                    }
                                    // Central-line side: Left, Both, or Altern when lLeft is
                                    // false.
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        X3 = ((sX[vvI] - X1c - MinX) * RMax) + X1 - (NNd2 * RMax);
                                        Y3 = ((sY[vvI] - Y1c - MinY) * RMay) + Y1 - (NNd2 * RMay);
                                        if (aDots) graph.FillEllipse(frontBrush, X3, Y3, Nd * RMax, Nd * RMay);
                                        else graph.DrawEllipse(frontPen, X3, Y3, Nd * RMax, Nd * RMay);
                                    }
                                    break;
									     // Square: same placement as the circle, drawn as an
									     // axis-aligned rectangle, filled or outlined according to
									     // tDot.
									     case 4: // square
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        X3 = ((rX[vvI] + X1c - MinX) * RMax) + X1 - (NNd2 * RMax);
                                        Y3 = ((rY[vvI] + Y1c - MinY) * RMay) + Y1 - (NNd2 * RMay);
                                        if (aDots) graph.FillRectangle(frontBrush, X3, Y3, Nd * RMax, Nd * RMay);
                                        else graph.DrawRectangle(frontPen, X3, Y3, Nd * RMax, Nd * RMay);
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        X3 = ((sX[vvI] - X1c - MinX) * RMax) + X1 - (NNd2 * RMax);
                                        Y3 = ((sY[vvI] - Y1c - MinY) * RMay) + Y1 - (NNd2 * RMay);
                                        if (aDots) graph.FillRectangle(frontBrush, X3, Y3, Nd * RMax, Nd * RMay);
                                        else graph.DrawRectangle(frontPen, X3, Y3, Nd * RMax, Nd * RMay);
                                    }
                                    break;
									     // Line: a segment of length Nd through the dot centre,
									     // tilted from the perpendicular by tDotAngle. It is
									     // always stroked, whatever tDot says.
									     case 1: //line
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        quoti = (Nd / 2.0f) * (float)Math.Cos((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        float quotiY = (Nd / 2.0f) * (float)Math.Sin((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        X2 = ((rX[vvI] + X1c + quoti - MinX) * RMax) + X1;
                                        Y2 = ((rY[vvI] + Y1c + quotiY - MinY) * RMay) + Y1;
                                        X3 = ((rX[vvI] + X1c - quoti - MinX) * RMax) + X1;
                                        Y3 = ((rY[vvI] + Y1c - quotiY - MinY) * RMay) + Y1;
                                        graph.DrawLine(frontPen, X2, Y2, X3, Y3);
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        // Subtracting tDotAngle on this side mirrors the tilt
                                        // about the heading, so the two sides are symmetric.
                                        quoti = (Nd / 2.0f) * (float)Math.Cos((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        float quotiY = (Nd / 2.0f) * (float)Math.Sin((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        X2 = ((sX[vvI] - X1c - quoti - MinX) * RMax) + X1;
                                        Y2 = ((sY[vvI] - Y1c - quotiY - MinY) * RMay) + Y1;
                                        X3 = ((sX[vvI] - X1c + quoti - MinX) * RMax) + X1;
                                        Y3 = ((sY[vvI] - Y1c + quotiY - MinY) * RMay) + Y1;
                                        graph.DrawLine(frontPen, X2, Y2, X3, Y3);
                                    }
                                    break;
									     case 2:
									     case 5: 
					     					 carre = 4.0f;
                                    // Diamond and Square 2 share a four-point path: half-length
                                    // Nd/2 across the line and Nd/carre along it. With carre 4 the
                                    // diamond is twice as long across as along; with carre 2 the
                                    // diagonals are equal.
                                    if (iType == 5) carre = 2.0f;
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        // quoti1 points along the perpendicular plus tDotAngle,
                                        // and quoti2 along the heading plus tDotAngle.
                                        float quoti1 = (Nd / 2.0f) * (float)Math.Cos((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2.0f) * (float)Math.Sin((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        X3 = ((rX[vvI] + X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((rY[vvI] + Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((rX[vvI] + X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((rY[vvI] + Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / carre) * (float)Math.Cos((pA[vvI] + aDotAngle) * Ang);
                                        float quoti2Y = (Nd / carre) * (float)Math.Sin((pA[vvI] + aDotAngle) * Ang);
                                        X2 = ((rX[vvI] + X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((rY[vvI] + Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        X2b = ((rX[vvI] + X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((rY[vvI] + Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        // Vertices go across, along, across, along in turn, so the
                                        // outline goes round the shape without crossing itself.
                                        trans.AddLine(X3, Y3, X2b, Y2b);
                                        trans.AddLine(X2b, Y2b, X4, Y4);
                                        trans.AddLine(X4, Y4, X2, Y2);
                                        trans.AddLine(X2, Y2, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        // The central side repeats the shape with tDotAngle
                                        // subtracted.
                                        float quoti1 = (Nd / 2.0f) * (float)Math.Cos((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2.0f) * (float)Math.Sin((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        X3 = ((sX[vvI] - X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((sY[vvI] - Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((sX[vvI] - X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((sY[vvI] - Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / carre) * (float)Math.Cos((pA[vvI] - aDotAngle) * Ang);
                                        float quoti2Y = (Nd / carre) * (float)Math.Sin((pA[vvI] - aDotAngle) * Ang);
                                        X2 = ((sX[vvI] - X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((sY[vvI] - Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        X2b = ((sX[vvI] - X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((sY[vvI] - Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X3, Y3, X2b, Y2b);
                                        trans.AddLine(X2b, Y2b, X4, Y4);
                                        trans.AddLine(X4, Y4, X2, Y2);
                                        trans.AddLine(X2, Y2, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    break;
									     case 6: // triangle 1
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        // Triangle 1: the base lies across the heading at plus and
                                        // minus quoti1, and the third vertex is Nd/2 back against
                                        // the heading at -quoti2.
                                        float quoti1 = (Nd / 2) * (float)Math.Cos((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2) * (float)Math.Sin((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        X3 = ((rX[vvI] + X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((rY[vvI] + Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((rX[vvI] + X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((rY[vvI] + Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / 2) * (float)Math.Cos((pA[vvI] + aDotAngle) * Ang);
                                        float quoti2Y = (Nd / 2) * (float)Math.Sin((pA[vvI] + aDotAngle) * Ang);
                                        X2b = ((rX[vvI] + X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((rY[vvI] + Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X3, Y3, X2b, Y2b);
                                        // The path goes across, to the rear vertex, and back
                                        // across, then closes.
                                        trans.AddLine(X2b, Y2b, X4, Y4);
                                        trans.AddLine(X4, Y4, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2) * (float)Math.Cos((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2) * (float)Math.Sin((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        X3 = ((sX[vvI] - X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((sY[vvI] - Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((sX[vvI] - X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((sY[vvI] - Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / 2) * (float)Math.Cos((pA[vvI] - aDotAngle) * Ang);
                                        float quoti2Y = (Nd / 2) * (float)Math.Sin((pA[vvI] - aDotAngle) * Ang);
                                        X2b = ((sX[vvI] - X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((sY[vvI] - Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X3, Y3, X2b, Y2b);
                                        trans.AddLine(X2b, Y2b, X4, Y4);
                                        trans.AddLine(X4, Y4, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    break;
									     case 7: // triangle 2
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2) * (float)Math.Cos((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2) * (float)Math.Sin((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        X3 = ((rX[vvI] + X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((rY[vvI] + Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((rX[vvI] + X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((rY[vvI] + Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / 2) * (float)Math.Cos((pA[vvI] + aDotAngle) * Ang);
                                        float quoti2Y = (Nd / 2) * (float)Math.Sin((pA[vvI] + aDotAngle) * Ang);
                                        // Triangle 2: same base as Triangle 1, with the third
                                        // vertex Nd/2 forward along the heading.
                                        X2 = ((rX[vvI] + X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((rY[vvI] + Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X3, Y3, X4, Y4);
                                        trans.AddLine(X4, Y4, X2, Y2);
                                        trans.AddLine(X2, Y2, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2) * (float)Math.Cos((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2) * (float)Math.Sin((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        X3 = ((sX[vvI] - X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((sY[vvI] - Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((sX[vvI] - X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((sY[vvI] - Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / 2) * (float)Math.Cos((pA[vvI] - aDotAngle) * Ang);
                                        float quoti2Y = (Nd / 2) * (float)Math.Sin((pA[vvI] - aDotAngle) * Ang);
                                        X2 = ((sX[vvI] - X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((sY[vvI] - Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X3, Y3, X4, Y4);
                                        trans.AddLine(X4, Y4, X2, Y2);
                                        trans.AddLine(X2, Y2, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    break;
									     case 8: // triangle 3
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2) * (float)Math.Cos((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2) * (float)Math.Sin((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        // Triangle 3: the base lies along the heading at plus and
                                        // minus quoti2, and the tip is Nd/2 outward across it.
                                        X3 = ((rX[vvI] + X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((rY[vvI] + Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / 2) * (float)Math.Cos((pA[vvI] + aDotAngle) * Ang);
                                        float quoti2Y = (Nd / 2) * (float)Math.Sin((pA[vvI] + aDotAngle) * Ang);
                                        X2 = ((rX[vvI] + X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((rY[vvI] + Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        X2b = ((rX[vvI] + X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((rY[vvI] + Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X3, Y3, X2b, Y2b);
                                        trans.AddLine(X2b, Y2b, X2, Y2);
                                        trans.AddLine(X2, Y2, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2) * (float)Math.Cos((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2) * (float)Math.Sin((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        // The central side puts its tip at -quoti1, so with a zero
                                        // tDotAngle it also points away from the band.
                                        X2 = ((sX[vvI] - X1c - quoti1 - MinX) * RMax) + X1;
                                        Y2 = ((sY[vvI] - Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / 2) * (float)Math.Cos((pA[vvI] - aDotAngle) * Ang);
                                        float quoti2Y = (Nd / 2) * (float)Math.Sin((pA[vvI] - aDotAngle) * Ang);
                                        X3 = ((sX[vvI] - X1c + quoti2 - MinX) * RMax) + X1;
                                        Y3 = ((sY[vvI] - Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        X2b = ((sX[vvI] - X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((sY[vvI] - Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        trans.AddLine(X2, Y2, X3, Y3);
                                        trans.AddLine(X3, Y3, X2b, Y2b);
                                        trans.AddLine(X2b, Y2b, X2, Y2);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    break;
									     case 3: // leaf
                                    // Leaf: the width along the heading is Nd/2 on each side, and
                                    // the points are at plus and minus quoti1 across it.
                                    carre = 2.0f;
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    if ((iMode == 2) || (iMode == 3) || ((iMode == 4) && (lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2.0f) * (float)Math.Cos((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2.0f) * (float)Math.Sin((90.0f + pA[vvI] + aDotAngle) * Ang);
                                        X3 = ((rX[vvI] + X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((rY[vvI] + Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((rX[vvI] + X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((rY[vvI] + Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / carre) * (float)Math.Cos((pA[vvI] + aDotAngle) * Ang);
                                        float quoti2Y = (Nd / carre) * (float)Math.Sin((pA[vvI] + aDotAngle) * Ang);
                                        X2 = ((rX[vvI] + X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((rY[vvI] + Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        X2b = ((rX[vvI] + X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((rY[vvI] + Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        // Each curve has one control point on X3, so the tangents
                                        // there head toward X2b and X2 and meet at an angle. The
                                        // shape is a lens, pointed at both X3 and X4.
                                        trans.AddBezier(X3, Y3, X3, Y3, X2b, Y2b, X4, Y4);
                                        trans.AddBezier(X4, Y4, X2, Y2, X3, Y3, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    if ((iMode == 1) || (iMode == 3) || ((iMode == 4) && (!lLeft)))
                                    {
                                        trans = new GraphicsPath();
                                        float quoti1 = (Nd / 2.0f) * (float)Math.Cos((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        float quoti1Y = (Nd / 2.0f) * (float)Math.Sin((90.0f + pA[vvI] - aDotAngle) * Ang);
                                        X3 = ((sX[vvI] - X1c + quoti1 - MinX) * RMax) + X1;
                                        Y3 = ((sY[vvI] - Y1c + quoti1Y - MinY) * RMay) + Y1;
                                        X4 = ((sX[vvI] - X1c - quoti1 - MinX) * RMax) + X1;
                                        Y4 = ((sY[vvI] - Y1c - quoti1Y - MinY) * RMay) + Y1;
                                        float quoti2 = (Nd / carre) * (float)Math.Cos((pA[vvI] - aDotAngle) * Ang);
                                        float quoti2Y = (Nd / carre) * (float)Math.Sin((pA[vvI] - aDotAngle) * Ang);
                                        X2 = ((sX[vvI] - X1c + quoti2 - MinX) * RMax) + X1;
                                        Y2 = ((sY[vvI] - Y1c + quoti2Y - MinY) * RMay) + Y1;
                                        X2b = ((sX[vvI] - X1c - quoti2 - MinX) * RMax) + X1;
                                        Y2b = ((sY[vvI] - Y1c - quoti2Y - MinY) * RMay) + Y1;
                                        // Same lens on the central side, with tDotAngle
                                        // subtracted.
                                        trans.AddBezier(X3, Y3, X3, Y3, X2b, Y2b, X4, Y4);
                                        trans.AddBezier(X4, Y4, X2, Y2, X3, Y3, X3, Y3);
                                        trans.CloseAllFigures();
                                        try 
                                        {
                                            if (aDots) graph.FillPath(frontBrush, trans);
                                            else graph.DrawPath(frontPen, trans);
                                        } catch {}
                                    }
                                    break;
										default:
                                    X1c = ((Nd + NNd) / 2.0f) * (float)Math.Cos((90.0f + pA[vvI]) * Ang);
                                    Y1c = ((Nd + NNd) / 2.0f) * (float)Math.Sin((90.0f + pA[vvI]) * Ang);
                                    X3 = ((rX[vvI] + X1c - MinX) * RMax) + X1 - (NNd2 * RMax);
                                    Y3 = ((rY[vvI] + Y1c - MinY) * RMay) + Y1 - (NNd2 * RMay);
                                    graph.FillEllipse(backBrush, X3, Y3, Nd * RMax, Nd * RMay);
                                    graph.DrawEllipse(frontPen, X3, Y3, Nd * RMax, Nd * RMay);
                                    X3 = ((sX[vvI] - X1c - MinX) * RMax) + X1 - (NNd2 * RMax);
                                    Y3 = ((sY[vvI] - Y1c - MinY) * RMay) + Y1 - (NNd2 * RMay);
                                    graph.FillEllipse(backBrush, X3, Y3, Nd * RMax, Nd * RMay);
                                    graph.DrawEllipse(frontPen, X3, Y3, Nd * RMax, Nd * RMay);
                                    break;
								    }
                            }
                        } catch {}  
                    }
                }
            }
        }
    }
}
