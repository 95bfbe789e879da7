/*
 * Renders symbol-font glyphs onto the image as a configurable effect in the Render menu. The host
 * gets four properties from OnCreatePropertyCollection and their labels from OnCreateConfigUI.
 * OnSetRenderInfo then copies the chosen values into instance fields, which OnRender reads for
 * every region of interest. Each region is first copied from source to destination, then painted
 * in the primary color with either one chosen glyph or a labelled 15 by 15 glyph grid. Both are
 * anchored at the selection's top-left corner.
 */
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WhichSymbol
{
    /// <summary>
    /// Ties the metadata class in PluginSupportInfo.cs to this effect.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "WhichSymbol")]
    public class WhichSymbolPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "WhichSymbol";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Builds a new bitmap from the embedded resource named WhichSymbol.png, looked up
                // in this type's namespace, on every access.
                return new Bitmap(typeof(WhichSymbolPlugin), "WhichSymbol.png");
            }
        }
        
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4
        }

        /// <summary>
        /// Working copies of the property values, overwritten by OnSetRenderInfo before any
        /// rendering; the initial values match the property defaults.
        /// </summary>
        int Amount1 = 42;           //Character
        int Amount2 = 150;          //FontSize
        int Amount3 = 1;            //Font
        Boolean Amount4 = true;     //See all symbols

        public WhichSymbolPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {

        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Character code is limited to 32..255, and Render casts it straight to char.
            props.Add(new Int32Property(PropertyNames.Amount1, 42, 32, 255));
            props.Add(new Int32Property(PropertyNames.Amount2, 150, 8, 255));
            // Font selector: 1 to 4 map, in order, to the four fonts named in the UI label and to
            // the font pairs f1/f6 through f4/f9 in Render.
            props.Add(new Int32Property(PropertyNames.Amount3, 1, 1, 4));
            props.Add(new BooleanProperty(PropertyNames.Amount4, true));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Character");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "FontSize");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Webdings Wingdings Wingdings2 Wingdings3");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Show Entire Font");
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // All values are read into fields here because Render uses only the fields, never the
            // token.
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Handles only the slice rois[startIndex] to rois[startIndex + length - 1], one
            // rectangle at a time.
            for (int i = startIndex; i < (startIndex + length); ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // Glyphs are positioned from the selection bounds, not from rect, so every region
            // computes the same layout and the clip below keeps only its own part.
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            String InsertString;
            Graphics g;
            RenderArgs raRenderArgs = new RenderArgs(dst);
            g = raRenderArgs.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            // Without this clip, drawing for one region would overwrite pixels that belong to
            // regions handled by other Render calls.
            g.SetClip(rect);

            ColorBgra c = EnvironmentParameters.PrimaryColor;
            // Converts the primary ColorBgra to a GDI+ color, keeping its alpha.
            SolidBrush sbBrush = new SolidBrush(Color.FromArgb((int)c.A, (int)c.R, (int)c.G, (int)c.B));

            // f1 to f4 use the chosen size for the single glyph, f5 is the label font, and f6 to
            // f9 use a fixed size of 16 for the grid cells.
            Font f1 = new Font("Webdings", (float)Amount2);
            Font f2 = new Font("Wingdings", (float)Amount2);
            Font f3 = new Font("Wingdings 2", (float)Amount2);
            Font f4 = new Font("Wingdings 3", (float)Amount2);
            Font f5 = new Font("Arial", 10);
            Font f6 = new Font("Webdings", 16);
            Font f7 = new Font("Wingdings", 16);
            Font f8 = new Font("Wingdings 2", 16);
            Font f9 = new Font("Wingdings 3", 16);

            int i;
            // Copies source into destination first, so pixels not covered by glyphs keep the
            // original image.
            for (i = rect.Top; i < rect.Bottom; ++i)
                for (int j = rect.Left; j < rect.Right; ++j)
                    dst[j, i] = src[j, i];

            if (!Amount4)  // this will draw one symbol if the checkbox is not checked
            {
                switch (Amount3)
                {
                    case 1:
                        // For example, the default Amount1 of 42 becomes a one-character string
                        // with code 42, drawn with its top-left corner at the selection origin.
                        InsertString = System.Convert.ToString((char)Amount1);
                        g.DrawString(InsertString, f1, sbBrush, selection.Left, selection.Top);
                        break;
                    case 2:
                        InsertString = System.Convert.ToString((char)Amount1);
                        g.DrawString(InsertString, f2, sbBrush, selection.Left, selection.Top);
                        break;
                    case 3:
                        InsertString = System.Convert.ToString((char)Amount1);
                        g.DrawString(InsertString, f3, sbBrush, selection.Left, selection.Top);
                        break;
                    case 4:
                        InsertString = System.Convert.ToString((char)Amount1);
                        g.DrawString(InsertString, f4, sbBrush, selection.Left, selection.Top);
                        break;
                    default:
                        break;
                }
                
            }

            if (Amount4) //this will draw the entire font if the checkbox is checked
            {
                int x, y;
                for (y = rect.Top; y < rect.Bottom; ++y)
                    for (x = rect.Left; x < rect.Right; ++x)
                        dst[x, y] = src[x, y];


                // Column headers +1 to +15 sit at x = Left + i*32 and y = Top + 16; for example, i
                // = 3 lands at Left + 96.
                for (i = 1; i <= 15; i++)
                { InsertString = "+" + System.Convert.ToString(i); g.DrawString(InsertString, f5, sbBrush, selection.Left + (i * 32), selection.Top + (1 * 16)); }

                // Fifteen rows of fifteen glyphs cover codes from 32 (y=0, x=0) to 256 (y=14,
                // x=14). Each glyph sits at Left + (x+1)*32, Top + (y+1)*32; for example, y=2, x=4
                // gives code 66 at Left + 160, Top + 96.
                for (y = 0; y <= 14; y++)
                    for (x = 0; x < 15; x++)
                    {
                        switch (Amount3)
                        {
                            case 1:
                                InsertString = System.Convert.ToString((char)(32 + y * 15 + x));
                                g.DrawString(InsertString, f6, sbBrush, selection.Left + ((x + 1) * 32), selection.Top + (((y + 1) * 2) * 16));
                                break;
                            case 2:
                                InsertString = System.Convert.ToString((char)(32 + y * 15 + x));
                                g.DrawString(InsertString, f7, sbBrush, selection.Left + ((x + 1) * 32), selection.Top + (((y + 1) * 2) * 16));
                                break;
                            case 3:
                                InsertString = System.Convert.ToString((char)(32 + y * 15 + x));
                                g.DrawString(InsertString, f8, sbBrush, selection.Left + ((x + 1) * 32), selection.Top + (((y + 1) * 2) * 16));
                                break;
                            case 4:
                                InsertString = System.Convert.ToString((char)(32 + y * 15 + x));
                                g.DrawString(InsertString, f9, sbBrush, selection.Left + ((x + 1) * 32), selection.Top + (((y + 1) * 2) * 16));
                                break;
                            default:
                                break;
                        }
                    }
                for (y = 0; y <= 14; y++)
                { 
                    // Row labels are 31 + y*15, so a label plus its column header gives the
                    // glyph's code: row y=2 shows 61, and under +5 (x=4) sits code 66.
                    InsertString = System.Convert.ToString(31 + y * 15); 
                    // Row labels are drawn 5 pixels below their glyph row, at the selection's left
                    // edge.
                    g.DrawString(InsertString, f5, sbBrush, selection.Left, ((selection.Top + 5) + (((y + 1) * 2) * 16))); 
                }

            }

            // Every Render call creates its own brush, fonts and graphics, so all of them are
            // released here before returning.
            sbBrush.Dispose();
            f1.Dispose(); f2.Dispose(); f3.Dispose(); f4.Dispose(); f5.Dispose();
            f6.Dispose(); f7.Dispose(); f8.Dispose(); f9.Dispose();
            // The graphics object is disposed before the RenderArgs that supplied it.
            g.Dispose();
            raRenderArgs.Dispose();
        }

    }

}
