/*
 * Turns the selected area into a tileable texture by remapping, for every output pixel, which
 * source pixel it copies. It can mirror or rotate a reduced copy into the quadrants, offset the
 * image by half its size, or blend that offset with the original pixel. Paint.NET builds the
 * options from OnCreatePropertyCollection and OnCreateConfigUI. OnSetRenderInfo copies the chosen
 * values into plain int and bool fields. OnRender then calls RenderRI once per region of interest,
 * and RenderRI reads those fields. The fields are compared against enum ordinals, so the enum
 * order and the numbers tested in RenderRI must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace SeamlessTextureMaker.Effects
{
    /// <summary>
    /// A Paint.NET effect in the Distort submenu. All of its pixel work happens in RenderRI, driven
    /// by fields that OnSetRenderInfo fills.
    /// </summary>
    public sealed class SeamlessTextureMakerEffect : PropertyBasedEffect
    {
        #region Gestion des noms de l'effet

        // Change le nom de l'effet en fonction de la langue de Paint.NET
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;

        /// <summary>
        /// Picks the menu name from CICC, which is read once when the type initializes. Only an
        /// EnglishName exactly equal to "French" gives the French title; any other value gives the
        /// English one.
        /// </summary>
        public static string StaticName
        {
            get
            {
                return CICC == "French" ? "Créer une texture sans bord" : "Seamless Texture Maker";
            }
        }

        #endregion

        #region Gestion de l'image de l'effet

        /// <summary>
        /// Supplies the menu icon from the embedded resource class. The constructor passes it to
        /// the base class.
        /// </summary>
        public static Bitmap StaticImage
        {
            get
            {
                return SeamlessTextureMaker.Resource.Icon;
            }
        }

        #endregion

        #region Dialogue de l'effect

        //Déclaration des variables
        int vChoice; //Variable pour le choix utiliser
        /// <summary>
        /// These fields, with vChoice above, hold the dialog values as plain numbers for RenderRI.
        /// vChoice, vAxis, vFlip and vTransp are enum ordinals, and vAlpha is the checkbox state.
        /// </summary>
        int vAxis; //Variable pour l'axe utiliser
        int vFlip; //Variable pour l'inversion utiliser
        bool vAlpha; //Variable pour inclure la transparence
        int vTransp; //Variable pour la gestion de la transparence

        //Construction de la fenêtre
        enum PropertyNames
        {
            /// <summary>
            /// These members name the properties. The same names are used to build the collection,
            /// label the controls and read the token, so renaming one changes all three.
            /// </summary>
            Choice,
            Axis,
            Alpha,
            Flip,
            Transp
        }

        //Déclaration des listes
        enum AxisList
        {
            /// <summary>
            /// RenderRI tests vAxis against the raw ordinals: Both is 0, Horiz is 1, Verti is 2,
            /// Diag1 is 3 and Diag2 is 4. Reordering these members changes which branch each choice
            /// takes.
            /// </summary>
            Both,
            Horiz,
            Verti,
            Diag1,
            Diag2
        }
        enum ChoiceList
        {
            /// <summary>
            /// Ordinals used in RenderRI: 0 mirrors, 1 rotates, and anything above 1 offsets by
            /// half the size. Of those, 2 takes the max, 3 the average, 4 the min, and 5 copies
            /// without blending.
            /// </summary>
            Mirror,
            Rotate,
            Lighten,
            Average,
            Darken,
            Cut
        }
        enum FlipList
        {
            /// <summary>
            /// Ordinal 1 or 3 reverses the vertical source coordinate, and 2 or 3 reverses the
            /// horizontal one.
            /// </summary>
            No,
            Horizontal,
            Vertical,
            Both
        }
        enum TranspList
        {
            /// <summary>
            /// When a fetched pixel has alpha 0, ordinals 1 to 4 replace it with primary,
            /// secondary, black or white. Ordinal 5 uses the pixel at the current position, and 0
            /// leaves it as is.
            /// </summary>
            transp,
            primcol,
            secdcol,
            black,
            white,
            original
        }

        #endregion

        #region Constructeur

        /// <summary>
        /// Registers the effect as configurable, so Paint.NET shows the dialog built below before
        /// rendering.
        /// </summary>
        public SeamlessTextureMakerEffect()
            : base(StaticName, StaticImage, SubmenuNames.Distort, EffectFlags.Configurable)
        {

        }


        #endregion

        #region Définition du menu de réglages de l'effet

        /// <summary>
        /// Each list property defaults to the first member of its enum, so a fresh dialog mirrors
        /// on both axes with no flip and keeps transparent pixels.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Choice, ChoiceList.Mirror, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Axis, AxisList.Both, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Flip, FlipList.No, false));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Transp, TranspList.transp, false));

            // Unchecked by default, so the blend modes keep the current pixel's alpha unless the
            // user asks otherwise.
            props.Add(new BooleanProperty(PropertyNames.Alpha, false));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default controls and then only relabels them and changes their control
        /// type. The property set itself is fixed by OnCreatePropertyCollection.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            // Uses the same exact CICC comparison as StaticName, so the dialog language always
            // matches the menu title.
            if (CICC == "French")
            {
                //Labels choix du mode
                configUI.SetPropertyControlValue(PropertyNames.Choice, ControlInfoPropertyNames.DisplayName, "Choisir le mode");
                PropertyControlInfo choiceControl = configUI.FindControlForPropertyName(PropertyNames.Choice);
                choiceControl.SetValueDisplayName(ChoiceList.Mirror, "Mirroir sur les axes (réduction)");
                choiceControl.SetValueDisplayName(ChoiceList.Rotate, "Copie avec rotation (réduction)");
                choiceControl.SetValueDisplayName(ChoiceList.Lighten, "Normal+Découpage fusion claire");
                choiceControl.SetValueDisplayName(ChoiceList.Average, "Normal+Découpage fusion moyenne");
                choiceControl.SetValueDisplayName(ChoiceList.Darken, "Normal+Découpage fusion sombre");
                choiceControl.SetValueDisplayName(ChoiceList.Cut, "Découpage seul");

                //Labels choix de l'axe
                configUI.SetPropertyControlValue(PropertyNames.Axis, ControlInfoPropertyNames.DisplayName, "Choisir l'axe (les axes) de symétrie");
                PropertyControlInfo axisControl = configUI.FindControlForPropertyName(PropertyNames.Axis);
                axisControl.SetValueDisplayName(AxisList.Both, "Les deux horizontal et vertical");
                axisControl.SetValueDisplayName(AxisList.Horiz, "Horizontal");
                axisControl.SetValueDisplayName(AxisList.Verti, "Vertical");
                axisControl.SetValueDisplayName(AxisList.Diag1, "Diagonal (en haut à gauche)");
                axisControl.SetValueDisplayName(AxisList.Diag2, "Diagonal (en haut à droite)");

                //Labels choix inversion
                configUI.SetPropertyControlValue(PropertyNames.Flip, ControlInfoPropertyNames.DisplayName, "Inverser la sélection");
                PropertyControlInfo flipControl = configUI.FindControlForPropertyName(PropertyNames.Flip);
                flipControl.SetValueDisplayName(FlipList.No, "Non");
                flipControl.SetValueDisplayName(FlipList.Both, "Les deux");
                flipControl.SetValueDisplayName(FlipList.Horizontal, "Horizontal");
                flipControl.SetValueDisplayName(FlipList.Vertical, "Vertical");



                //Transparence
                configUI.SetPropertyControlValue(PropertyNames.Transp, ControlInfoPropertyNames.DisplayName, "La transparence est...");
                PropertyControlInfo transpControl = configUI.FindControlForPropertyName(PropertyNames.Transp);
                transpControl.SetValueDisplayName(TranspList.transp, "transparente");
                transpControl.SetValueDisplayName(TranspList.primcol, "remplacée par la couleur primaire");
                transpControl.SetValueDisplayName(TranspList.secdcol, "remplacée par la couleur secondaire");
                transpControl.SetValueDisplayName(TranspList.black, "remplacée par du noir");
                transpControl.SetValueDisplayName(TranspList.white, "remplacée par du blanc");
                transpControl.SetValueDisplayName(TranspList.original, "comme l'image originale");


                //Alpha value (inclure la transparence dans la fusion)
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "");
                // The checkbox gets an empty display name, and its visible text is placed in
                // Description.
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Inclure les points transparents");
            }
            else
            {
                //Labels choix du mode
                configUI.SetPropertyControlValue(PropertyNames.Choice, ControlInfoPropertyNames.DisplayName, "Choose the mode");
                PropertyControlInfo choiceControl = configUI.FindControlForPropertyName(PropertyNames.Choice);
                choiceControl.SetValueDisplayName(ChoiceList.Mirror, "Mirror on the axis (reduce)");
                choiceControl.SetValueDisplayName(ChoiceList.Rotate, "Copy and rotate (reduce)");
                choiceControl.SetValueDisplayName(ChoiceList.Lighten, "Normal+Cut blend Lighten");
                choiceControl.SetValueDisplayName(ChoiceList.Average, "Normal+Cut blend Average");
                choiceControl.SetValueDisplayName(ChoiceList.Darken, "Normal+Cut blend Darken");
                choiceControl.SetValueDisplayName(ChoiceList.Cut, "Only cut (aka seamless texture helper)");

                //Labels choix de l'axe
                configUI.SetPropertyControlValue(PropertyNames.Axis, ControlInfoPropertyNames.DisplayName, "Choose the axis of symetry");
                PropertyControlInfo axisControl = configUI.FindControlForPropertyName(PropertyNames.Axis);
                axisControl.SetValueDisplayName(AxisList.Both, "Both horizontal and vertical");
                axisControl.SetValueDisplayName(AxisList.Horiz, "Horizontal");
                axisControl.SetValueDisplayName(AxisList.Verti, "Vertical");
                axisControl.SetValueDisplayName(AxisList.Diag1, "Diagonal (from top left)");
                axisControl.SetValueDisplayName(AxisList.Diag2, "Diagonal (from top right)");

                //Labels choix inversion
                configUI.SetPropertyControlValue(PropertyNames.Flip, ControlInfoPropertyNames.DisplayName, "Flip the selection");

                //Transparence
                configUI.SetPropertyControlValue(PropertyNames.Transp, ControlInfoPropertyNames.DisplayName, "Transparent pixel is...");
                PropertyControlInfo transpControl = configUI.FindControlForPropertyName(PropertyNames.Transp);
                transpControl.SetValueDisplayName(TranspList.transp, "transparent");
                transpControl.SetValueDisplayName(TranspList.primcol, "replaced by primary color");
                transpControl.SetValueDisplayName(TranspList.secdcol, "replaced by secondary color");
                transpControl.SetValueDisplayName(TranspList.black, "replaced by black");
                transpControl.SetValueDisplayName(TranspList.white, "replaced by white");
                transpControl.SetValueDisplayName(TranspList.original, "as original image");

                //Alpha value (inclure la transparence dans la fusion)
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "");
                configUI.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Include transparent pixels");
            }

            //Pour que la liste soit toujours affichée en liste horizontale et pas en menu déroulant
            configUI.SetPropertyControlType(PropertyNames.Axis, PropertyControlType.RadioButton);
            configUI.SetPropertyControlType(PropertyNames.Flip, PropertyControlType.RadioButton);


            return configUI;
        }

        #endregion

        #region Lancement du rendu de l'effet

        /// <summary>
        /// Runs before rendering with the confirmed token. Casting each enum value to int here lets
        /// RenderRI compare plain numbers for every pixel.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            vChoice = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Choice).Value;
            vAxis = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Axis).Value;
            vFlip = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Flip).Value;
            vAlpha = newToken.GetProperty<BooleanProperty>(PropertyNames.Alpha).Value;
            vTransp = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Transp).Value;


            // The base call comes after the fields are set, so they already hold the new values
            // when rendering begins.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Processes only the slice of rectangles from startIndex through startIndex + length - 1.
        /// Each RenderRI call writes only the dst pixels inside its own rectangle.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Rectangle rect = rois[i];

                RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
            }
        }

        #endregion

        #region Déroulement de l'effet (Render real image effect)

        /// <summary>
        /// For each pixel (x1, y1) in rect, this computes a source coordinate (x, y) relative to
        /// the selection bounds. It then fetches and substitutes transparent pixels, optionally
        /// blends with the pixel already at (x1, y1), and writes the result to dst.
        /// </summary>
        void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            // The region is used for the containment test on the computed coordinate, and its
            // integer bounds give the frame all mapping is measured in. Both come from the whole
            // selection, not from rect, so every rectangle maps pixels the same way.
            PdnRegion selection = EnvironmentParameters.GetSelection(src.Bounds);
            Rectangle rectOrigin = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            //Calcul du centre et des offset en X et Y
            int cX = (rectOrigin.Right - rectOrigin.Left)/2;
            int cY = (rectOrigin.Bottom - rectOrigin.Top)/2;
            // The aspect ratios used for diagonal and rotated mapping. For a 200x100 selection, cX
            // = 100 and cY = 50, so oXY = 2 and oYX = 0.5.
            float oXY = ((float)cX / cY);
            float oYX = ((float)cY / cX);

            //Récupération du primaire et du secondaire pour les options
            ColorBgra cP = EnvironmentParameters.PrimaryColor;
            ColorBgra cS = EnvironmentParameters.SecondaryColor;
            // Opaque black and white, used as replacements for transparent pixels when vTransp is
            // 3 or 4.
            ColorBgra cB = ColorBgra.FromBgra(0, 0, 0, 255);
            ColorBgra cW = ColorBgra.FromBgra(255, 255, 255, 255);

            //Comparaison RVB
            ColorBgra D;
            ColorBgra Dc;
            ColorBgra Tc;

            int x = 0;
            int y = 0;

            int x2 = 0;
            int y2 = 0;

            // (x1, y1) is always the output position. x2 and y2 are the position after the
            // diagonal step, and x and y are the final source position.
            for (int y1 = rect.Top; y1 < rect.Bottom; y1++)
            {

                for (int x1 = rect.Left; x1 < rect.Right; x1++)
                {
                    // Without a diagonal axis, mapping starts from the output pixel itself.
                    x2 = x1;
                    y2 = y1;

                    //When symetry on diagnonale get the original pixel
                    if (vAxis == 3)
                    {
                        // Swaps the roles of the axes, scaled by the aspect ratio and rounded to
                        // nearest. In a 200x100 selection at the origin, (40, 10) becomes x2 =
                        // 10*2 = 20 and y2 = 40*0.5 = 20.
                        x2 = (int)((float)(y1 - rectOrigin.Top) * oXY + 0.5f) + rectOrigin.Left;
                        y2 = (int)((float)(x1 - rectOrigin.Left) * oYX + 0.5f) + rectOrigin.Top;
                    }


                    if (vAxis == 4)
                    {
                        // Same swap, but the horizontal distance is measured from the right edge,
                        // which mirrors the diagonal. With width 200, x1 = 40 gives (200 - 41) *
                        // 0.5 + 0.5, so y2 = 80.
                        x2 = (int)((float)(y1 - rectOrigin.Top) * oXY + 0.5f) + rectOrigin.Left;
                        y2 = (int)((float)(rectOrigin.Right - (x1 + 1)) * oYX + 0.5f) + rectOrigin.Top;
                    }

                    // Modes above 1 start their half-size offset from this position.
                    x = x2;
                    y = y2;


                    // Each half reads from twice its distance to the near edge, so a half-size
                    // copy fills one half and its mirror fills the other. With width 200: x2 = 30
                    // reads 60, x2 = 99 reads 198, x2 = 100 reads (199 - 100) * 2 = 198, and the
                    // far edge x2 = 199 reads 0.
                    if (vChoice == 0)
                    {
                        if (x2 < cX + rectOrigin.Left)
                        {
                            x = (int)(((float)x2 - rectOrigin.Left) * 2 + rectOrigin.Left);
                        }
                        else
                        {
                            x = ((rectOrigin.Right - 1 - x2) * 2 + rectOrigin.Left);
                        }
                        if (y2 < cY + rectOrigin.Top)
                        {
                            y = (int)(((float)y2 - rectOrigin.Top) * 2 + rectOrigin.Top);
                        }
                        else
                        {
                            y = ((rectOrigin.Bottom - 1 - y2) * 2 + rectOrigin.Top);
                        }
                    }

                    //Copie avec rotation
                    if (vChoice == 1)
                    {
                        // The top-left quadrant holds a half-size copy. The other quadrants hold
                        // the same copy turned. The bottom-right one is turned by 180 degrees, and
                        // the other two swap axes using the aspect ratios, so the copy stays in
                        // frame on non-square selections.
                        if (x2 < cX + rectOrigin.Left && y2 < cY + rectOrigin.Top)
                        {
                            x = (int)(((float)x2 - rectOrigin.Left) * 2 + rectOrigin.Left);
                            y = (int)(((float)y2 - rectOrigin.Top) * 2 + rectOrigin.Top);
                        }
                        else if (x2 < cX + rectOrigin.Left && y2 >= cY + rectOrigin.Top)
                        {
                            // Bottom-left quadrant: the distance below the centre becomes the
                            // source x and the distance left of the centre becomes the source y,
                            // each doubled and rescaled.
                            x = (int)((y2 - (cY + rectOrigin.Top - 1)) * 2 / oYX) + rectOrigin.Left;
                            y = (int)(((float)(cX + rectOrigin.Left - 1) - x2) * 2 / oXY) + rectOrigin.Top;
                        }
                        else if (x2 >= cX + rectOrigin.Left && y2 >= cY + rectOrigin.Top)
                        {
                            // Bottom-right quadrant: doubled distances from the right and bottom
                            // edges, which is the top-left copy turned 180 degrees.
                            x = ((rectOrigin.Right - 1 - x2) * 2 + rectOrigin.Left);
                            y = ((rectOrigin.Bottom - 1 - y2) * 2 + rectOrigin.Top);
                        }
                        else
                        {
                            // Top-right quadrant: the distance above the centre becomes the source
                            // x and the distance right of the centre becomes the source y.
                            x = (int)(((cY + rectOrigin.Top - y2) * 2) / oYX) + rectOrigin.Left;
                            y = (int)(((float)(x2 - (cX + rectOrigin.Left))* 2 / oXY)) + rectOrigin.Top;
                        }
                    }

                    //Découpage que fusions conditionelles
                    if (vChoice > 1)
                    {

                        // Moves the image by half the selection size, so the former edges meet in
                        // the middle. With cX = 100, x2 = 30 reads 130 and x2 = 150 reads 50. With
                        // a diagonal axis the shift applies to the already swapped coordinates.
                        if (x2 < cX + rectOrigin.Left)
                        {
                            x += cX;
                        }
                        else
                        {
                            x -= cX;
                        }
                        if (y2 < cY + rectOrigin.Top)
                        {
                            y += cY;
                        }
                        else
                        {
                            y -= cY;
                        }
                    }

                    //Pour une symétrie juste horizontal ou vertical
                    if (vAxis == 1)
                    {
                        // Axis 1 discards the horizontal result, so only the vertical mapping
                        // takes effect. Axis 2 below does the reverse.
                        x = x1;
                    }
                    if (vAxis == 2)
                    {
                        y = y1;
                    }

                    //To Flip the image
                    if (vFlip == 1 || vFlip == 3)
                    {
                        // Reverses the coordinate within the selection bounds. With top 0 and
                        // bottom 100, y = 10 becomes 89.
                        y=rectOrigin.Bottom - 1 - y + rectOrigin.Top;
                    }
                    if (vFlip == 2 || vFlip == 3)
                    {
                        x= rectOrigin.Right - 1 - x + rectOrigin.Left;
                    }

                    //Get the choice pixel (if in the selection get from original) else always get from original image)
                    if (selection.IsVisible(x, y))
                    {
                        // Only a coordinate inside the selection is read. Any mapped point that
                        // falls outside, for example after a half shift on an odd size or in a
                        // non-rectangular selection, falls back to the pixel at the output
                        // position.
                        D = src[x, y];
                    }
                    else
                    {
                        D = src[x1, y1];
                    }

                    //Manage the transparency
                    if (D.A == 0)
                    {
                        // Only fully transparent pixels (A == 0) are replaced. Partly transparent
                        // ones keep their own values.
                        if (vTransp == 1)
                        {
                            D = cP;
                        }
                        else if (vTransp == 2)
                        {
                            D = cS;
                        }
                        else if (vTransp == 3)
                        {
                            D = cB;
                        }
                        else if (vTransp == 4)
                        {
                            D = cW;
                        }
                        else if (vTransp == 5)
                        {
                            // For option 5, the fetched pixel is replaced by the source pixel at
                            // the output position, which may itself be transparent.
                            D = D = src[x1, y1];
                        }
                    }

                    //Get the current pixel that need to compared for Lighten, average or darken
                    Dc = src[x1, y1];

                    // Dc starts as the original pixel at the output position and goes through the
                    // same substitution. For option 5 the reassignment leaves Dc unchanged.
                    if (Dc.A == 0)
                    {
                        if (vTransp == 1)
                        {
                            Dc = cP;
                        }
                        else if (vTransp == 2)
                        {
                            Dc = cS;
                        }
                        else if (vTransp == 3)
                        {
                            Dc = cB;
                        }
                        else if (vTransp == 4)
                        {
                            Dc = cW;
                        }
                        else if (vTransp == 5)
                        {
                            Dc = Dc = src[x1, y1];
                        }
                    }

                    //Get the current destination pixel no transparency on every pixel
                    Tc = src[x1, y1];

                    if (Tc.A == 0)
                    {
                        if (vTransp == 1)
                        {
                            Tc = cP;
                        }
                        else if (vTransp == 2)
                        {
                            Tc = cS;
                        }
                        else if (vTransp == 3)
                        {
                            Tc = cB;
                        }
                        else if (vTransp == 4)
                        {
                            Tc = cW;
                        }
                        else if (vTransp == 5)
                        {
                            Tc = Tc = src[x1, y1];
                        }
                    }

                    //If normal then is the normal
                    if (vChoice == 0 || vChoice == 1 || vChoice == 5)
                    {
                        // Mirror, rotate and cut-only output the mapped pixel unchanged. Only
                        // choices 2 to 4 combine it with the original.
                        Dc = D;
                    }

                    //Get the blend if lighten, average ou darken choice
                    else
                    {
                        if (vChoice == 2)
                        {
                            // Lighten keeps each colour channel's larger value.
                            Dc.R = Math.Max(D.R, Dc.R);
                            Dc.G = Math.Max(D.G, Dc.G);
                            Dc.B = Math.Max(D.B, Dc.B);
                            if (vAlpha){
                                // With the checkbox off, alpha stays that of the original pixel at
                                // (x1, y1). The same rule holds in the average and darken
                                // branches.
                                Dc.A = Math.Max(D.A, Dc.A);
                            }

                        }

                        else if (vChoice == 3)
                        {
                            // Adding 0.5 before halving still truncates odd sums down, so this is
                            // floor((a + b) / 2). For 100 and 101, 201.5 / 2 = 100.75 gives 100.
                            // The largest case, 510.5 / 2 = 255.25, still fits in a byte.
                            Dc.R = (byte)((float)(D.R + Dc.R + 0.5f) / 2);
                            Dc.G = (byte)((float)(D.G + Dc.G + 0.5f) / 2);
                            Dc.B = (byte)((float)(D.B + Dc.B + 0.5f) / 2);
                            if (vAlpha)
                            {
                                Dc.A = (byte)((float)(D.A + Dc.A + 0.5f) / 2);
                            }
                        }
                        else if (vChoice == 4)
                        {
                            // Darken keeps each colour channel's smaller value. The blended Dc is
                            // then written at the output position.
                            Dc.R = Math.Min(D.R, Dc.R);
                            Dc.G = Math.Min(D.G, Dc.G);
                            Dc.B = Math.Min(D.B, Dc.B);
                            if (vAlpha){
                            Dc.A = Math.Min(D.A, Dc.A);
                            }
                        }
                    }

                    //Draw the resulted pixel
                    dst[x1, y1] = Dc;

                }
            }
        }

        #endregion

    } //Class pour l'effect
} //Namespace
