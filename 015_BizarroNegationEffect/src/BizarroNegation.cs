/*
 * A Paint.NET color effect that blends each pixel with its point reflection through the center of
 * the selection bounds, after shifting the hue of each sample. OnCreatePropertyCollection creates
 * the four integer properties, and OnCreateConfigUI labels them. OnSetRenderInfo, which the host
 * calls before OnRender, copies them into the Amount fields, and Render reads only those fields.
 * For each pixel the steps are: shift the pixel's own hue by Amount2, shift the mirrored pixel's
 * hue by Amount3, add the mirrored channels into the pixel's own channels Amount1 times with a
 * fold above 255, then shift the result's hue by Amount4. A separate class reports plugin
 * metadata, mostly from assembly attributes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace BizarroNegationEffect
{
    // This class controls miscellaneous information about the plugin, such as the author, copyright information, etc.
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Fenletec";
            }
        }

        public string Copyright
        {
            get
            {
                // The assembly must carry an AssemblyCopyrightAttribute; with none, the [0] index
                // throws.
                return ((AssemblyCopyrightAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)this.GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }

        public Version Version
        {
            get
            {
                return this.GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.plugin-author.example");
            }
        }
    }

    // This is the entry point for the Effect. Properties exposed to the user go here.
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Bizarro-Negation")]
    public class BizarroNegationEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Bizarro-Negation";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the embedded resource bnegation.png, resolved relative to this type's
                // namespace, and creates a new Bitmap on every access.
                return new Bitmap(typeof(BizarroNegationEffectPlugin), "bnegation.png");
            }
        }

        /// <summary>
        /// These members are the keys used both when the properties are built and when they are
        /// read back from the token; the trailing comments give the ranges set in
        /// OnCreatePropertyCollection.
        /// </summary>
        public enum PropertyNames
        {
            Amount1, //0 - 8
            Amount2,  //0 - 360
            Amount3,//0 - 360
            Amount4 //0 - 360
        }
        /// <summary>
        /// These hold the values last copied in by OnSetRenderInfo; Amount1 starts at 1 to match
        /// its property default.
        /// </summary>
        private int Amount1 = 1;
        private int Amount2;
        private int Amount3;
        private int Amount4;


        /// <summary>
        /// Registers the effect with "Color" as its submenu name and marks it configurable, so the
        /// dialog built below is shown.
        /// </summary>
        public BizarroNegationEffectPlugin()
            : base(StaticName, StaticIcon, "Color", EffectFlags.Configurable)
        { }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Each property takes a key, a default, a minimum and a maximum; with Amount1 at 0 the
            // repeat loop in Render never runs, so the output is the pixel after its two hue
            // shifts.
            props.Add(new Int32Property(PropertyNames.Amount1, 1, 0, 8)); // 0 - 8 repetitions
            props.Add(new Int32Property(PropertyNames.Amount2, 0, 0, 360)); // 0 - 360
            props.Add(new Int32Property(PropertyNames.Amount3, 0, 0, 360)); // 0 - 360
            props.Add(new Int32Property(PropertyNames.Amount4, 0, 0, 360)); // 0 - 360

            return new PropertyCollection(props);
        }

        // Here we create the configuration dialog. This is what the user will use to control the plugin.
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props); // Decorate the UI control based on the properties we made in OnCreatePropertyCollection()
            // Only the display names change here; the ranges and defaults come from the properties
            // themselves.
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Repetitions");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Bottom Hue");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Top Hue");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Final Hue");
            return configUI;
        }

        // Once the user clicks OK on the configuration dialog, the settings the user chose are gotten here.
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The casts assume each key was built as an Int32Property, as
            // OnCreatePropertyCollection does.
            Amount1 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount1)).Value;
            Amount2 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount2)).Value;
            Amount3 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount3)).Value;
            Amount4 = ((Int32Property)newToken.GetProperty(PropertyNames.Amount4)).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        // We can set the values to be displayed on the main window of the configuration dialog here.
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title to "Bizarro-Negation v1.0"
            props[ControlInfoPropertyNames.WindowTitle].Value = "Bizarro-Negation v1.0";

            // Parent method must always be called at the end
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(System.Drawing.Rectangle[] rois, int startIndex, int length)
        {
            // Renders rois[startIndex] through rois[startIndex + length - 1]; each rectangle is
            // drawn on its own and reads only from the source surface.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Limits iValue to 0..255; the folded sums in Render already stay in that range, so here
        /// it only guards the cast.
        /// </summary>
        private byte Clamp2Byte(int iValue)
        {// This shouldn't be necessary, but you never know.
            if (iValue < 0)
            {
                return 0;
            }
            if (iValue > 255)
            {
                return 255;
            }
            return (byte)iValue;
        }

        private void Render(Surface dst, Surface src, System.Drawing.Rectangle rect)
        {
            //center of the effect (finds the center of the selection/canvas)
            Rectangle selection = EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();
            // h and k are the integer midpoints of the selection bounds, and x = 2h - 1 and y = 2k
            // - 1 make (x - i, y - j) the reflection of (i, j). For example, a selection from 0 to
            // 10 gives h = 5 and x = 9, so column 0 pairs with 9 and column 4 with 5.
            int h = ((selection.Right - selection.Left) / 2) + selection.Left;
            int k = ((selection.Bottom - selection.Top) / 2) + selection.Top;
            int x = h * 2 - 1;
            int y = k * 2 - 1;

            for (int j = rect.Top; j < rect.Bottom; j++)
            {
                for (int i = rect.Left; i < rect.Right; i++)
                {
                    // the color and alpha for the current pixel
                    ColorBgra sourceTopHue = src[i, j];
                    Color ctH = sourceTopHue.ToColor();
                    HsvColor hsvTH1 = HsvColor.FromColor(ctH);
                    // Amount2, labelled Bottom Hue in the dialog, shifts this pixel's own hue. A
                    // sum above 360 is reduced modulo 360, so 300 + 100 gives 40, while exactly
                    // 360 stays 360; one pass of the loop brings it below 360.
                    int hue = hsvTH1.Hue;
                    hue += Amount2;
                    if (hue > 360)
                    {
                        while (hue > 360)
                        {
                            hue %= 360;
                        }
                    }
                    hsvTH1 = new HsvColor(hue, hsvTH1.Saturation, hsvTH1.Value);
                    // Keeps the source alpha, which becomes the output alpha in the assignment
                    // further down.
                    sourceTopHue = ColorBgra.FromColor(hsvTH1.ToColor()).NewAlpha(sourceTopHue.A);

                    // The variable names swap red and blue, but FromBgra below takes blue first,
                    // so topRed (read from B) goes back into B and topBlue (read from R) into R;
                    // each channel is paired with the same channel of the mirrored pixel.
                    int topBlue = sourceTopHue.R;
                    int topGreen = sourceTopHue.G;
                    int topRed = sourceTopHue.B;

                    //center of the effect
                    if (x - i < 0)
                    {
                        x++;
                    }
                    if (y - j < 0)
                    {
                        y++;
                    }
                    ColorBgra sourceBottomHue = src[x - i, y - j];
                    Color ctB = sourceBottomHue.ToColor();
                    HsvColor hsvBH1 = HsvColor.FromColor(ctB);
                    // Amount3, labelled Top Hue, shifts the mirrored pixel's hue with the same
                    // wrap; only the own pixel's alpha reaches the output.
                    int hueB = hsvBH1.Hue;
                    hueB += Amount3;
                    if (hueB > 360)
                    {
                        while (hueB > 360)
                        {
                            hueB %= 360;
                        }
                    }
                    hsvBH1 = new HsvColor(hueB, hsvBH1.Saturation, hsvBH1.Value);
                    sourceBottomHue = ColorBgra.FromColor(hsvBH1.ToColor());

                    int bottomBlue = sourceBottomHue.R;
                    int bottomGreen = sourceBottomHue.G;
                    int bottomRed = sourceBottomHue.B;

                    // Each pass adds the mirrored channel and folds any sum above 255 back down as
                    // 510 - sum, so 200 + 100 = 300 becomes 210. Both terms are at most 255, so a
                    // sum never exceeds 510 and every pass leaves the channel in 0..255.
                    for (int index = 0; index < Amount1; index++)
                    {
                        topBlue += bottomBlue;
                        if (topBlue > 255)
                        {
                            topBlue = 510 - topBlue;
                        }
                        topGreen += bottomGreen;
                        if (topGreen > 255)
                        {
                            topGreen = 510 - topGreen;
                        }
                        topRed += bottomRed;
                        if (topRed > 255)
                        {
                            topRed = 510 - topRed;
                        }
                    }
                    // The blend is written to dst first so that the final hue shift can read it
                    // back.
                    dst[i, j] = ColorBgra.FromBgra(Clamp2Byte(topRed), Clamp2Byte(topGreen), Clamp2Byte(topBlue), sourceTopHue.A);

                    //Changes hue of final effect
                    Color ctF = dst[i, j].ToColor();
                    HsvColor hsvFH1 = HsvColor.FromColor(ctF);
                    int hueLast = hsvFH1.Hue;
                    // Amount4 rotates the hue of the blended color with the same wrap, and the
                    // write keeps the alpha stored just above.
                    hueLast += Amount4;
                    if (hueLast > 360)
                    {
                        while (hueLast > 360)
                        {
                            hueLast %= 360;
                        }
                    }
                    hsvFH1 = new HsvColor(hueLast, hsvFH1.Saturation, hsvFH1.Value);
                    dst[i, j] = ColorBgra.FromColor(hsvFH1.ToColor()).NewAlpha(dst[i, j].A);
                }
            }

        }
    }
}
