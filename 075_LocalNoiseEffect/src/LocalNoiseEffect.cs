/*
 * Implements a Paint.NET noise effect that recolors a random fraction of pixels. Each chosen
 * pixel's red, green and blue become a mix of its own value and the average of colors sampled from
 * other points. Slider and choice values go from OnCreatePropertyCollection through the config
 * token into fields in OnSetRenderInfo, and Render reads those fields. OnRender builds a
 * per-thread Random from the instance seed, the reseed counter and the first rectangle's corner,
 * and uses it for every rectangle in the batch. Sample points come from one of three places: a
 * disc around the pixel (optionally biased toward closer points and limited to the selection), the
 * selection, or the whole image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace LocalNoiseEffect
{
	public class PluginSupportInfo : IPluginSupportInfo
	{
        public string Author
        {
            get
            {
                return "Sam Sample";
            }
        }

        public string Copyright
        {
            get
            {
                // Reads element [0] of the attribute array directly, so the assembly must declare
                // an AssemblyCopyrightAttribute.
                return ((AssemblyCopyrightAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0]).Copyright;
            }
        }

        public string DisplayName
        {
            get
            {
                return ((AssemblyProductAttribute)GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
            }
        }
		
        public Version Version
        {
            get
            {
                return GetType().Assembly.GetName().Version;
            }
        }

        public Uri WebsiteUri
        {
            get
            {
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
	}

	/// <summary>
	/// The attribute ties this effect to PluginSupportInfo, which the host reads for plugin
	/// details. The constructor places the effect in the Noise submenu.
	/// </summary>
	[PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "LocalNoise")]
	public class LocalNoiseEffectPlugin : PropertyBasedEffect
	{
        public static string StaticName
        {
            get
            {
                return "Local Noise";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from a resource embedded in the assembly, resolved relative to
                // this type's namespace.
                return new Bitmap(typeof(LocalNoiseEffectPlugin), "local noise icon.png");
            }
        }

        /// <summary>
        /// These keys are used both to build the properties and to read them back in
        /// OnSetRenderInfo.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,      // Int32
            Amount2,      // Int32
            Amount3,      // Int32
            Amount4,      // Enum
            Amount5,      // Int32
            Amount6,      // Int32
            Amount7,      // Int32
        }

        /// <summary>
        /// Order matters. OnSetRenderInfo turns the chosen value into its index 0 to 3. Render
        /// treats 0 and 1 as radius sampling and 1 and 2 as selection-limited sampling.
        /// </summary>
        public enum Amount4Options
        {
            Amount4Option1,
            Amount4Option2,
            Amount4Option3,
            Amount4Option4,
        }

        private int Amount1 = 20;   // [1,250] Radius
        /// <summary>
        /// Strength and coverage are percentages from 1 to 100. Like every field here,
        /// OnSetRenderInfo overwrites them from the token.
        /// </summary>
        private int Amount2 = 50;
        private int Amount3 = 50;
        /// <summary>
        /// Index of the chosen Amount4Options value, from 0 to 3.
        /// </summary>
        private byte Amount4;
        /// <summary>
        /// Number of sampled points averaged per pixel, from 1 to 20.
        /// </summary>
        private int Amount5 = 1;
        /// <summary>
        /// Distance bias, from 1 to 10. It sets how many candidates GetNearbyBiasedPoint draws
        /// before keeping the nearest.
        /// </summary>
        private int Amount6 = 1;
        /// <summary>
        /// Counter for the Reseed button, from 0 to 255. It feeds randomSeed, so each press changes
        /// the noise pattern.
        /// </summary>
        private byte Amount7;

        /// <summary>
        /// ThreadStatic gives each rendering thread its own Random, so concurrent OnRender calls
        /// don't share one instance.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber;
        private int randomSeed;
        private int instanceSeed;


		public LocalNoiseEffectPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Noise, EffectFlags.Configurable)
		{
            // Taken from the clock at construction, so different effect instances produce
            // different patterns. The value stays fixed across this instance's renders.
            instanceSeed = (int)DateTime.Now.Ticks;
        }
		
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // creates each property with the desired range and default values
            props.Add(new Int32Property(PropertyNames.Amount1, 20, 1, 250));
            props.Add(new Int32Property(PropertyNames.Amount2, 50, 1, 100));
            props.Add(new Int32Property(PropertyNames.Amount3, 50, 1, 100));
            props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, Amount4Options.Amount4Option1, false));
            props.Add(new Int32Property(PropertyNames.Amount5, 1, 1, 20));
            props.Add(new Int32Property(PropertyNames.Amount6, 1, 1, 10));
            // The 0 to 255 range keeps the value within a byte for the cast in OnSetRenderInfo. As
            // an IncrementButton, each press raises it.
            props.Add(new Int32Property(PropertyNames.Amount7, 0, 0, 255));
            return new PropertyCollection(props);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Radius");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Strength");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Coverage");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Use points:");
            PropertyControlInfo amount4Control = configUI.FindControlForPropertyName(PropertyNames.Amount4);
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option1, "Within radius");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option2, "Within radius and selection");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option3, "Anywhere in selection");
            amount4Control.SetValueDisplayName(Amount4Options.Amount4Option4, "Anywhere in image");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Number of points to blend");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Distance bias (higher to prefer closer points)");
            // A blank label, so this row shows only the Reseed button.
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlType(PropertyNames.Amount7, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.ButtonText, "Reseed");
            
            return configUI;
        }


        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
		{
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            // The list choice holds an enum value, and casting through int gives its position, 0
            // to 3.
            Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
            Amount7 = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            // Copies the reseed count into the seed that GetRandomNumberGenerator uses.
            randomSeed = Amount7;
            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Local Noise v1.0";
            base.OnCustomizeConfigUIWindowProperties(props);
        }


        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            // Returning early means rois[startIndex] is never read for an empty batch.
            if(length == 0)
            {
                return;
            }

            // gets the rng for this batch
            RandomNumber = GetRandomNumberGenerator(rois, startIndex);

            // All rectangles in the batch draw from the same generator, continuing its sequence
            // instead of reseeding for each rectangle.
            for(int ri = startIndex; ri < startIndex + length; ri++)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[ri]);
            }
        }

        // a deterministic point generator for the given surface location
        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            Rectangle rect = rois[startIndex];
            // Mixes the instance seed, reseed count and rectangle corner. For example, randomSeed
            // 3 contributes 196608, X 10 contributes 2560 and Y 5 contributes 5, all XORed into
            // instanceSeed.
            return new Random(instanceSeed ^ (randomSeed << 16) ^ (rect.X << 8) ^ rect.Y);
        }


        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            // This is the same object as RandomNumber, which GetNearbyPoint reads directly, so
            // both draw from one sequence.
            Random rng = RandomNumber;

            int radius = this.Amount1;
            // convert sliders to percentages
            double strength = this.Amount2 * 0.01;
            double coverage = this.Amount3 * 0.01;
            // Mode 0 uses the radius only, mode 1 the radius and the selection, mode 2 the
            // selection only, and mode 3 neither.
            bool pointsRadius = (Amount4 == 0 || Amount4 == 1);
            bool pointsSelection = (Amount4 == 1 || Amount4 == 2);
            int pointsCount = Amount5;
            int distanceBias = Amount6;

            // precompute the selection
            PdnRegion sel = EnvironmentParameters.GetSelection(src.Bounds);
            // The selection's bounding box limits random draws in mode 2, before IsVisible checks
            // the exact shape.
            Rectangle selBound = sel.GetBoundsInt();

            // for each pixel,
            for(int y = rect.Top; y < rect.Bottom; y++)
            {
                for(int x = rect.Left; x < rect.Right; x++)
                {
                    // Starts from the source pixel. Pixels that fail the coverage test are copied
                    // unchanged, and alpha is never altered.
                    ColorBgra p = src[x, y];

                    // if the coverage test passes,
                    if(rng.NextDouble() < coverage)
                    {
                        // sum up the values of N colors to blend
                        int nSum = 0;
                        int gSum = 0;
                        int bSum = 0;
                        // for points count
                        for(int i = 0; i < pointsCount; i++)
                        {
                            // Defaults to the pixel itself; every branch below overwrites these
                            // values.
                            int xrl = x;
                            int yrl = y;
                            if(pointsRadius)
                            {
                                if(pointsSelection)
                                {
                                    int retry;
                                    // Tries up to 1000 distance-biased draws until one lands
                                    // inside the selection shape.
                                    for(retry = 0; retry < 1000; retry++)
                                    {
                                        // find a point within the selection
                                        GetNearbyBiasedPoint(x, y, radius, src, distanceBias, out xrl, out yrl);
                                        if(sel.IsVisible(xrl, yrl))
                                        {
                                            break;
                                        }
                                    }
                                    // in an improbable result, the previous loop failed to find a valid point, so use the same color
                                    if(retry == 1000)
                                    {
                                        xrl = x;
                                        yrl = y;
                                    }
                                }
                                else
                                {
                                    // find a point within the radius
                                    GetNearbyBiasedPoint(x, y, radius, src, distanceBias, out xrl, out yrl);
                                }
                            }
                            else
                            {
                                if(pointsSelection)
                                {
                                    int retry;
                                    // Draws uniformly inside the bounding rectangle and keeps the
                                    // first point the selection actually contains. For example,
                                    // points in the corners of an elliptical selection's box are
                                    // rejected.
                                    for(retry = 0; retry < 1000; retry++)
                                    {
                                        // find a point anywhere in the selection
                                        xrl = selBound.Left + rng.Next(selBound.Width);
                                        yrl = selBound.Top + rng.Next(selBound.Height);
                                        if(sel.IsVisible(xrl, yrl))
                                        {
                                            break;
                                        }
                                    }
                                    // in an improbable result, the previous loop failed to find a valid point, so use the same color
                                    if(retry == 1000)
                                    {
                                        xrl = x;
                                        yrl = y;
                                    }
                                }
                                else
                                {
                                    // find any old point
                                    xrl = rng.Next(src.Bounds.Width);
                                    // This mode ignores radius and distance bias, so any pixel in
                                    // the image is equally likely.
                                    yrl = rng.Next(src.Bounds.Height);
                                }
                            }
                            // Only R, G and B are summed; the alpha of sampled points plays no
                            // part.
                            ColorBgra k = src[xrl, yrl];
                            nSum += k.R;
                            gSum += k.G;
                            bSum += k.B;
                        }

                        // store the adjusted target color p * (1 - strength) + (average of colors) * strength
                        p.R = blend((double)nSum / pointsCount, p.R, strength);
                        // Worked example: sampled reds 30, 60 and 90 with pointsCount 3 average to
                        // 60. With p.R 200 and strength 0.5, this gives 60*0.5 + 200*0.5 = 130.
                        p.G = blend((double)gSum / pointsCount, p.G, strength);
                        p.B = blend((double)bSum / pointsCount, p.B, strength);
                    }

                    dst[x, y] = p;
                }
            }
        }

        // blends val1 into val2 by intensity, clamped to a byte
        private byte blend(double val1, byte val2, double intensity)
        {
            // With intensity between 0.01 and 1, the result lies between the two inputs, so
            // clamping only guards the byte range. The cast truncates, so 129.9 becomes 129.
            double filter = val1 * intensity + val2 * (1.0 - intensity);
            if(filter < 0.0)
            {
                filter = 0.0;
            }
            if(filter > 255.0)
            {
                filter = 255.0;
            }
            return (byte)filter;
        }


        // gets a point near x, y
        private void GetNearbyBiasedPoint(int x, int y, int radius, Surface src, int closeness, out int xpos, out int ypos)
        {
            // First candidate; when closeness is 1 it is returned as is.
            GetNearbyPoint(x, y, radius, src, out int xp, out int yp);
            if(closeness > 1)
            {
                int dist = DistanceSquared(x, y, xp, yp);
                // Draws closeness minus 1 more candidates and keeps the one nearest (x, y), with
                // ties keeping the earlier one. For example, closeness 3 with squared distances 8,
                // 2 and 5 returns the second candidate.
                for(int i = 2; i <= closeness; i++)
                {
                    GetNearbyPoint(x, y, radius, src, out int ox, out int oy);
                    int d = DistanceSquared(x, y, ox, oy);
                    if(d < dist)
                    {
                        dist = d;
                        xp = ox;
                        yp = oy;
                    }
                }
            }
            xpos = xp;
            ypos = yp;
        }

        // calculates the distance squared between points (x1, y1) and (x2, y2)
        private int DistanceSquared(int x1, int y1, int x2, int y2)
        {
            // The squared distance orders points the same way as the true distance, so
            // GetNearbyBiasedPoint can compare without a square root.
            return ((x1 - x2) * (x1 - x2) + (y1 - y2) *(y1 - y2));
        }

        // gets a random point near x, y using the per-thread point generator
        private void GetNearbyPoint(int x, int y, int radius, Surface src, out int xpos, out int ypos)
        {
            int xp;
            int yp;
            // n covers offsets from -radius to +radius. For example, radius 2 gives n 5, offsets
            // -2 to 2, and a squared limit r of 4.
            int n = radius*2+1;
            int r = radius*radius;
            // tries until it finds a point
            while(true)
            {
                // get a random x, y which is within the allowed area
                // the area moves around with x, y, so don't precompute it!
                xp = x - radius + RandomNumber.Next(n);
                yp = y - radius + RandomNumber.Next(n);
                // The pixel itself is rejected, so a sampled point is always a different pixel.
                if(xp == x && yp == y)
                {
                    continue;
                }
                int d = ((xp - x) * (xp - x) + (yp - y) * (yp - y));
                // Rejects the corners of the square to keep a disc. With radius 2, offset (2,1)
                // has d 5, which exceeds 4, so it is redrawn.
                if(d > r)
                {
                    continue;
                }
                // Points outside the image are redrawn rather than clamped, so pixels near an edge
                // sample only from the part of the disc inside the image.
                if(xp < 0 || xp >= src.Bounds.Width)
                {
                    continue;
                }
                if(yp < 0 || yp >= src.Bounds.Height)
                {
                    continue;
                }
                break;
            }
            xpos = xp;
            ypos = yp;
        }
	}
}
