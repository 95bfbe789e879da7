/*
 * Implements a Paint.NET Distort effect that slides the pixels passing a per-channel threshold
 * test toward one edge of the selection's bounding rectangle, like gravity. Kept pixels are packed
 * together along each row or column, and the space they leave is filled with transparent, primary,
 * secondary or original pixels. OnSetRenderInfo copies the dialog settings into fields and clears
 * init. The first RenderRI call after that processes the whole bounding rectangle, and later calls
 * in the same pass return at once. An optional pre-scan flags rows or columns that equal their
 * predecessor so that runs of them collapse into one during packing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using Gravity;

namespace GravityEffect
{
    //------------------------------------------------------------------------------------------------------------------
    public class GravityFx : PropertyBasedEffect
    {
        /// <summary>
        /// RenderRI compares orient against plain integers, so this order is load-bearing: Left 0,
        /// Right 1, Up 2, Down 3, and Null 4, which moves nothing and only replaces pixels.
        /// </summary>
        public enum ChoiceO : int { Left, Right, Up, Down, Null }
        /// <summary>
        /// Also compared as integers: Tr 0 is the primary color with alpha forced to 0, Pc 1 is the
        /// primary color, Sc 2 is the secondary color, and Or 3 keeps the source pixel.
        /// </summary>
        public enum ChoiceR : int { Tr, Pc, Sc, Or }
        /// <summary>
        /// These keys are shared by the property collection, the dialog setup and the token
        /// reading, so each name must match in all three places.
        /// </summary>
        public enum PropertyNames { Orientation, Red, Green, Blue, Alpha, RGB, Test, Sim, Replace }

        /// <summary>
        /// The four levels are thresholds for TestPx in the range -1 to 255, and -1 turns that
        /// channel's test off.
        /// </summary>
        private int orient, replace, red, green, blue, alpha;
        /// <summary>
        /// init becomes true once the current settings have been rendered, and OnSetRenderInfo sets
        /// it back to false for each new token.
        /// </summary>
        private bool rgb, test, init, sim;

        /// <summary>
        /// Read once when the type is initialised, and compared by exact string equality to choose
        /// between French and English labels.
        /// </summary>
        public static string CICC = CultureInfo.CurrentUICulture.EnglishName;
        public static Bitmap StaticImage { get { return Resource.Icon; } }
        public static string StaticName
        {
            get
            {
                if (CICC == "French") return "Gravité";
                else                    return "Gravity";
            }
        }
        public static string StaticSubMenuName { get { return SubmenuNames.Distort; } }

        /// <summary>
        /// The Configurable flag makes Paint.NET show the dialog that OnCreateConfigUI builds.
        /// </summary>
        public GravityFx() : base(StaticName, GravityFx.StaticImage, GravityFx.StaticSubMenuName, EffectFlags.Configurable) { }

        /// <summary>
        /// By default gravity points down, freed space becomes transparent, and the color
        /// thresholds are -1 (off) while alpha is 0. With these defaults, any pixel with alpha
        /// above 0 falls and fully transparent pixels count as empty space.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> l = new List<Property>();
            l.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Orientation, ChoiceO.Down, false));
            l.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Replace, ChoiceR.Tr, false));
            l.Add(new Int32Property(PropertyNames.Red,   -1, -1, 255));
            l.Add(new Int32Property(PropertyNames.Green, -1, -1, 255));
            l.Add(new Int32Property(PropertyNames.Blue,  -1, -1, 255));
            l.Add(new Int32Property(PropertyNames.Alpha,  0, -1, 255));
            l.Add(new BooleanProperty(PropertyNames.RGB, false));
            l.Add(new BooleanProperty(PropertyNames.Test, false));
            l.Add(new BooleanProperty(PropertyNames.Sim, false));
            return new PropertyCollection(l);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo ci = CreateDefaultConfigUI(props);
            if (CICC == "French")
            {
                ci.SetPropertyControlValue(PropertyNames.Orientation, ControlInfoPropertyNames.DisplayName, "Choisissez le sens de la gravité:");
                PropertyControlInfo pci = ci.FindControlForPropertyName(PropertyNames.Orientation);
                pci.SetValueDisplayName(ChoiceO.Down,  "vers le bas");
                pci.SetValueDisplayName(ChoiceO.Left,  "à gauche");
                pci.SetValueDisplayName(ChoiceO.Right, "à droite");
                pci.SetValueDisplayName(ChoiceO.Up,    "vers le haut");
                pci.SetValueDisplayName(ChoiceO.Null,    "aucun");
                // Only the French branch sets labels for the orientation values, so the English
                // dialog shows the enum names as they stand.
                ci.SetPropertyControlType(PropertyNames.Orientation, PropertyControlType.RadioButton);
                ci.SetPropertyControlValue(PropertyNames.Replace, ControlInfoPropertyNames.DisplayName, "Choisissez de remplacer la couleur correspondante par:");
                PropertyControlInfo replacePCI = ci.FindControlForPropertyName(PropertyNames.Replace);
                replacePCI.SetValueDisplayName(ChoiceR.Tr, "transparent");
                replacePCI.SetValueDisplayName(ChoiceR.Pc, "couleur primaire");
                replacePCI.SetValueDisplayName(ChoiceR.Sc, "couleur secondaire");
                replacePCI.SetValueDisplayName(ChoiceR.Or, "image d'origine");
                ci.SetPropertyControlValue(PropertyNames.Red,   ControlInfoPropertyNames.DisplayName, "Niveau de Rouge pour la sélection");
                ci.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.DisplayName, "Niveau de Vert pour la sélection");
                ci.SetPropertyControlValue(PropertyNames.Blue,  ControlInfoPropertyNames.DisplayName, "Niveau de Bleu pour la sélection");
                ci.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Niveau de transparence pour la sélection");
                ci.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Mettre la valeur à -1 pour désactiver le canal de couleur");
                ci.SetPropertyControlValue(PropertyNames.RGB,   ControlInfoPropertyNames.DisplayName, "Options:");
                ci.SetPropertyControlValue(PropertyNames.RGB,   ControlInfoPropertyNames.Description, "Rouge, Vert, Bleu ont la même valeur (Curseur Rouge)");
                // With an empty display name, only the description text appears beside the
                // checkbox, so Test and Sim sit under the "Options:" heading set for RGB.
                ci.SetPropertyControlValue(PropertyNames.Test,   ControlInfoPropertyNames.DisplayName, string.Empty);
                ci.SetPropertyControlValue(PropertyNames.Test,   ControlInfoPropertyNames.Description, "Inverser le test de sélection");
                ci.SetPropertyControlValue(PropertyNames.Sim,   ControlInfoPropertyNames.DisplayName, string.Empty);
                ci.SetPropertyControlValue(PropertyNames.Sim,   ControlInfoPropertyNames.Description, "Eliminer les lignes/colonnes identiques");
                return ci;
            }
            else
            {
                ci.SetPropertyControlValue(PropertyNames.Orientation, ControlInfoPropertyNames.DisplayName, "Choose the direction of the gravity:");
                ci.SetPropertyControlType(PropertyNames.Orientation, PropertyControlType.RadioButton);
                ci.SetPropertyControlValue(PropertyNames.Replace, ControlInfoPropertyNames.DisplayName, "Choose to replace the matching colors with:");
                PropertyControlInfo replacePCI = ci.FindControlForPropertyName(PropertyNames.Replace);
                replacePCI.SetValueDisplayName(ChoiceR.Tr, "Transparent");
                replacePCI.SetValueDisplayName(ChoiceR.Pc, "Primary color");
                replacePCI.SetValueDisplayName(ChoiceR.Sc, "Secondary color");
                replacePCI.SetValueDisplayName(ChoiceR.Or, "Original image");
                ci.SetPropertyControlValue(PropertyNames.Red,   ControlInfoPropertyNames.DisplayName, "Red level to apply gravity");
                ci.SetPropertyControlValue(PropertyNames.Green, ControlInfoPropertyNames.DisplayName, "Green level to apply gravity");
                ci.SetPropertyControlValue(PropertyNames.Blue,  ControlInfoPropertyNames.DisplayName, "Blue level to apply gravity");
                ci.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.DisplayName, "Alpha level to apply gravity");
                ci.SetPropertyControlValue(PropertyNames.Alpha, ControlInfoPropertyNames.Description, "Set the value to -1 to disable the chanel");
                ci.SetPropertyControlValue(PropertyNames.RGB,   ControlInfoPropertyNames.DisplayName, "Option:");
                ci.SetPropertyControlValue(PropertyNames.RGB,   ControlInfoPropertyNames.Description, "Red, Green, Blue have the same amount (Red slider)");
                ci.SetPropertyControlValue(PropertyNames.Test,   ControlInfoPropertyNames.DisplayName, string.Empty);
                ci.SetPropertyControlValue(PropertyNames.Test,   ControlInfoPropertyNames.Description, "Reverse the test");
                ci.SetPropertyControlValue(PropertyNames.Sim,   ControlInfoPropertyNames.DisplayName, string.Empty);
                ci.SetPropertyControlValue(PropertyNames.Sim,   ControlInfoPropertyNames.Description, "Erase similar lines/columns");
                return ci;
            }
        }        

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The list properties hold enum values, and the casts give the integers that RenderRI
            // and TestPx compare.
            orient  = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Orientation).Value;
            replace = (int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Replace).Value;
            red     = newToken.GetProperty<Int32Property>(PropertyNames.Red).Value;
            green   = newToken.GetProperty<Int32Property>(PropertyNames.Green).Value;
            blue    = newToken.GetProperty<Int32Property>(PropertyNames.Blue).Value;
            alpha   = newToken.GetProperty<Int32Property>(PropertyNames.Alpha).Value;
            rgb     = newToken.GetProperty<BooleanProperty>(PropertyNames.RGB).Value;
            test    = newToken.GetProperty<BooleanProperty>(PropertyNames.Test).Value;
            sim     = newToken.GetProperty<BooleanProperty>(PropertyNames.Sim).Value;
            // With the RGB option on, the red slider drives all three color channels, so a red
            // value of 128 tests R, G and B each against 128.
            if (rgb) { green = red; blue = red; }
            // Clearing init here lets the next render pass recompute the image with the new
            // settings.
            init = false;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// Each rectangle in the slice is handed to RenderRI, which does all of its work on the
        /// first call, whatever rectangle it receives.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                Rectangle rect = rois[i];
                RenderRI(DstArgs.Surface, SrcArgs.Surface, rect);
            }
        }

        private void RenderRI(Surface dst, Surface src, Rectangle rect)
        {
            EnvironmentParameters.GetSelection(src.Bounds);
            Rectangle selection = EnvironmentParameters.GetSelection( src.Bounds ).GetBoundsInt();
            // The replacement pixel starts as the primary color. Transparent mode keeps it but
            // zeroes alpha, Secondary mode swaps in the secondary color, and Original mode ignores
            // it in favour of the source pixel.
            ColorBgra repPix = EnvironmentParameters.PrimaryColor;
            if      (replace == 0) repPix.A = 0;
            else if (replace == 2) repPix = EnvironmentParameters.SecondaryColor;
            if (!init)
            {
                init = true;
                ColorBgra oldPix;
                bool[] sims;
                int tiles = 0;
                // tiles is the length of the sims array: the selection width when pixels move
                // horizontally, the height when they move vertically.
                if (orient == 0 || orient == 1)
                {
                    tiles = selection.Right - selection.Left;
                }
                else if (orient == 2 || orient == 3)
                {
                    tiles = selection.Bottom - selection.Top;
                }
                else sim = false;
                sims = new bool[tiles];
                // Every flag starts true. The scans below begin at the second line, so index 0 is
                // never rewritten, and the guards in the packing loops keep it from having any
                // effect.
                for (int i = 0; i < tiles; i++) sims[i] = true;
                if (sim)
                {
                    if (orient == 0 || orient == 1)
                    {
                        // Here same actually becomes true when column x differs from column x-1 in
                        // some row, and the inner loop stops at the first difference. The stored
                        // flag is therefore true when the column matches its left neighbour in
                        // every row; for example, two identical columns 3 and 4 give sims[4] true.
                        // Test flips the result, so with Test on the flag marks columns that
                        // differ instead.
                        for (int x = selection.Left + 1; x < selection.Right; x++)
                        {
                            bool same = false;
                            for (int y = selection.Top; y < selection.Bottom;  y++)
                                if (src[x, y] != src[x - 1, y]) { same = true; y = selection.Bottom; }
                            if (test) same = !same;
                            sims[x - selection.Left] = !same;
                        }
                    }
                    else if (orient == 2 || orient == 3)
                    {
                        // The same scan runs by rows: sims[y - Top] is true when row y equals row
                        // y-1 across the whole width, inverted when Test is on.
                        for (int y = selection.Top + 1; y < selection.Bottom; y++)
                        {
                            bool same = false;
                            for (int x = selection.Left; x < selection.Right;  x++) 
                                if (src[x, y] != src[x, y -1]) { same = true; x = selection.Right; }
                            if (test) same = !same;
                            sims[y - selection.Top] = !same;
                        }
                    }
                }
                switch (orient)
                {
                    case 0: //Left gravity
                        for (int y = selection.Top; y < selection.Bottom; y++)
                        {
                            // last is the next free position at the left end of the row. Only
                            // pixels that pass are written there, so the passing pixels keep their
                            // order while the gaps between them close.
                            int last = selection.Left;
                            for (int x = selection.Left; x < selection.Right; x++)
                            {
                                oldPix = src[x, y];
                                // Stepping back before the write lets the pixel from a flagged
                                // column overwrite the one just packed from the previous column,
                                // so duplicate columns leave a single pixel. For example, with
                                // kept pixels in columns 0, 1 and 2 and sims[1] true, the writes
                                // land at 0, 0 and 1, and last ends at 2. The step happens even
                                // when the current pixel fails, in which case the next kept pixel
                                // or the fill covers the earlier one.
                                if (sim && sims[x - selection.Left] && last > selection.Left) last--;
                                if (TestPx(oldPix))
                                {
                                    dst[last, y] = oldPix;
                                    last++;
                                }
                            }
                            // Everything from last to the right edge is freed space. With three of
                            // five pixels kept, positions 3 and 4 get repPix, or their own source
                            // pixels in Original mode.
                            for (int x = last; x < selection.Right; x++)
                            {
                                if (replace == 3) dst[x, y] = src[x, y];
                                else              dst[x, y] = repPix;
                            }
                        }
                        break;
                    case 1: //Right gravity
                        for (int y = selection.Top; y < selection.Bottom; y++)
                        {
                            // Right gravity mirrors left gravity: the scan runs right to left, and
                            // last counts down from the right edge.
                            int last = selection.Right - 1;
                            for (int x = selection.Right - 1; x >= selection.Left; x--)
                            {
                                oldPix = src[x, y];
                                if (TestPx(oldPix))
                                {
                                    dst[last, y] = oldPix;
                                    last--;
                                }
                                // The step back toward the right edge comes after the write here,
                                // unlike left gravity, because last moves in the opposite
                                // direction. The guard keeps last inside the selection and skips
                                // the first column, which has no neighbour to match.
                                if (sim && x > selection.Left && sims[x - selection.Left] && last < selection.Right - 1) last++;
                            }
                            // last now points at the leftmost packed pixel minus one, so the fill
                            // runs from there back to the left edge.
                            for (int x = last; x >= selection.Left; x--)
                            {
                                if (replace == 3) dst[x, y] = src[x, y];
                                else              dst[x, y] = repPix;
                            }
                        }
                        break;
                    case 2: //Up gravity
                        for (int x = selection.Left; x < selection.Right; x++)
                        {
                            // Up gravity repeats the left-gravity logic along each column, with
                            // sims indexed by row and last starting at the top.
                            int last = selection.Top;
                            for (int y = selection.Top; y < selection.Bottom; y++)
                            {
                                oldPix = src[x, y];
                                if (sim && sims[y - selection.Top] && last > selection.Top) last--;
                                if (TestPx(oldPix))
                                {
                                    dst[x, last] = oldPix;
                                    last++;
                                }
                            }
                            for (int y = last; y < selection.Bottom; y++)
                            {
                                if (replace == 3) dst[x, y] = src[x, y];
                                else              dst[x, y] = repPix;
                            }
                        }
                        break;
                    case 3: //Down gravity
                        for (int x = selection.Left; x < selection.Right; x++)
                        {
                            // Down gravity mirrors up gravity, scanning each column bottom to top
                            // and packing toward the bottom edge.
                            int last = selection.Bottom - 1;
                            for (int y = selection.Bottom - 1; y >= selection.Top; y--)
                            {
                                oldPix = src[x, y];
                                if (TestPx(oldPix))
                                {
                                    dst[x, last] = oldPix;
                                    last--;
                                }
                                // As in right gravity, the step back comes after the write, and
                                // the y > Top test skips the first row, whose flag was never
                                // computed.
                                if (sim && y > selection.Top && sims[y - selection.Top] && last < selection.Bottom - 1) last++;
                            }
                            // The fill covers from just above the topmost packed pixel up to the
                            // top edge.
                            for (int y = last; y >= selection.Top; y--)
                            {
                                if (replace == 3) dst[x, y] = src[x, y];
                                else              dst[x, y] = repPix;
                            }
                        }
                        break;
                    case 4: //No gravity
                        // With no gravity, every pixel stays in place. Failing pixels get repPix,
                        // and in Original mode every pixel is copied unchanged.
                        for (int x = selection.Left; x < selection.Right; x++)
                        {
                            for (int y = selection.Bottom - 1; y >= selection.Top; y--)
                            {
                                oldPix = src[x, y];
                                if (TestPx(oldPix)) dst[x, y] = oldPix;
                                else if (replace == 3) dst[x, y] = oldPix;
                                else              dst[x, y] = repPix;
                            }
                        }
                        break;
                }
            }
            else return;
        }

        /// <summary>
        /// A pixel passes if any enabled channel is strictly above its threshold, or strictly below
        /// it when Test is on. With alpha 0 and the rest at -1, a pixel with A 0 fails and one with
        /// A 1 passes. Turning Test on with those settings makes every pixel fail, since A &lt; 0
        /// never holds. With all four thresholds at -1, nothing passes, so every line is filled
        /// entirely with replacement pixels.
        /// </summary>
        private bool TestPx(ColorBgra px)
        {
            bool ok = false;
            if (test)
            {
                if (alpha >= 0 && px.A < alpha) ok = true;
                if (red   >= 0 && px.R < red  ) ok = true;
                if (green >= 0 && px.G < green) ok = true;
                if (blue  >= 0 && px.B < blue ) ok = true;
            }
            else
            {
                if (alpha >= 0 && px.A > alpha) ok = true; 
                if (red   >= 0 && px.R > red  ) ok = true;
                if (green >= 0 && px.G > green) ok = true;
                if (blue  >= 0 && px.B > blue ) ok = true;
            }
            return ok;
        }
    }
}
