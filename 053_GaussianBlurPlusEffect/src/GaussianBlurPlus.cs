/*
 * Adds a configurable Paint.NET blur that runs the built-in Gaussian blur on each region and then,
 * per pixel, restores some channels from the source so that only the chosen channels stay blurred.
 * The four settings are defined in OnCreatePropertyCollection and labelled in OnCreateConfigUI.
 * OnSetRenderInfo copies them from the token into fields, so it must run before OnRender reads
 * those fields. OnRender passes each rectangle to Render, which blurs into dst, adjusts each pixel
 * against the unblurred src, and may then apply a blend mode.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace GaussianBlurPlusEffect
{
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        public string Author => "ElvoZa";
        public string Copyright => ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
        public string DisplayName => ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
        public Version Version => GetType().Assembly.GetName().Version;
        public Uri WebsiteUri => new Uri("http://www.elvoza.example/pdn");
    }

    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "GaussianBlurPlus")]
    public class GaussianBlurPlusEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Gaussian Blur+";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from an embedded resource named relative to this type's
                // namespace, creating a new bitmap on every read.
                return new Bitmap(typeof(GaussianBlurPlusEffectPlugin), "GaussianBlurPlus.png");
            }
        }

        /// <summary>
        /// Keys shared by the property collection, the config UI and the token reads. Amount1 is
        /// the radius, Amount2 the channel choice, Amount3 the keep-higher-alpha flag and Amount4
        /// the blend mode.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4
        }

        /// <summary>
        /// Declaration order gives the ordinals 0 to 4 that Render switches on: all channels, alpha
        /// only, then red, green and blue, each with alpha.
        /// </summary>
        public enum Amount2Options
        {
            Amount2Option1,
            Amount2Option2,
            Amount2Option3,
            Amount2Option4,
            Amount2Option5
        }

        /// <summary>
        /// Placed in the Blurs submenu, and marked Configurable so the host opens the settings
        /// dialog.
        /// </summary>
        public GaussianBlurPlusEffectPlugin()
            : base(StaticName, StaticIcon, PaintDotNet.Effects.SubmenuNames.Blurs, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Render settings that OnSetRenderInfo overwrites from the token; Amount1 starts at the
        /// same 2 as its property default.
        /// </summary>
        private int Amount1 = 2;
        private byte Amount2;
        private bool Amount3;
        private UserBlendOp Amount4 = new UserBlendOps.NormalBlendOp();

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();
            // Radius defaults to 2 and is limited to 1 through 200.
            props.Add(new Int32Property(PropertyNames.Amount1, 2, 1, 200));
            props.Add(StaticListChoiceProperty.CreateForEnum(PropertyNames.Amount2, Amount2Options.Amount2Option1, false));
            props.Add(new BooleanProperty(PropertyNames.Amount3, false));
            Type[] blendOps = UserBlendOps.GetBlendOps();
            // The choices are the blend op types themselves, with the first selected by default,
            // and OnSetRenderInfo casts the chosen value back to Type.
            props.Add(new StaticListChoiceProperty(PropertyNames.Amount4, blendOps, 0, false));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);
            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Choose channel for bluring");
            PropertyControlInfo Amount2Control = configUI.FindControlForPropertyName(PropertyNames.Amount2);
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option1, "All Channels");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option2, "Alpha channel only");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option3, "Red and Alpha");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option4, "Green and Alpha");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option5, "Blue and Alpha");
            // The checkbox gets no caption, so its visible text comes from the description set
            // next.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Use most opaque alpha");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Blending Mode");
            PropertyControlInfo blendOpControl = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            // Labels each blend op type with its friendly name so the drop-down shows readable
            // names.
            Type[] blendOps = UserBlendOps.GetBlendOps();
            foreach (Type type in blendOps)
            {
                string friendlyName = UserBlendOps.GetBlendOpFriendlyName(type);
                blendOpControl.SetValueDisplayName(type, friendlyName);
            }
            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            // The choice holds the enum value, and unboxing it to int yields its ordinal 0 to 4,
            // which fits the byte and selects the case in Render; for example, Blue and Alpha
            // gives 4.
            Amount2 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount3).Value;
            Type blendOpType = (Type)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
            // A fresh blend op instance is built from the chosen type each time settings are
            // applied.
            Amount4 = UserBlendOps.CreateBlendOp(blendOpType);
            // The fields are assigned before the base call, so they are current by the time
            // rendering starts.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            // Change the effect's window title
            props[ControlInfoPropertyNames.WindowTitle].Value = "ElvoZa's Gaussian Blur+ v3.5";
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Handles the slice rois[startIndex] through rois[startIndex + length - 1], blurring
            // and adjusting each rectangle on its own.
            if (length == 0) return;
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }

        unsafe private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // A built-in Gaussian blur is set to this effect's radius and run on just this
            // rectangle, reading src and writing blurred pixels into dst.
            GaussianBlurEffect blurEffect = new GaussianBlurEffect();
            PropertyCollection collection = blurEffect.CreatePropertyCollection();
            PropertyBasedEffectConfigToken blurToken = new PropertyBasedEffectConfigToken(collection);
            blurToken.SetPropertyValue(GaussianBlurEffect.PropertyNames.Radius, Amount1);
            blurEffect.SetRenderInfo(blurToken, new RenderArgs(dst), new RenderArgs(src));
            blurEffect.Render(new Rectangle[] { rect }, 0, 1);
            // This pass must come after the blur, because it reads the blurred values from dst and
            // combines them with the unblurred src pixel at the same position.
            for (int y = rect.Top; y < rect.Bottom; ++y)
            {
                // Row pointers are fetched for every row because rows need not follow one another
                // in memory, and the unchecked access relies on rect lying inside both surfaces.
                ColorBgra* srcPtr = src.GetPointAddressUnchecked(rect.Left, y);
                ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);
                for (int x = rect.Left; x < rect.Right; ++x)
                {
                    ColorBgra dp = *dstPtr;
                    ColorBgra sp = *srcPtr;
                    switch (Amount2)
                    {
                        case 0: 	//ALL
                            // With the flag set, the pixel keeps the higher of blurred and
                            // original alpha; for example, src alpha 200 with blurred alpha 150
                            // gives 200, so the blur never makes a pixel more transparent than it
                            // was.
                            if (Amount3)
                                if (sp.A > dp.A)
                                    dp.A = sp.A;
                            break;
                        // Original color with blurred alpha, so only the transparency spreads.
                        case 1: 	//Alpha
                            dp.R = sp.R;
                            dp.G = sp.G;
                            dp.B = sp.B;
                            if (Amount3)
                                if (sp.A > dp.A)
                                    dp.A = sp.A;
                            break;
                        // Keeps blurred red and alpha, and restores green and blue from the source
                        // wherever the source has any opacity.
                        case 2: //red
                            if (sp.A > 0)
                            {
                                dp.G = sp.G;
                                dp.B = sp.B;
                                if (Amount3)
                                    if (sp.A > dp.A)
                                        dp.A = sp.A;
                            }
                            else
                            {
                                // A fully transparent source pixel has no color to restore, so
                                // green and blue become 0, and the pixel turns fully transparent
                                // only if blurred red is also 0; for example, sp.A 0 with dp.R 0
                                // gives alpha 0, while dp.R 40 keeps the blurred alpha.
                                dp.G = 0;
                                dp.B = 0;
                                if (dp.R == 0)
                                    dp.A = 0;
                            }
                            break;
                        // Same rule as the red case, with green as the channel kept blurred.
                        case 3: //green
                            if (sp.A > 0)
                            {
                                dp.R = sp.R;
                                dp.B = sp.B;
                                if (Amount3)
                                    if (sp.A > dp.A)
                                        dp.A = sp.A;
                            }
                            else
                            {
                                dp.R = 0;
                                dp.B = 0;
                                if (dp.G == 0)
                                    dp.A = 0;
                            }
                            break;
                        // Same rule as the red case, with blue as the channel kept blurred.
                        case 4: //blue
                            if (sp.A > 0)
                            {
                                dp.R = sp.R;
                                dp.G = sp.G;
                                if (Amount3)
                                    if (sp.A > dp.A)
                                        dp.A = sp.A;
                            }
                            else
                            {
                                dp.R = 0;
                                dp.G = 0;
                                if (dp.B == 0)
                                    dp.A = 0;
                            }
                            break;
                    }
                    *dstPtr = dp;
                    // Any other mode replaces the stored pixel with the blend op applied to the
                    // adjusted pixel and the original source pixel.
                    if (!(this.Amount4 is UserBlendOps.NormalBlendOp))
                        *dstPtr = Amount4.Apply(dp, sp);
                    // Both pointers advance together, which keeps src and dst on the same x.
                    ++srcPtr;
                    ++dstPtr;
                }
            }
        }
    }
}
