/*
 * Paint.NET effect that paints a rectangular frame of one to three nested bands just inside the
 * selection's bounding box, using the primary colour, the secondary colour and, for some modes,
 * their average, with optional one-pixel outlines on every band. OnCreatePropertyCollection
 * defines the settings and OnCreateConfigUI labels them in French or English, depending on CICC.
 * OnSetRenderInfo copies the token values into the private fields through ReadParamValues.
 * OnRender then hands each region of interest to RenderRI, which reads only those fields. RenderRI
 * writes every pixel of the region it gets, either as a frame colour or as a copy of the source
 * pixel, so the fields must be filled before any region is rendered.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.Effects;
using PaintDotNet;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Globalization;

namespace FramesEffect
{
    /// <summary>
    /// Its constructor passes EffectFlags.Configurable together with the localized name, so the
    /// host shows the settings dialog before rendering.
    /// </summary>
    public sealed class FramesFx : PropertyBasedEffect
    {
        /// <summary>
        /// Frame mode as an index from 0 to 6. It comes from casting the ChoiceList value, so PC =
        /// 0, SC = 1, BC = 2, FR1 = 3, FR2 = 4, FR3 = 5 and FR4 = 6. Reordering the enum changes
        /// which branch of RenderRI runs.
        /// </summary>
        private int iChoice;
        /// <summary>
        /// Margin in pixels between each selection edge and the outer band, from 0 to 200.
        /// </summary>
        private int iDistance;
        /// <summary>
        /// Thickness of the outermost band, which every mode draws.
        /// </summary>
        private int iWidthExt;
        /// <summary>
        /// Thickness of the second band, counted inward from the outer band. For modes 5 and 6
        /// ReadParamValues fills it from the WidthMid property.
        /// </summary>
        private int iWidthInt;
        /// <summary>
        /// Thickness of the third band, which only modes 5 and 6 draw. For modes 0 to 4 it just
        /// mirrors iWidthInt.
        /// </summary>
        private int iWidthMid;
        /// <summary>
        /// Alpha from 0 to 255. It replaces the colours' own alpha only when it is below 255.
        /// </summary>
        private int iAlpha;
        /// <summary>
        /// When set, ReadParamValues copies the outer width into both other widths.
        /// </summary>
        private bool iWidthU;
        private bool iInvert;
        private bool iLines;

        public static string StaticName
        {
            get
            {                
                // Only an exact match of the UI culture's English name with "French" gives the
                // French menu name. Any other culture gets the English one.
                return (CICC == "French") ? "Cadres" : "Frames";                
            }
        }

        public static Bitmap StaticImage
        {
            get
            {
                return global::Frames.Resource.Frames;
            }
        }

        public static string StaticSubMenuName
        {
            get
            {
                return SubmenuNames.Render;
            }
        }

        public FramesFx()
            : base(StaticName, StaticImage, StaticSubMenuName, EffectFlags.Configurable)
        {
        }
       
        /// <summary>
        /// Read once, when the type is initialized. Both StaticName and OnCreateConfigUI compare it
        /// with "French" to pick the language of the text.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        public enum PropertyNames
        {
            Choice,
            Distance,
            WidthExt,
            WidthU,
            WidthInt,
            WidthMid,
            Alpha,
            Lines,
            Invert            
        }

        /// <summary>
        /// The declaration order is significant, because RenderRI branches on the integer value of
        /// the chosen member.
        /// </summary>
        public enum ChoiceList
        {
            PC,
            SC,
            BC,
            FR1,
            FR2,
            FR3,
            FR4
        }

       

        #region UserInterface

        /// <summary>
        /// The order in which properties are added is the order in which the default dialog shows
        /// them. Each Int32Property takes a default, a minimum and a maximum, so widths and margin
        /// are limited to 0 to 200 and alpha to 0 to 255. FR1 is the default mode.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection() // Options for User Interface
        {
            List<Property> props = new List<Property>();
            {
                props.Add(StaticListChoiceProperty.CreateForEnum<ChoiceList>(PropertyNames.Choice, ChoiceList.FR1, false));
                props.Add(new Int32Property(PropertyNames.Distance, 0, 0, 200));
                props.Add(new Int32Property(PropertyNames.WidthExt, 10, 0, 200));
                props.Add(new Int32Property(PropertyNames.WidthInt, 10, 0, 200));
                props.Add(new Int32Property(PropertyNames.WidthMid, 10, 0, 200));
                props.Add(new Int32Property(PropertyNames.Alpha, 255, 0, 255));                             
                props.Add(new BooleanProperty(PropertyNames.WidthU, false));
                props.Add(new BooleanProperty(PropertyNames.Invert, false));
                props.Add(new BooleanProperty(PropertyNames.Lines, false));                
            }
            return new PropertyCollection(props);
        }

        /// <summary>
        /// The two branches set the same controls and differ only in the text. Both turn the mode
        /// list into radio buttons, and both give the Invert and Lines checkboxes an empty caption
        /// so that only their description text appears beside the box.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            if (CICC == "French")
            {                
                configUI.SetPropertyControlValue(PropertyNames.Choice, ControlInfoPropertyNames.DisplayName, "Choisissez le type de cadre");
                PropertyControlInfo choice = configUI.FindControlForPropertyName(PropertyNames.Choice);
                choice.SetValueDisplayName(ChoiceList.PC, "Bord simple Couleur primaire");
                choice.SetValueDisplayName(ChoiceList.SC, "Bord simple Couleur secondaire");
                choice.SetValueDisplayName(ChoiceList.BC, "Bord double Couleur primaire + secondaire");
                choice.SetValueDisplayName(ChoiceList.FR1, "Cadre avec deux coins inversés");
                choice.SetValueDisplayName(ChoiceList.FR2, "Cadre avec quatre coins inversés");
                choice.SetValueDisplayName(ChoiceList.FR3, "Cadre avec trois facettes et deux coins inversés");
                choice.SetValueDisplayName(ChoiceList.FR4, "Cadre avec trois facettes et quatre coins inversés");
                configUI.SetPropertyControlType(PropertyNames.Choice, PropertyControlType.RadioButton);
                configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance du bord (marge)");
                configUI.SetPropertyControlValue(PropertyNames.WidthExt, ControlInfoPropertyNames.DisplayName, "Largeur du bord externe");
                configUI.SetPropertyControlValue(PropertyNames.WidthInt, ControlInfoPropertyNames.DisplayName, "Largeur du bord interne");
                configUI.SetPropertyControlValue(PropertyNames.WidthMid, ControlInfoPropertyNames.DisplayName, "Largeur du bord central");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Niveau de transparence");
                configUI.SetPropertyControlValue(PropertyNames.WidthU, ControlInfoPropertyNames.DisplayName, "Options");
                configUI.SetPropertyControlValue(PropertyNames.WidthU, ControlInfoPropertyNames.Description, "Cochez pour Largeurs identiques");
                configUI.SetPropertyControlValue(PropertyNames.Invert, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.Invert, ControlInfoPropertyNames.Description, "Inverser Couleurs Primaire / Secondaire");
                configUI.SetPropertyControlValue(PropertyNames.Lines, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.Lines, ControlInfoPropertyNames.Description, "Ajouter les lignes");
            }
            else
            {              
                configUI.SetPropertyControlValue(PropertyNames.Choice, ControlInfoPropertyNames.DisplayName, "Choose the frame mode");
                PropertyControlInfo choice = configUI.FindControlForPropertyName(PropertyNames.Choice);
                choice.SetValueDisplayName(ChoiceList.PC, "Single border using primary color");
                choice.SetValueDisplayName(ChoiceList.SC, "Single border using secondary color");
                choice.SetValueDisplayName(ChoiceList.BC, "Double border using Prim.Second.colors");
                choice.SetValueDisplayName(ChoiceList.FR1, "Frame with two reversed corners");
                choice.SetValueDisplayName(ChoiceList.FR2, "Frame with four reversed corners");
                choice.SetValueDisplayName(ChoiceList.FR3, "Frame with middle face and two reversed corners");
                choice.SetValueDisplayName(ChoiceList.FR4, "Frame with middle face and four reversed corners");
                configUI.SetPropertyControlType(PropertyNames.Choice, PropertyControlType.RadioButton);                
                configUI.SetPropertyControlValue(PropertyNames.Distance, ControlInfoPropertyNames.DisplayName, "Distance from the edge");
                configUI.SetPropertyControlValue(PropertyNames.WidthExt, ControlInfoPropertyNames.DisplayName, "Width of external border");
                configUI.SetPropertyControlValue(PropertyNames.WidthInt, ControlInfoPropertyNames.DisplayName, "Width of internal border");
                configUI.SetPropertyControlValue(PropertyNames.WidthMid, ControlInfoPropertyNames.DisplayName, "Width of middle face");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Transparency level");
                configUI.SetPropertyControlValue(PropertyNames.WidthU, ControlInfoPropertyNames.DisplayName, "Options");
                configUI.SetPropertyControlValue(PropertyNames.WidthU, ControlInfoPropertyNames.Description, "Check for same width amount");
                configUI.SetPropertyControlValue(PropertyNames.Invert, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.Invert, ControlInfoPropertyNames.Description, "Invert Primary / Secondary Colors");
                configUI.SetPropertyControlValue(PropertyNames.Lines, ControlInfoPropertyNames.DisplayName, string.Empty);
                configUI.SetPropertyControlValue(PropertyNames.Lines, ControlInfoPropertyNames.Description, "Add lines");
            }
            return configUI;
        }
       
        /// <summary>
        /// After copying the settings, it normalizes the three widths so that RenderRI can always
        /// lay out bands as outer, then iWidthInt, then iWidthMid, whatever the mode.
        /// </summary>
        private void ReadParamValues(PropertyBasedEffectConfigToken newToken)
        {
            iChoice = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Choice).Value;
            iDistance = newToken.GetProperty<Int32Property>(PropertyNames.Distance).Value;
            iWidthExt = newToken.GetProperty<Int32Property>(PropertyNames.WidthExt).Value;
            iWidthInt = newToken.GetProperty<Int32Property>(PropertyNames.WidthInt).Value;
            iWidthMid = newToken.GetProperty<Int32Property>(PropertyNames.WidthMid).Value;
            iAlpha = newToken.GetProperty<Int32Property>(PropertyNames.Alpha).Value;            
            iWidthU = newToken.GetProperty<BooleanProperty>(PropertyNames.WidthU).Value;
            iInvert = newToken.GetProperty<BooleanProperty>(PropertyNames.Invert).Value;
            iLines = newToken.GetProperty<BooleanProperty>(PropertyNames.Lines).Value;
            // Same-width option. All three bands take the outer width and the separate inner and
            // middle sliders are ignored.
            if (iWidthU)
            {
                iWidthInt = iWidthExt;
                iWidthMid = iWidthExt;
            }
            else
                if (iChoice < 5)
                {
                    // Modes 0 to 4 never use a third band edge, so the middle-face slider is
                    // ignored there.
                    iWidthMid = iWidthInt;
                }
                else
                {
                    // For modes 5 and 6 the two sliders are swapped. The second band, which those
                    // modes fill with the averaged colour, gets the middle-face width, and the
                    // third band gets the internal width.
                    iWidthInt = newToken.GetProperty<Int32Property>(PropertyNames.WidthMid).Value;
                    iWidthMid = newToken.GetProperty<Int32Property>(PropertyNames.WidthInt).Value;
                }
        }


        #endregion

        #region Render Engine
        /// <summary>
        /// The fields must be loaded before the base call and before any OnRender call, because
        /// RenderRI reads nothing from the token.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            ReadParamValues(newToken);
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Renders only the slice rois[startIndex] to rois[startIndex + length - 1]. Each rectangle
        /// is processed on its own, and the frame geometry always comes from the whole selection
        /// rather than from the rectangle.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];
                RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
            }
        }

        /// <summary>
        /// Band edges come from the selection's bounding box. A non-rectangular selection therefore
        /// still gets a rectangular frame along its bounds, and only pixels inside rect are
        /// written. Inside each loop the region tests run in a fixed order and a later match
        /// overwrites an earlier one, so inner bands and then outlines end up on top.
        /// </summary>
        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            EnvironmentParameters.GetSelection(src.Bounds);
            // W and H are the selection's width and height. The diagonal tests below compare them
            // with x and y taken relative to the selection's top-left corner.
            int W = selection.Right - selection.Left; // Get size for the effect's zone
            int H = selection.Bottom - selection.Top;
            // Each Cn edge moves one band further inward, and left and top edges are inclusive
            // while right and bottom edges are exclusive. For example, Left = 0, Right = 100,
            // margin 5 and widths 10 and 10 give LC = 5, LC1 = 15 and LC2 = 25, with RC = 95, RC1
            // = 85 and RC2 = 75, so the outer left band covers columns 5 to 14. When the bands add
            // up to more than half the selection, LC can reach RC and the horizontal strips become
            // empty.
            int LEFT = selection.Left, LC = LEFT + iDistance, LC1 = LC + iWidthExt, LC2 = LC1 + iWidthInt, LC3 = LC2 + iWidthMid;
            int RIGHT = selection.Right, RC = RIGHT - iDistance, RC1 = RC - iWidthExt, RC2 = RC1 - iWidthInt, RC3 = RC2 - iWidthMid;
            int TOP = selection.Top, TC = TOP + iDistance, TC1 = TC + iWidthExt, TC2 = TC1 + iWidthInt, TC3 = TC2 + iWidthMid;
            int BOTTOM = selection.Bottom, BC = BOTTOM - iDistance, BC1 = BC - iWidthExt, BC2 = BC1 - iWidthInt, BC3 = BC2 - iWidthMid;                  
            ColorBgra Primaire = EnvironmentParameters.PrimaryColor, Secondaire = EnvironmentParameters.SecondaryColor; // Prepare colors
            // The swap happens before the alpha override, so the override reaches whichever colour
            // ends up in each role.
            if (iInvert)
            {
                Secondaire = EnvironmentParameters.PrimaryColor;
                Primaire = EnvironmentParameters.SecondaryColor;
            }
            // At 255 the colours keep their existing alpha, which may already be below 255.
            if (iAlpha < 255)   // Add Alpha Component
            {
                Secondaire.A = (byte)(iAlpha);
                Primaire.A = (byte)(iAlpha);
            }            

            // Combine is the channel-wise average of the two colours, worked in int so the sum
            // cannot overflow: R values of 200 and 100 give 150. Lines is the RGB complement of
            // that average, so with the same numbers its R is 105. Its alpha stays Primaire's,
            // because only R, G and B are set.
            ColorBgra TexFond = Primaire, Combine = Primaire, Lines = Primaire;
            Combine.R = (byte)((Primaire.R + Secondaire.R) / 2);
            Combine.G = (byte)((Primaire.G + Secondaire.G) / 2);
            Combine.B = (byte)((Primaire.B + Secondaire.B) / 2);
            Combine.A = (byte)((Primaire.A + Secondaire.A) / 2);
            Lines.R = (byte)(255 - Combine.R);
            Lines.G = (byte)(255 - Combine.G);
            Lines.B = (byte)(255 - Combine.B);
            // TexFond is the single band colour for modes 0 and 1: the primary colour for PC and
            // the secondary colour for SC.
            if (iChoice == 1) TexFond = Secondaire;
            // That's it, all preparations are done, let's render
            ColorBgra CurrentPixel;
            // Single-band modes. The four strip tests overlap at the corners, which does no harm
            // because they all write TexFond.
            if (iChoice == 0 || iChoice == 1)
            {
                for (int y = rect.Top; y < rect.Bottom; y++)
                {                    
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        CurrentPixel = src[x, y];
                        if (x >= LC && x < LC1 && y >= TC && y < BC) CurrentPixel = TexFond;
                        if (x >= RC1 && x < RC && y >= TC && y < BC) CurrentPixel = TexFond;
                        if (x >= LC && x < RC && y >= TC && y < TC1) CurrentPixel = TexFond;
                        if (x >= LC && x < RC && y >= BC1 && y < BC) CurrentPixel = TexFond;

                        if (iLines)
                        {
                            // Outlines sit on the first and last pixel of each band edge. RC - 1
                            // and BC - 1 are used because RC and BC are exclusive bounds.
                            if (x == LC || x == RC - 1) { if (y >= TC && y < BC) { CurrentPixel = Lines; } }
                            if (x == LC1 || x == RC1 - 1) { if (y >= TC1 && y < BC1) { CurrentPixel = Lines; } }
                            if (y == TC || y == BC - 1) { if (x >= LC && x < RC) { CurrentPixel = Lines; } }
                            if (y == TC1 || y == BC1 - 1) { if (x >= LC1 && x < RC1) { CurrentPixel = Lines; } }
                        }

                        dst[x, y] = CurrentPixel;
                    }
                }
            }
            else
                if (iChoice == 2)
                {
                    // Two flat bands: the primary colour outside and the secondary colour in the
                    // next band inward.
                    for (int y = rect.Top; y < rect.Bottom; y++)
                    {
                        for (int x = rect.Left; x < rect.Right; x++)
                        {
                            CurrentPixel = src[x, y];
                            if (x >= LC && x < LC1 && y >= TC && y < BC) CurrentPixel = Primaire;
                            if (x >= RC1 && x < RC && y >= TC && y < BC) CurrentPixel = Primaire;
                            if (x >= LC && x < RC && y >= TC && y < TC1) CurrentPixel = Primaire;
                            if (x >= LC && x < RC && y >= BC1 && y < BC) CurrentPixel = Primaire;
                            if (x >= LC1 && x < LC2 && y >= TC1 && y < BC1) CurrentPixel = Secondaire;
                            if (x >= RC2 && x < RC1 && y >= TC1 && y < BC1) CurrentPixel = Secondaire;
                            if (x >= LC1 && x < RC1 && y >= TC1 && y < TC2) CurrentPixel = Secondaire;
                            if (x >= LC1 && x < RC1 && y >= BC2 && y < BC1) CurrentPixel = Secondaire;

                            if (iLines)
                            {
                                if (x == LC || x == RC - 1) { if (y >= TC && y < BC) { CurrentPixel = Lines; } }
                                if (x == LC1 || x == RC1 - 1) { if (y >= TC1 && y < BC1) { CurrentPixel = Lines; } }
                                if (x == LC2 || x == RC2 - 1) { if (y >= TC2 && y < BC2) { CurrentPixel = Lines; } }
                                if (y == TC || y == BC - 1) { if (x >= LC && x < RC) { CurrentPixel = Lines; } }
                                if (y == TC1 || y == BC1 - 1) { if (x >= LC1 && x < RC1) { CurrentPixel = Lines; } }
                                if (y == TC2 || y == BC2 - 1) { if (x >= LC2 && x < RC2) { CurrentPixel = Lines; } }
                            }
                            dst[x, y] = CurrentPixel;
                        }
                    }
                }
                else
                    if (iChoice == 3)
                    {
                        // Mode FR1. On each side the band colour is split along a diagonal, and
                        // the two bands use opposite colours on either side of that split.
                        for (int y = rect.Top; y < rect.Bottom; y++)
                        {
                            for (int x = rect.Left; x < rect.Right; x++)
                            {
                                CurrentPixel = src[x, y];
                                // Worked case with Left = Top = 0, the outer band from x = 5 to 14
                                // and x = 8: at y = 3 the test 8 <= 3 fails and the pixel is
                                // primary, while at y = 50 it holds and the pixel is secondary.
                                if (x >= LC && x < LC1 && y >= TC && y < BC)
                                {
                                    // x and y are taken relative to the selection's top-left
                                    // corner, so the split runs along the selection's own
                                    // corner diagonal.
                                    if (x - LEFT <= y - TOP) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                }
                                // W - (x - LEFT) equals RIGHT - x, which is 1 for the last column,
                                // and H - (y - TOP) is BOTTOM - y. With W = 100, H = 80 and x = 92
                                // this gives 8: at y = 40, 8 <= 40 gives primary, and at y = 78, 8
                                // <= 2 fails and gives secondary.
                                if (x >= RC1 && x < RC && y >= TC && y < BC)
                                {
                                    if (W - (x - LEFT) <= H - (y - TOP)) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                }
                                // The top strip runs only from LC1 to RC1, so it does not overlap
                                // the side strips, which already cover the full height from TC to
                                // BC.
                                if (x >= LC1 && x < RC1 && y >= TC && y < TC1)
                                {
                                    if (W - (x - LEFT) < y - TOP) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                }
                                if (x >= LC1 && x < RC1 && y >= BC1 && y < BC)
                                {
                                    if (x - LEFT < H - (y - TOP)) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                }

                                // Same diagonal test as the outer left band, but with the colours
                                // swapped, so the second band mirrors the outer one.
                                if (x >= LC1 && x < LC2 && y >= TC1 && y < BC1)
                                {
                                    if (x - LEFT <= y - TOP) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                }
                                if (x >= RC2 && x < RC1 && y >= TC1 && y < BC1)
                                {
                                    if (W - (x - LEFT) <= H - (y - TOP)) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                }
                                if (x >= LC2 && x < RC2 && y >= TC1 && y < TC2)
                                {
                                    if (W - (x - LEFT) < y - TOP) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                }
                                if (x >= LC2 && x < RC2 && y >= BC2 && y < BC1)
                                {
                                    if (x - LEFT < H - (y - TOP)) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                }
                                if (iLines)
                                {
                                    if (x == LC || x == RC - 1) { if (y >= TC && y < BC) { CurrentPixel = Lines; } }
                                    if (x == LC1 || x == RC1 - 1) { if (y >= TC1 && y < BC1) { CurrentPixel = Lines; } }
                                    if (x == LC2 || x == RC2 - 1) { if (y >= TC2 && y < BC2) { CurrentPixel = Lines; } }
                                    if (y == TC || y == BC - 1) { if (x >= LC && x < RC) { CurrentPixel = Lines; } }
                                    if (y == TC1 || y == BC1 - 1) { if (x >= LC1 && x < RC1) { CurrentPixel = Lines; } }
                                    if (y == TC2 || y == BC2 - 1) { if (x >= LC2 && x < RC2) { CurrentPixel = Lines; } }
                                }
                                dst[x, y] = CurrentPixel;
                            }
                        }
                    }
                    else
                        if (iChoice == 4)
                        {
                            // Mode FR2. Side bands use two diagonals, one from each corner, while
                            // top and bottom bands are flat: primary in the outer band and
                            // secondary in the inner band.
                            for (int y = rect.Top; y < rect.Bottom; y++)
                            {
                                for (int x = rect.Left; x < rect.Right; x++)
                                {
                                    CurrentPixel = src[x, y];
                                    // Worked case with Left = Top = 0, BOTTOM = 80 and x = 8. At y
                                    // = 3 the test 8 <= 3 fails and the pixel is primary. At y =
                                    // 40 both parts hold and it is secondary. At y = 75 the test 8
                                    // < 5 fails and it is primary. Secondary therefore fills the
                                    // middle of the side strip and primary fills the corner ends.
                                    if (x >= LC && x < LC1 && y >= TC && y < BC)
                                    {
                                        // Both conditions must hold: above the x - LEFT == y - TOP line and
                                        // before the line x - LEFT == BOTTOM - y. This limits the
                                        // secondary colour to a wedge at each end of the side
                                        // strip.
                                        if (x - LEFT <= y - TOP && x - LEFT < BOTTOM - y) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                    }
                                    // With d = RIGHT - x, the pixel is secondary only when d <=
                                    // BOTTOM - y and d - 1 <= y - TOP. For W = 100, H = 80 and x =
                                    // 92 (d = 8), the rows y = 3 and y = 75 come out primary and y
                                    // = 40 comes out secondary, mirroring the left strip.
                                    if (x >= RC1 && x < RC && y >= TC && y < BC)
                                    {
                                        if (W - (x - LEFT) <= H - (y - TOP) && W - (x - LEFT) - 1 <= y - TOP) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                    }
                                    if (x >= LC1 && x < RC1 && y >= TC && y < TC1)
                                    {
                                        CurrentPixel = Primaire;
                                    }
                                    if (x >= LC1 && x < RC1 && y >= BC1 && y < BC)
                                    {
                                        CurrentPixel = Primaire;
                                    }
                                    // The inner side bands repeat the outer diagonal tests with
                                    // the colours exchanged.
                                    if (x >= LC1 && x < LC2 && y >= TC1 && y < BC1)
                                    {
                                        if (x - LEFT <= y - TOP && x - LEFT < BOTTOM - y) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                    }
                                    if (x >= RC2 && x < RC1 && y >= TC1 && y < BC1)
                                    {
                                        if (W - (x - LEFT) <= H - (y - TOP) && W - (x - LEFT) - 1 <= y - TOP) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                    }
                                    if (x >= LC2 && x < RC2 && y >= TC1 && y < TC2)
                                    {
                                        CurrentPixel = Secondaire;
                                    }
                                    if (x >= LC2 && x < RC2 && y >= BC2 && y < BC1)
                                    {
                                        CurrentPixel = Secondaire;
                                    }
                                    if (iLines)
                                    {
                                        if (x == LC || x == RC - 1) { if (y >= TC && y < BC) { CurrentPixel = Lines; } }
                                        if (x == LC1 || x == RC1 - 1) { if (y >= TC1 && y < BC1) { CurrentPixel = Lines; } }
                                        if (x == LC2 || x == RC2 - 1) { if (y >= TC2 && y < BC2) { CurrentPixel = Lines; } }
                                        if (y == TC || y == BC - 1) { if (x >= LC && x < RC) { CurrentPixel = Lines; } }
                                        if (y == TC1 || y == BC1 - 1) { if (x >= LC1 && x < RC1) { CurrentPixel = Lines; } }
                                        if (y == TC2 || y == BC2 - 1) { if (x >= LC2 && x < RC2) { CurrentPixel = Lines; } }
                                    }
                                    dst[x, y] = CurrentPixel;
                                }
                            }
                        }
                        else
                            if (iChoice == 5)
                            {
                                // Mode FR3, drawn with three bands. The middle band is painted
                                // after the outer band and filled entirely with the averaged
                                // colour, and the third band repeats the outer pattern with the
                                // colours exchanged.
                                for (int y = rect.Top; y < rect.Bottom; y++)
                                {
                                    for (int x = rect.Left; x < rect.Right; x++)
                                    {
                                        CurrentPixel = src[x, y];
                                        // Uses OR, so only one corner end differs. With Left = Top
                                        // = 0, BOTTOM = 80 and x = 8, the rows y = 3 and y = 40
                                        // are secondary, and only y = 75, where 8 > 75 and 8 < 5
                                        // both fail, is primary.
                                        if (x >= LC && x < LC1 && y >= TC && y < BC)
                                        {
                                            if (x - LEFT > y - TOP || x - LEFT < BOTTOM - y) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                        }
                                        // With d = RIGHT - x = 8 and H = 80: at y = 3 neither 8 >
                                        // 77 nor 7 <= 3 holds, so the pixel is secondary, while y
                                        // = 40 and y = 75 are primary.
                                        if (x >= RC1 && x < RC && y >= TC && y < BC)
                                        {
                                            if (W - (x - LEFT) > H - (y - TOP) || W - (x - LEFT) - 1 <= y - TOP) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                        }
                                        // The top strip is flat secondary and the bottom strip is
                                        // flat primary, so top and bottom of the outer band differ
                                        // in this mode.
                                        if (x >= LC1 && x < RC1 && y >= TC && y < TC1)
                                        {
                                            CurrentPixel = Secondaire;
                                        }
                                        if (x >= LC1 && x < RC1 && y >= BC1 && y < BC)
                                        {
                                            CurrentPixel = Primaire;
                                        }
                                        // The middle band spans LC1 to LC2, which is the width
                                        // taken from the middle-face slider after the swap in
                                        // ReadParamValues.
                                        if (x >= LC1 && x < LC2 && y >= TC1 && y < BC1)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        if (x >= RC2 && x < RC1 && y >= TC1 && y < BC1)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        if (x >= LC1 && x < RC1 && y >= TC1 && y < TC2)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        if (x >= LC1 && x < RC1 && y >= BC2 && y < BC1)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        // The third band sits between the C2 and C3 edges and
                                        // repeats the outer diagonal tests with the colours
                                        // exchanged.
                                        if (x >= LC2 && x < LC3 && y >= TC2 && y < BC2)
                                        {
                                            if (x - LEFT > y - TOP || x - LEFT < BOTTOM - y) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                        }
                                        if (x >= RC3 && x < RC2 && y >= TC2 && y < BC2)
                                        {
                                            if (W - (x - LEFT) > H - (y - TOP) || W - (x - LEFT) - 1 <= y - TOP) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                        }
                                        if (x >= LC3 && x < RC3 && y >= TC2 && y < TC3)
                                        {
                                            CurrentPixel = Primaire;
                                        }
                                        if (x >= LC3 && x < RC3 && y >= BC3 && y < BC2)
                                        {
                                            CurrentPixel = Secondaire;
                                        }

                                        if (iLines)
                                        {
                                            // The outline set grows to four rectangles here, one
                                            // for each band edge including C3.
                                            if (x == LC || x == RC - 1) { if (y >= TC && y < BC) { CurrentPixel = Lines; } }
                                            if (x == LC1 || x == RC1 - 1) { if (y >= TC1 && y < BC1) { CurrentPixel = Lines; } }
                                            if (x == LC2 || x == RC2 - 1) { if (y >= TC2 && y < BC2) { CurrentPixel = Lines; } }
                                            if (x == LC3 || x == RC3 - 1) { if (y >= TC3 && y < BC3) { CurrentPixel = Lines; } }
                                            if (y == TC || y == BC - 1) { if (x >= LC && x < RC) { CurrentPixel = Lines; } }
                                            if (y == TC1 || y == BC1 - 1) { if (x >= LC1 && x < RC1) { CurrentPixel = Lines; } }
                                            if (y == TC2 || y == BC2 - 1) { if (x >= LC2 && x < RC2) { CurrentPixel = Lines; } }
                                            if (y == TC3 || y == BC3 - 1) { if (x >= LC3 && x < RC3) { CurrentPixel = Lines; } }
                                        }
                                        dst[x, y] = CurrentPixel;
                                    }
                                }
                            }
                            else
                            { // iChoice = 6
                                // Any value not matched above lands here, which in practice is
                                // FR4: the FR2 diagonal scheme with the averaged middle band of
                                // FR3 inserted between its two coloured bands.
                                for (int y = rect.Top; y < rect.Bottom; y++)
                                {
                                    for (int x = rect.Left; x < rect.Right; x++)
                                    {
                                        CurrentPixel = src[x, y];
                                        // Same two-diagonal test as FR2, giving secondary in the
                                        // middle of the side strip and primary at both corner
                                        // ends.
                                        if (x >= LC && x < LC1 && y >= TC && y < BC)
                                        {
                                            if (x - LEFT <= y - TOP && x - LEFT < BOTTOM - y) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                        }
                                        if (x >= RC1 && x < RC && y >= TC && y < BC)
                                        {
                                            if (W - (x - LEFT) <= H - (y - TOP) && W - (x - LEFT) - 1 <= y - TOP) { CurrentPixel = Secondaire; } else { CurrentPixel = Primaire; }
                                        }
                                        // The outer top and bottom strips are flat primary,
                                        // matching the corner ends of the side strips.
                                        if (x >= LC1 && x < RC1 && y >= TC && y < TC1)
                                        {
                                            CurrentPixel = Primaire;
                                        }
                                        if (x >= LC1 && x < RC1 && y >= BC1 && y < BC)
                                        {
                                            CurrentPixel = Primaire;
                                        }
                                        if (x >= LC1 && x < LC2 && y >= TC1 && y < BC1)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        if (x >= RC2 && x < RC1 && y >= TC1 && y < BC1)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        if (x >= LC1 && x < RC1 && y >= TC1 && y < TC2)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        if (x >= LC1 && x < RC1 && y >= BC2 && y < BC1)
                                        {
                                            CurrentPixel = Combine;
                                        }
                                        // The third band reverses the outer band's colours, so its
                                        // side strips are primary in the middle and secondary at
                                        // the ends.
                                        if (x >= LC2 && x < LC3 && y >= TC2 && y < BC2)
                                        {
                                            if (x - LEFT <= y - TOP && x - LEFT < BOTTOM - y) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                        }
                                        if (x >= RC3 && x < RC2 && y >= TC2 && y < BC2)
                                        {
                                            if (W - (x - LEFT) <= H - (y - TOP) && W - (x - LEFT) - 1 <= y - TOP) { CurrentPixel = Primaire; } else { CurrentPixel = Secondaire; }
                                        }
                                        // The third band's top and bottom strips are flat
                                        // secondary, the opposite of the outer band's.
                                        if (x >= LC3 && x < RC3 && y >= TC2 && y < TC3)
                                        {
                                            CurrentPixel = Secondaire;
                                        }
                                        if (x >= LC3 && x < RC3 && y >= BC3 && y < BC2)
                                        {
                                            CurrentPixel = Secondaire;
                                        }

                                        // The outlines are drawn last, so they cover every band
                                        // colour and the source pixels along all four band edges.
                                        if (iLines)
                                        {
                                            if (x == LC || x == RC - 1) { if (y >= TC && y < BC) { CurrentPixel = Lines; } }
                                            if (x == LC1 || x == RC1 - 1) { if (y >= TC1 && y < BC1) { CurrentPixel = Lines; } }
                                            if (x == LC2 || x == RC2 - 1) { if (y >= TC2 && y < BC2) { CurrentPixel = Lines; } }
                                            if (x == LC3 || x == RC3 - 1) { if (y >= TC3 && y < BC3) { CurrentPixel = Lines; } }
                                            if (y == TC || y == BC - 1) { if (x >= LC && x < RC) { CurrentPixel = Lines; } }
                                            if (y == TC1 || y == BC1 - 1) { if (x >= LC1 && x < RC1) { CurrentPixel = Lines; } }
                                            if (y == TC2 || y == BC2 - 1) { if (x >= LC2 && x < RC2) { CurrentPixel = Lines; } }
                                            if (y == TC3 || y == BC3 - 1) { if (x >= LC3 && x < RC3) { CurrentPixel = Lines; } }
                                        }
                                        dst[x, y] = CurrentPixel;
                                    }
                                }
                            }
        }
    }
    #endregion
}
