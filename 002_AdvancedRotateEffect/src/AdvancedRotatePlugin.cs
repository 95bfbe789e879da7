/*
 * Implements a Paint.NET adjustment that rotates the image inside the selection bounds by an angle
 * around the centre of those bounds. OnCreatePropertyCollection defines the angle, the
 * out-of-range mode and the interpolation switch, and OnCreateConfigUI labels them.
 * OnSetRenderInfo copies the token's values into instance fields before any rendering. OnRender
 * then hands each rectangle to Render, which maps every destination pixel back to a source
 * coordinate and samples it through Interpolate. PluginSupportInfo supplies the plugin's metadata,
 * mostly read from the assembly's own attributes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace AdvancedRotateEffect
{
    /// <summary>
    /// Metadata object named by the PluginSupportInfo attribute on the effect class; every member
    /// is a read-only getter.
    /// </summary>
    public class PluginSupportInfo
        : IPluginSupportInfo
    {
        /// <summary>
        /// Returns a fixed author string.
        /// </summary>
        public string Author
        {
            get
            {
                return "Alex Sample";
            }
        }

        /// <summary>
        /// Reads the first AssemblyCopyrightAttribute on this assembly; the [0] index means the
        /// assembly must carry that attribute or the getter throws.
        /// </summary>
        public string Copyright
        {
            get
            {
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

        /// <summary>
        /// Returns a fixed website Uri.
        /// </summary>
        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// Places the effect in the Adjustments category and links it to the PluginSupportInfo class
    /// above.
    /// </summary>
    [EffectCategory(EffectCategory.Adjustment)]
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "AdvancedRotate")]
    public class AdvancedRotateEffectPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "Advanced Rotate";
            }
        }

        /// <summary>
        /// Loads the embedded PNG resource next to this type and creates a new Bitmap on each call.
        /// </summary>
        public static Image StaticIcon
        {
            get
            {
                return new Bitmap(typeof(AdvancedRotateEffectPlugin), "ArbitaryRotate2.png");
            }
        }

        /// <summary>
        /// Keys of the three properties: the rotation angle, the out-of-range mode and the
        /// interpolation switch.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
        }

        /// <summary>
        /// Declaration order sets each choice's index (0 to 5), and the switch in Render relies on
        /// it: Clamp, Wrap, Mirror, primary colour, secondary colour, untouched.
        /// </summary>
        public enum Amount2Options
        {
            Amount2Option1,
            Amount2Option2,
            Amount2Option3,
            Amount2Option4,
            Amount2Option5,
            Amount2Option6
        }

        /// <summary>
        /// Render reads these fields, and OnSetRenderInfo refreshes them from each new token. The
        /// 45 matches the property's default.
        /// </summary>
        double Amount1 = 45d;
        byte Amount2;
        bool Amount3;

        public AdvancedRotateEffectPlugin()
            : base(StaticName, StaticIcon, null, EffectFlags.Configurable)
        {
        }

        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // The angle in degrees, limited to -180 to 180.
            props.Add(new DoubleProperty(PropertyNames.Amount1, 45d, -180d, 180d));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount2Options>(PropertyNames.Amount2, Amount2Options.Amount2Option1, false));
            props.Add(new BooleanProperty(PropertyNames.Amount3, false));

            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Rotation");
            configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.AngleChooser);

            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Limit Type");
            configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.RadioButton);

            PropertyControlInfo Amount2Control = configUI.FindControlForPropertyName(PropertyNames.Amount2);
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option1, "Clamp");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option2, "Wrap");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option3, "Mirror");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option4, "Primary Colour");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option5, "Secondary Colour");
            Amount2Control.SetValueDisplayName(Amount2Options.Amount2Option6, "Untouch");

            // The display name stays blank, so the "Disable Interpolation" description is the only
            // text shown beside the checkbox.
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Disable Interpolation");

            return configUI;
        }

        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = ((DoubleProperty)newToken.GetProperty(PropertyNames.Amount1)).Value;
            // The enum value cast to int gives its declaration index 0 to 5, and ClampToByte keeps
            // it inside byte range for the switch in Render.
            Amount2 = Int32Util.ClampToByte((int)((StaticListChoiceProperty)newToken.GetProperty(PropertyNames.Amount2)).Value);
            Amount3 = ((BooleanProperty)newToken.GetProperty(PropertyNames.Amount3)).Value;
            // Runs after the fields are set, so they already hold the new values when rendering
            // starts.
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }

            // Processes rois[startIndex] to rois[startIndex + length - 1], one Render call per
            // rectangle.
            for (int i = startIndex; i < startIndex + length; i++)
            {
                Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// Returns the colour at a fractional source coordinate. With Amount3 set it takes the
        /// pixel at the truncated coordinate, and otherwise it blends the four surrounding pixels
        /// bilinearly. Callers must pass a coordinate inside the selection bounds.
        /// </summary>
        private ColorBgra Interpolate(Surface src, Rectangle selection, double tempX, double tempY)
        {
            ColorBgra c;
            c = src[(int)tempX, (int)tempY];
            if (Amount3)
            {
                c = src[(int)tempX, (int)tempY];
            }
            else
            {
                ColorBgra
                    C1,
                    C2,
                    C3,
                    C4;

                double
                    valR,
                    valG,
                    valB,
                    valA;

                double
                    left,
                    topDistance,
                    right,
                    leftDistance, bottom;

                right = tempX + 1;
                bottom = tempY + 1;
                // Pulls the right and lower neighbours back onto the last column and row when the
                // sample sits on the edge, so all four reads stay inside the selection bounds.
                if ((int)right >= selection.Right)
                {
                    right = selection.Right - 1;
                }
                if ((int)bottom >= selection.Bottom)
                {
                    bottom = selection.Bottom - 1;
                }

                C1 = src[(int)Math.Floor(tempX), (int)Math.Floor(tempY)];
                C2 = src[(int)Math.Floor(right), (int)Math.Floor(tempY)];
                C3 = src[(int)Math.Floor(tempX), (int)Math.Floor(bottom)];
                C4 = src[(int)Math.Floor(right), (int)Math.Floor(bottom)];

                // Fractional parts become weights. For tempX = 3.25, leftDistance is 0.25 and left
                // is 0.75, so C1 contributes 75% and C2 25% along x.
                leftDistance = tempX - Math.Floor(tempX);
                left = 1 - leftDistance;

                topDistance = tempY - Math.Floor(tempY);
                // From here on, bottom is reused as the weight of the upper row rather than a
                // coordinate; the neighbour reads above already used its coordinate value.
                bottom = 1 - topDistance;

                // Each channel is a weighted mean of four byte values, so it stays within 0 to
                // 255, and the checks below only guard against rounding error.
                valR =
                    (((double)(C1.R)) * left + ((double)(C2.R)) * leftDistance) * bottom +
                    (((double)(C3.R)) * left + ((double)(C4.R)) * leftDistance) * topDistance;
                if (valR > 255)
                {
                    valR = 255;
                }
                else if (valR < 0)
                {
                    valR = 0;
                }

                valG =
                    (((double)(C1.G)) * left + ((double)(C2.G)) * leftDistance) * bottom +
                    (((double)(C3.G)) * left + ((double)(C4.G)) * leftDistance) * topDistance;
                if (valG > 255)
                {
                    valG = 255;
                }
                else if (valG < 0)
                {
                    valG = 0;
                }

                valB =
                    (((double)(C1.B)) * left + ((double)(C2.B)) * leftDistance) * bottom +
                    (((double)(C3.B)) * left + ((double)(C4.B)) * leftDistance) * topDistance;
                if (valB > 255)
                {
                    valB = 255;
                }
                else if (valB < 0)
                {
                    valB = 0;
                }

                valA =
                    (((double)(C1.A)) * left + ((double)(C2.A)) * leftDistance) * bottom +
                    (((double)(C3.A)) * left + ((double)(C4.A)) * leftDistance) * topDistance;
                if (valA > 255)
                {
                    valA = 255;
                }
                else if (valA < 0)
                {
                    valA = 0;
                }

                // Casting to byte truncates, so 200.9 becomes 200.
                c.R = (byte)valR;
                c.G = (byte)valG;
                c.B = (byte)valB;
                c.A = (byte)valA;
            }

            return c;
        }

        /// <summary>
        /// Fills one rectangle of the destination by inverse rotation: each output pixel looks up
        /// where it came from in the source.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // The selection's bounding rectangle, recomputed on every call, sets both the rotation
            // centre and the range limits.
            Rectangle selectionRegion = base.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

            // Integer division places the centre at the left of the middle. For Left 10 and Right
            // 21, cX = 11/2 + 10 = 15.
            long cX = (((selectionRegion.Right - selectionRegion.Left) / 2) + selectionRegion.Left);
            long cY = (((selectionRegion.Bottom - selectionRegion.Top) / 2) + selectionRegion.Top);

            ColorBgra primaryColour = base.EnvironmentParameters.PrimaryColor;
            ColorBgra secondaryColour = base.EnvironmentParameters.SecondaryColor;

            ColorBgra thisPix;

            double
                tempX,
                tempY;

            bool
                rangeFlag;

            // Multiplies by 6.283 and divides by 360 to turn degrees into radians. For example, 90
            // degrees gives about 1.5707.
            double radians = (Amount1 * 6.283) / 360d;

            double
                cos = Math.Cos(radians),
                sin = Math.Sin(radians);

            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    // Rotates the offset from the centre. At 90 degrees, cos is about 0 and sin
                    // about 1, so the pixel at (cX+1, cY) samples near (cX, cY-1).
                    tempX =
                        ((x - cX) * cos) +
                        ((y - cY) * sin) +
                        (cX);
                    tempY =
                        ((y - cY) * cos) +
                        ((x - cX) * -1 * sin) +
                        (cY);

                    // Starts from the source pixel at the same position, so any mode that does not
                    // resample leaves the pixel as it was.
                    thisPix = src[x, y];
                    rangeFlag = false;

                    // Flags coordinates outside the half-open bounds [Left, Right) and [Top,
                    // Bottom).
                    if (tempX >= selectionRegion.Right)
                    {
                        rangeFlag = true;
                    }
                    else if (tempX < selectionRegion.Left)
                    {
                        rangeFlag = true;
                    }
                    if (tempY >= selectionRegion.Bottom)
                    {
                        rangeFlag = true;
                    }
                    else if (tempY < selectionRegion.Top)
                    {
                        rangeFlag = true;
                    }

                    if (rangeFlag)
                    {
                        switch (Amount2)
                        {
                            // Mode 5 and any unexpected value keep the unrotated source pixel.
                            default:
                            case 5:
                                break;

                            // Clamp: snaps each out-of-range axis to the nearest edge pixel. With
                            // Right 20, tempX 25 becomes 19.
                            case 0:
                                if (tempX >= selectionRegion.Right)
                                {
                                    tempX = selectionRegion.Right - 1;
                                }
                                else if (tempX < selectionRegion.Left)
                                {
                                    tempX = selectionRegion.Left;
                                }
                                if (tempY >= selectionRegion.Bottom)
                                {
                                    tempY = selectionRegion.Bottom - 1;
                                }
                                else if (tempY < selectionRegion.Top)
                                {
                                    tempY = selectionRegion.Top;
                                }

                                thisPix = Interpolate(src, selectionRegion, tempX, tempY);
                                break;

                            // Wrap: truncates toward zero and then takes a positive modulo. With
                            // Left 0 and width 10, tempX -3 gives (-3 % 10 + 10) % 10 = 7. The
                            // fractional part is lost, so only the truncated position is sampled.
                            case 1:
                                int
                                  wrapWidth = selectionRegion.Right - selectionRegion.Left,
                                  wrapHeight = selectionRegion.Bottom - selectionRegion.Top;

                                tempX = ((((((int)tempX) - selectionRegion.Left) % wrapWidth) + wrapWidth) % wrapWidth) + selectionRegion.Left;
                                tempY = ((((((int)tempY) - selectionRegion.Top) % wrapHeight) + wrapHeight) % wrapHeight) + selectionRegion.Top;

                                thisPix = Interpolate(src, selectionRegion, tempX, tempY);
                                break;

                            // Mirror: adding 10000 sizes keeps the value positive, because C# %
                            // takes the dividend's sign. With size 10 and tempX -3 (Left 0), 99997
                            // % 20 = 17, which is above 10, so it reflects to 20 - 17 = 3.
                            case 2:
                                double
                                  sizeX = selectionRegion.Right - selectionRegion.Left,
                                  sizeY = selectionRegion.Bottom - selectionRegion.Top,
                                  newTempX = tempX - selectionRegion.Left + (sizeX * 10000),
                                  newTempY = tempY - selectionRegion.Top + (sizeY * 10000);

                                newTempX %= 2 * sizeX;
                                newTempY %= 2 * sizeY;
                                if (newTempX > sizeX)
                                {
                                    newTempX = 2 * sizeX - newTempX;
                                }
                                if (newTempY > sizeY)
                                {
                                    newTempY = 2*sizeY - newTempY;
                                }

                                tempX = newTempX + selectionRegion.Left;
                                tempY = newTempY + selectionRegion.Top;

                                thisPix = Interpolate(src, selectionRegion, tempX, tempY);
                                break;

                            // Replaces pixels that fall outside the bounds with the primary
                            // colour, alpha included.
                            case 3:
                                thisPix.R = (byte)primaryColour.R;
                                thisPix.G = (byte)primaryColour.G;
                                thisPix.B = (byte)primaryColour.B;
                                thisPix.A = (byte)primaryColour.A;
                                break;

                            // Replaces pixels that fall outside the bounds with the secondary
                            // colour, alpha included.
                            case 4:
                                thisPix.R = (byte)secondaryColour.R;
                                thisPix.G = (byte)secondaryColour.G;
                                thisPix.B = (byte)secondaryColour.B;
                                thisPix.A = (byte)secondaryColour.A;
                                break;

                        }
                    }
                    else
                    {
                        // In-range coordinates are sampled directly.
                        thisPix = Interpolate(src, selectionRegion, tempX, tempY);
                    }

                    dst[x, y] = thisPix;
                }
            }
        }
    }
}
