/*
 * Implements a Paint.NET render effect that draws a chosen outline shape over a number of steps,
 * with settings for offset, size change, rotation, pen width, dash and corner style, tension,
 * transparency, colors and fill. OnCreatePropertyCollection declares each setting with its default
 * and range, and OnCreateConfigUI labels them in French or English depending on the UI culture.
 * OnSetRenderInfo copies the token values into the private fields, then passes the destination,
 * the source and the selection's bounding rectangle to RenderRI. Gdraw draws one step's point
 * list, rotating it by an angle that grows with the step index and choosing straight polygons or
 * curves from the tension. OnRender is empty, so nothing is drawn per region of interest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
namespace ShapesEffect
{
    public sealed partial class ShapesFx : PropertyBasedEffect
    {
        /// <summary>
        /// Index of the selected ShapesList, DashList and JoinList entry, taken from the list
        /// choice by casting its enum value to int, so the position in each enum decides the
        /// number; for example Circle gives 1 and Flower gives 18.
        /// </summary>
        private int aShape;
        private int aDash;
        private int aJoin;
        private int aSteps;

        /// <summary>
        /// Copied from the tTrans property, whose range is -1 to 255 with a default of 255.
        /// </summary>
        private int aTrans;

        /// <summary>
        /// Per-step position and size changes read from the double properties, each limited to
        /// -1000 to 1000.
        /// </summary>
        private double aMoveX;
        private double aMoveY;
        private double aSizeX;
        private double aSizeY;
        /// <summary>
        /// Not read from the token; OnSetRenderInfo always sets it to the constant 32.
        /// </summary>
        private int aColin;
        private float aMargin;
        /// <summary>
        /// Stored already divided by ten, so a setting of 5 becomes 0.5f; zero selects straight
        /// polygons in Gdraw.
        /// </summary>
        private float aTension;
        /// <summary>
        /// Degrees added per step; Gdraw multiplies it by the step index.
        /// </summary>
        private double aRotate;
        private double aBrush;

        /// <summary>
        /// Flags copied from the boolean properties on every OnSetRenderInfo call.
        /// </summary>
        private bool a2color;
        private bool aReverse;
        private bool aSwitch;
        private bool aGrad;
        private bool aRatio;
        private bool aFit;
        private bool aFill;
        /// <summary>
        /// Initialized once when the type is first used, so a later change of UI culture has no
        /// effect; the French texts are used only when the English name is exactly "French", and
        /// any other value falls back to English.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        /// <summary>
        /// Upper bound of the tSteps slider.
        /// </summary>
        public const int MaxPoints = 1000;

        /// <summary>
        /// Menu title chosen by the same culture test used for the dialog labels.
        /// </summary>
        public static string StaticName
        {
            get { if (CICC == "French") return "Formes"; else return "Shapes"; }
        }

        public static Bitmap StaticImage
        {
            get { return Shapes.Resource.Shapes; }
        }

        public static string StaticSubMenuName
        {
            get { return SubmenuNames.Render; }
        }

        /// <summary>
        /// EffectFlags.Configurable makes the host open the dialog built by OnCreateConfigUI before
        /// rendering.
        /// </summary>
        public ShapesFx()
                    : base(StaticName,
                      StaticImage,
                      StaticSubMenuName,
                      EffectFlags.Configurable)
        { }

        /// <summary>
        /// Order matters: aShape holds the position of the chosen member, so inserting or
        /// reordering members changes which shape an index means.
        /// </summary>
        public enum ShapesList
        {
            Square,
            Circle,
            Triangle,
            Diamond,
            Star,
            Hexa,
            Hexa2,
            Plus,
            Heart,
            Cloud,
            Cross,
            Sun,
            Splash,
            Snowflake,
            Butterfly,
            Frog,
            Bat,
            Spider,
            Flower
        }
        /// <summary>
        /// Choices for tDash; the selected position is stored in aDash.
        /// </summary>
        public enum DashList
        {
            Solid,
            Dash,
            DashDot,
            DashDotDot,
            Dot
        }
        /// <summary>
        /// Choices for tJoin; the selected position is stored in aJoin.
        /// </summary>
        public enum JoinList
        {
            Miter,
            Bevel,
            Round
        }

        /// <summary>
        /// Keys that tie each property to its dialog control and to the value read back in
        /// OnSetRenderInfo; a rename must be made in all three places.
        /// </summary>
        public enum PropertyNames
        {
            tShapes,
            tSteps,
            tMoveX,
            tMoveY,
            tSizeX,
            tSizeY,
            tMarge,
            tTension,
            tBrushVar,
            tTrans,
            tRotate,
            t2color,
            tRevert,
            tDash,
            tJoin,
            tSwitch,
            tGrad,
            tRatio,
            tFit,
            tFill
        }

        /// <summary>
        /// Builds the property set in the order the default dialog shows the controls; every
        /// property used in OnSetRenderInfo must be declared here, or the GetProperty lookup there
        /// has nothing to find.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {

            List<Property> props = new List<Property>();
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.tShapes, ShapesList.Square, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.tDash, DashList.Solid, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.tJoin, JoinList.Miter, false));
            // At least one step and at most MaxPoints, with 20 as the default.
            props.Add(new Int32Property(PropertyNames.tSteps, 20, 1, MaxPoints));
            props.Add(new DoubleProperty(PropertyNames.tMoveX, 15, -1000, 1000));
            props.Add(new DoubleProperty(PropertyNames.tMoveY, 15, -1000, 1000));
            // Negative defaults, so with the defaults each step is 15 units further along both
            // axes and 30 units smaller in both sizes.
            props.Add(new DoubleProperty(PropertyNames.tSizeX, -30.00, -1000, 1000));
            props.Add(new DoubleProperty(PropertyNames.tSizeY, -30.00, -1000, 1000));
            props.Add(new DoubleProperty(PropertyNames.tMarge, 0.00, -1000, 1000));
            // The value shown here is ten times what Gdraw receives, because OnSetRenderInfo
            // divides it by 10.
            props.Add(new DoubleProperty(PropertyNames.tTension, 0.00, -1000, 1000));

            props.Add(new Int32Property(PropertyNames.tTrans, 255, -1, 255));

            // Limited to one half turn per step in either direction.
            props.Add(new DoubleProperty(PropertyNames.tRotate, 0.00, -180, 180));

            props.Add(new DoubleProperty(PropertyNames.tBrushVar, 0.00, -1000, 1000));

            props.Add(new BooleanProperty(PropertyNames.t2color, false));
            props.Add(new BooleanProperty(PropertyNames.tRevert, false));
            props.Add(new BooleanProperty(PropertyNames.tSwitch, false));
            props.Add(new BooleanProperty(PropertyNames.tFill, false));
            // Gradient, proportional values and fit to square start switched on, while the other
            // flags start off.
            props.Add(new BooleanProperty(PropertyNames.tGrad, true));
            props.Add(new BooleanProperty(PropertyNames.tRatio, true));
            props.Add(new BooleanProperty(PropertyNames.tFit, true));

            return new PropertyCollection(props);
        }
        /// <summary>
        /// Replaces the default labels with French or English texts; controls and list values that
        /// are not named here keep their default captions.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            if (CICC == "French")
            {
                configUI.SetPropertyControlValue(PropertyNames.tShapes, ControlInfoPropertyNames.DisplayName, "Forme");
                configUI.SetPropertyControlValue(PropertyNames.tDash, ControlInfoPropertyNames.DisplayName, "Style de ligne");
                configUI.SetPropertyControlValue(PropertyNames.tJoin, ControlInfoPropertyNames.DisplayName, "Style des angles");
                configUI.SetPropertyControlValue(PropertyNames.tSteps, ControlInfoPropertyNames.DisplayName, "Nombre de pas");
                configUI.SetPropertyControlValue(PropertyNames.tMoveX, ControlInfoPropertyNames.DisplayName, "Variation position X /pas");
                configUI.SetPropertyControlValue(PropertyNames.tMoveY, ControlInfoPropertyNames.DisplayName, "Variation position Y /pas");
                configUI.SetPropertyControlValue(PropertyNames.tSizeX, ControlInfoPropertyNames.DisplayName, "Variation taille X /pas");
                configUI.SetPropertyControlValue(PropertyNames.tSizeY, ControlInfoPropertyNames.DisplayName, "Variation taille Y /pas");
                configUI.SetPropertyControlValue(PropertyNames.tMarge, ControlInfoPropertyNames.DisplayName, "Marge Extérieure");
                configUI.SetPropertyControlValue(PropertyNames.tTension, ControlInfoPropertyNames.DisplayName, "Tension 0=droite");
                configUI.SetPropertyControlValue(PropertyNames.tTrans, ControlInfoPropertyNames.DisplayName, "Transparence");
                configUI.SetPropertyControlValue(PropertyNames.tRotate, ControlInfoPropertyNames.DisplayName, "Rotation /pas");
                configUI.SetPropertyControlValue(PropertyNames.tBrushVar, ControlInfoPropertyNames.DisplayName, "Variation épaisseur de trait /pas");
                // Each checkbox gets an empty display name and carries its text in Description,
                // which the dialog shows beside the box.
                configUI.SetPropertyControlValue(PropertyNames.t2color, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.t2color, ControlInfoPropertyNames.Description, "Alterner les couleurs");
                configUI.SetPropertyControlValue(PropertyNames.tRevert, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tRevert, ControlInfoPropertyNames.Description, "Inverser le dessin");
                configUI.SetPropertyControlValue(PropertyNames.tSwitch, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tSwitch, ControlInfoPropertyNames.Description, "Inverser les couleurs");
                configUI.SetPropertyControlValue(PropertyNames.tFill, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tFill, ControlInfoPropertyNames.Description, "Remplir l'intérieur");
                configUI.SetPropertyControlValue(PropertyNames.tGrad, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tGrad, ControlInfoPropertyNames.Description, "Faire un dégradé");
                configUI.SetPropertyControlValue(PropertyNames.tRatio, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tRatio, ControlInfoPropertyNames.Description, "Valeur proportionnelles °/00");
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.Description, "Ajuster: Off=image, On=carré");

                // In the French branch every shape except Triangle and Plus is renamed, and all
                // dash and join choices are renamed.
                PropertyControlInfo tShapes_Control = configUI.FindControlForPropertyName(PropertyNames.tShapes);
                tShapes_Control.SetValueDisplayName(ShapesList.Square, "Carré");
                tShapes_Control.SetValueDisplayName(ShapesList.Circle, "Cercle");
                tShapes_Control.SetValueDisplayName(ShapesList.Diamond, "Losange");
                tShapes_Control.SetValueDisplayName(ShapesList.Star, "Etoile");
                tShapes_Control.SetValueDisplayName(ShapesList.Hexa, "Hexagone 1");
                tShapes_Control.SetValueDisplayName(ShapesList.Hexa2, "Hexagone 2");
                tShapes_Control.SetValueDisplayName(ShapesList.Heart, "Coeur");
                tShapes_Control.SetValueDisplayName(ShapesList.Cloud, "Nuage");
                tShapes_Control.SetValueDisplayName(ShapesList.Cross, "Croix");
                tShapes_Control.SetValueDisplayName(ShapesList.Sun, "Soleil");
                tShapes_Control.SetValueDisplayName(ShapesList.Splash, "Tache");
                tShapes_Control.SetValueDisplayName(ShapesList.Snowflake, "Flocon");
                tShapes_Control.SetValueDisplayName(ShapesList.Butterfly, "Papillon");
                tShapes_Control.SetValueDisplayName(ShapesList.Frog, "Grenouille");
                tShapes_Control.SetValueDisplayName(ShapesList.Bat, "Chauve-souris");
                tShapes_Control.SetValueDisplayName(ShapesList.Spider, "Araignée");
                tShapes_Control.SetValueDisplayName(ShapesList.Flower, "Fleur");
                PropertyControlInfo tDash_Control = configUI.FindControlForPropertyName(PropertyNames.tDash);
                tDash_Control.SetValueDisplayName(DashList.Solid, "Continu");
                tDash_Control.SetValueDisplayName(DashList.Dash, "Tiret");
                tDash_Control.SetValueDisplayName(DashList.DashDot, "Tiret point");
                tDash_Control.SetValueDisplayName(DashList.DashDotDot, "Tiret point point");
                tDash_Control.SetValueDisplayName(DashList.Dot, "Point");
                PropertyControlInfo tJoin_Control = configUI.FindControlForPropertyName(PropertyNames.tJoin);
                tJoin_Control.SetValueDisplayName(JoinList.Miter, "Carré");
                tJoin_Control.SetValueDisplayName(JoinList.Round, "Rond");
                tJoin_Control.SetValueDisplayName(JoinList.Bevel, "Biseau");
            }
            else
            {
                configUI.SetPropertyControlValue(PropertyNames.tShapes, ControlInfoPropertyNames.DisplayName, "Shape");
                configUI.SetPropertyControlValue(PropertyNames.tDash, ControlInfoPropertyNames.DisplayName, "Line style");
                configUI.SetPropertyControlValue(PropertyNames.tJoin, ControlInfoPropertyNames.DisplayName, "Corner style");
                configUI.SetPropertyControlValue(PropertyNames.tSteps, ControlInfoPropertyNames.DisplayName, "Number of steps");
                configUI.SetPropertyControlValue(PropertyNames.tMoveX, ControlInfoPropertyNames.DisplayName, "Move X /step");
                configUI.SetPropertyControlValue(PropertyNames.tMoveY, ControlInfoPropertyNames.DisplayName, "Move Y /step");
                configUI.SetPropertyControlValue(PropertyNames.tSizeX, ControlInfoPropertyNames.DisplayName, "Change Size X /step");
                configUI.SetPropertyControlValue(PropertyNames.tSizeY, ControlInfoPropertyNames.DisplayName, "Change Size Y /step");
                configUI.SetPropertyControlValue(PropertyNames.tMarge, ControlInfoPropertyNames.DisplayName, "External margin");
                configUI.SetPropertyControlValue(PropertyNames.tTension, ControlInfoPropertyNames.DisplayName, "Tension 0=straight");
                configUI.SetPropertyControlValue(PropertyNames.tTrans, ControlInfoPropertyNames.DisplayName, "Transparency");
                configUI.SetPropertyControlValue(PropertyNames.tRotate, ControlInfoPropertyNames.DisplayName, "Rotation /step");
                configUI.SetPropertyControlValue(PropertyNames.tBrushVar, ControlInfoPropertyNames.DisplayName, "Change Brushwidth /step");
                configUI.SetPropertyControlValue(PropertyNames.t2color, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.t2color, ControlInfoPropertyNames.Description, "Alternating colors");
                configUI.SetPropertyControlValue(PropertyNames.tRevert, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tRevert, ControlInfoPropertyNames.Description, "Invert the draw");
                configUI.SetPropertyControlValue(PropertyNames.tSwitch, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tSwitch, ControlInfoPropertyNames.Description, "Switch the colors");
                configUI.SetPropertyControlValue(PropertyNames.tFill, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tFill, ControlInfoPropertyNames.Description, "Fill inside");
                configUI.SetPropertyControlValue(PropertyNames.tGrad, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tGrad, ControlInfoPropertyNames.Description, "Do a gradient");
                configUI.SetPropertyControlValue(PropertyNames.tRatio, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tRatio, ControlInfoPropertyNames.Description, "Proportional values °/00");
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.DisplayName, String.Empty);
                configUI.SetPropertyControlValue(PropertyNames.tFit, ControlInfoPropertyNames.Description, "Adjust: Off=image, On=square");

                // The English branch renames only a few values, such as Hexa to "Hexagone 1" and
                // Miter to "Flat", and leaves the other list entries with their default captions.
                PropertyControlInfo tShapes_Control = configUI.FindControlForPropertyName(PropertyNames.tShapes);
                tShapes_Control.SetValueDisplayName(ShapesList.Square, "Square");
                tShapes_Control.SetValueDisplayName(ShapesList.Circle, "Circle");
                tShapes_Control.SetValueDisplayName(ShapesList.Hexa, "Hexagone 1");
                tShapes_Control.SetValueDisplayName(ShapesList.Hexa2, "Hexagone 2");

                PropertyControlInfo tJoin_Control = configUI.FindControlForPropertyName(PropertyNames.tJoin);
                tJoin_Control.SetValueDisplayName(JoinList.Miter, "Flat");
            }
            return configUI;
        }

        /// <summary>
        /// Runs before rendering with the current token; it refreshes every field and then draws
        /// the whole result at once through RenderRI, which is why OnRender can stay empty.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // Value holds the boxed enum member, so the cast yields its position in the enum.
            aShape = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.tShapes).Value;
            aDash = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.tDash).Value;
            aJoin = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.tJoin).Value;
            aSteps = newToken.GetProperty<Int32Property>(PropertyNames.tSteps).Value;
            aMoveX = newToken.GetProperty<DoubleProperty>(PropertyNames.tMoveX).Value;
            aMoveY = newToken.GetProperty<DoubleProperty>(PropertyNames.tMoveY).Value;
            aSizeX = newToken.GetProperty<DoubleProperty>(PropertyNames.tSizeX).Value;
            aSizeY = newToken.GetProperty<DoubleProperty>(PropertyNames.tSizeY).Value;
            // Set on each call no matter what the dialog holds.
            aColin = 32;
            aMargin = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tMarge).Value;
            // Divided as a float, so fractional tension survives; 3 in the dialog becomes 0.3f.
            aTension = (float)newToken.GetProperty<DoubleProperty>(PropertyNames.tTension).Value / 10;
            a2color = newToken.GetProperty<BooleanProperty>(PropertyNames.t2color).Value;
            aReverse = newToken.GetProperty<BooleanProperty>(PropertyNames.tRevert).Value;
            aSwitch = newToken.GetProperty<BooleanProperty>(PropertyNames.tSwitch).Value;
            aFit = newToken.GetProperty<BooleanProperty>(PropertyNames.tFit).Value;
            aFill = newToken.GetProperty<BooleanProperty>(PropertyNames.tFill).Value;
            aGrad = newToken.GetProperty<BooleanProperty>(PropertyNames.tGrad).Value;
            aTrans = newToken.GetProperty<Int32Property>(PropertyNames.tTrans).Value;
            aRatio = newToken.GetProperty<BooleanProperty>(PropertyNames.tRatio).Value;
            aRotate = newToken.GetProperty<DoubleProperty>(PropertyNames.tRotate).Value;
            aBrush = newToken.GetProperty<DoubleProperty>(PropertyNames.tBrushVar).Value;
            // Must come before the next lines, because DstArgs and SrcArgs are read from what the
            // base call stores.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            // The selection is clipped to the source bounds, and GetBoundsInt returns its integer
            // bounding box, so a non-rectangular selection hands RenderRI a rectangle that also
            // covers pixels outside it.
            var aSelection = EnvironmentParameters.GetSelection(SrcArgs.Surface.Bounds);
            var aRectangle = aSelection.GetBoundsInt();
            RenderRI(DstArgs.Surface, SrcArgs.Surface, aRectangle);
        }

        /// <summary>
        /// Returns a new array with every point turned by angle degrees about (cx, cy), leaving the
        /// input untouched; for example (cx+10, cy) at 90 degrees becomes about (cx, cy+10), which
        /// on a Y-down surface appears as a clockwise turn.
        /// </summary>
        public PointF[] RotatePoints(PointF[] listePoints, double angle, float cx, float cy)
        {
            PointF[] rotatedPoints = new PointF[listePoints.Length];
            // Math.Cos and Math.Sin take radians, so 180 degrees becomes pi.
            double angleRadians = angle * Math.PI / 180.0; // Convert angle to radians
            float cosA = (float)Math.Cos(angleRadians);
            float sinA = (float)Math.Sin(angleRadians);
            for (int i = 0; i < listePoints.Length; i++)
            {
                // Translate the point to the origin
                float translatedX = listePoints[i].X - cx;
                float translatedY = listePoints[i].Y - cy;
                // Apply rotation and translation back to the center point
                rotatedPoints[i].X = translatedX * cosA - translatedY * sinA + cx;
                rotatedPoints[i].Y = translatedX * sinA + translatedY * cosA + cy;
            }
            return rotatedPoints;
        }
        /// <summary>
        /// Draws one step: j is the step index and only scales the rotation, so with aRotate 15 the
        /// step with j 4 is turned 60 degrees about (CenX, CenY), while j 0 is left unrotated.
        /// </summary>
        private void Gdraw(Graphics g, PointF[] GPiece, Brush GBrush, Pen GPen, int j, float CenX, float CenY)
        {
            // Skipped when aRotate is zero, which saves the copy; the rotated array replaces only
            // the local reference, so the caller's points are not changed.
            if (aRotate != 0)
                GPiece = RotatePoints(GPiece, aRotate * j, CenX, CenY);
            // Filling comes before the outline so the pen is drawn on top of the brush; the fill
            // uses the same polygon or curve choice as the outline so both follow one path.
            if (aFill)
            {
                if (aTension == 0)
                    g.FillPolygon(GBrush, GPiece);
                else
                    g.FillClosedCurve(GBrush, GPiece, FillMode.Alternate, aTension);
            }
            // With zero tension the points are joined by straight segments, and otherwise by a
            // closed cardinal curve through the same points using aTension and alternate fill
            // mode.
            if (aTension == 0)
                g.DrawPolygon(GPen, GPiece);
            else
                g.DrawClosedCurve(GPen, GPiece, aTension, FillMode.Alternate);
        }

        /// <summary>
        /// Left empty because all output is produced by the RenderRI call in OnSetRenderInfo.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length) { }
    }
}
