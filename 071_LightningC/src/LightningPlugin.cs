/*
 * Renders a lightning effect into the Paint.NET Render menu. The effect builds a grayscale
 * gradient, or uses the source image when the premade-gradient option is on. Clouds from
 * Paint.NET's built-in CloudsEffect are differenced against that gradient, inverted, then pushed
 * through a steep per-channel curve, which leaves bright bands only where the clouds and the
 * gradient are close in value. OnSetRenderInfo copies every setting into fields and draws the
 * gradient surface. OnRender and Render then read those fields tile by tile, either producing the
 * lightning or, when Show Gradient is set, copying the gradient itself.
 */
using System;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace LightningC
{
    public class PluginSupportInfo : IPluginSupportInfo
    {
        public string Author
        {
            get
            {
                return "Plugin Author";
            }
        }

        public string Copyright
        {
            get
            {
                // GetCustomAttributes returns an empty array when the attribute is absent, so the
                // [0] index requires the assembly to carry an AssemblyCopyright attribute, or this
                // getter throws; DisplayName below has the same requirement for AssemblyProduct.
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
                return new Uri("http://www.getpaint.net/redirect/plugins.html");
            }
        }
    }

    /// <summary>
    /// The attribute links the effect to PluginSupportInfo for its about details; the class itself
    /// is a property-based effect, so settings flow from OnCreatePropertyCollection through the
    /// token into fields.
    /// </summary>
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "Lightning")]
    public class LightningC : PropertyBasedEffect
    {
        /// <summary>
        /// ThreadStatic gives each render thread its own generator field, and OnRender replaces it
        /// at the start of every call.
        /// </summary>
        [ThreadStatic]
        private static Random RandomNumber;

        /// <summary>
        /// Copy of the Reseed counter (Amount7), refreshed in OnSetRenderInfo and mixed into the
        /// generator seed.
        /// </summary>
        private int randomSeed;
        /// <summary>
        /// Set once per effect instance from the clock's tick count, cast down to int.
        /// </summary>
        private int instanceSeed;
        /// <summary>
        /// Image-sized grayscale surface drawn in OnSetRenderInfo when Amount16 is false; Render
        /// indexes it with image coordinates.
        /// </summary>
        private Surface gradient;

        private PropertyCollection cloudProps;

        /// <summary>
        /// Keys shared by the property collection, the config UI and the token reads in
        /// OnSetRenderInfo, so a key must stay consistent across all three.
        /// </summary>
        public enum PropertyNames
        {
            Amount1, Amount2, Amount3, Amount4, Amount5, Amount6, Amount7, Amount8, Amount9, Amount10, Amount12, Amount13, Amount14, Amount15, Amount16, Amount17
        }

        public LightningC()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
            this.instanceSeed = (int)DateTime.Now.Ticks;
        }

        public enum Amount1Options
        {
            Amount1Option1,
            Amount1Option2,
            Amount1Option3
        }

        public enum Amount2Options
        {
            Amount2Option1,
            Amount2Option2,
            Amount2Option3
        }

        public enum Amount12Options
        {
            Amount12Option1,
            Amount12Option2,
            Amount12Option3,
            Amount12Option4,
            Amount12Option5
        }

        public static string StaticName
        {
            get
            {
                return "Lightning";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                return global::LightningC.Properties.Resources.Lightning.ToBitmap();
            }
        }

       
        /// <summary>
        /// Working copies of the settings; OnSetRenderInfo overwrites all of them before any
        /// render, so these initial values are not what the user sees.
        /// </summary>
        private int Amount1 = 0;
        private int Amount2 = 0;
        private int Amount3 = 0;
        private double Amount4 = 36;
        private int Amount5 = 128;
        private bool Amount6 = false;
        private byte Amount7 = 0;
        private byte Amount8 = 0;
        private int Amount9 = 50;
        private double Amount10 = 45;
        private byte Amount12 = 0;

        private bool Amount14 = false;
        private int Amount15 = 100;
        private int Amount17 = 100;
        private bool Amount16 = false;

        /// <summary>
        /// One CloudsEffect and one set of pixel ops are shared by every render call; RendCloud
        /// also serves as the lock object in Render.
        /// </summary>
        private PaintDotNet.Effects.CloudsEffect RendCloud = new PaintDotNet.Effects.CloudsEffect();
        private PaintDotNet.UnaryPixelOps.Invert invertOp = new PaintDotNet.UnaryPixelOps.Invert();
        private PaintDotNet.UnaryPixelOps.Desaturate desaturateOp = new PaintDotNet.UnaryPixelOps.Desaturate();
        private PaintDotNet.UserBlendOps.DifferenceBlendOp differenceOp = new PaintDotNet.UserBlendOps.DifferenceBlendOp();
        private PaintDotNet.UserBlendOps.NormalBlendOp normalOp = new PaintDotNet.UserBlendOps.NormalBlendOp();

        /// <summary>
        /// Properties appear in the default dialog in the order they are added here, so the list
        /// order is the layout order.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // Tint ranges of -12 to 12 keep every curve divisor in Render positive: 17+Amount1,
            // 13+Amount2 and 23+Amount3 never fall below 5, 1 and 11.
            props.Add(new Int32Property(PropertyNames.Amount1, -3, -12, 12));
            props.Add(new Int32Property(PropertyNames.Amount2, 0, -12, 12));
            props.Add(new Int32Property(PropertyNames.Amount3, 0, -12, 12));
            props.Add(new DoubleProperty(PropertyNames.Amount4, 0.36, 0, 1));
            props.Add(new Int32Property(PropertyNames.Amount5, 128, 2, 1000));
            
            props.Add(new BooleanProperty(PropertyNames.Amount16, false));

            props.Add(StaticListChoiceProperty.CreateForEnum<Amount12Options>(PropertyNames.Amount12, Amount12Options.Amount12Option1, false));

            // The default of 90 is negated in OnSetRenderInfo and then has 90 added, giving a
            // rotation of 0 degrees.
            props.Add(new DoubleProperty(PropertyNames.Amount10, 90, -180, 180));
            
            props.Add(new Int32Property(PropertyNames.Amount15, 10, 1, 1000));
            props.Add(new Int32Property(PropertyNames.Amount17, 100, 1, 1000));

            props.Add(StaticListChoiceProperty.CreateForEnum<Amount1Options>(PropertyNames.Amount8, Amount1Options.Amount1Option1, false));
            
            props.Add(new Int32Property(PropertyNames.Amount9, 50, 0, 100));
            props.Add(new BooleanProperty(PropertyNames.Amount6, false));
            props.Add(new BooleanProperty(PropertyNames.Amount14, false));
            // Reseed counter, limited to 0–255 so the byte cast in OnSetRenderInfo cannot wrap.
            props.Add(new Int32Property(PropertyNames.Amount7, 0, 0, 255));

            List<PropertyCollectionRule> propRules = new List<PropertyCollectionRule>();
            // These rules tie the read-only state of the gradient shape, angle, size and preview
            // controls to the Amount16 checkbox.
            propRules.Add(new ReadOnlyBoundToBooleanRule(PropertyNames.Amount12, PropertyNames.Amount16, false));
            propRules.Add(new ReadOnlyBoundToBooleanRule(PropertyNames.Amount10, PropertyNames.Amount16, false));
            propRules.Add(new ReadOnlyBoundToBooleanRule(PropertyNames.Amount15, PropertyNames.Amount16, false));
            propRules.Add(new ReadOnlyBoundToBooleanRule(PropertyNames.Amount17, PropertyNames.Amount16, false));
            propRules.Add(new ReadOnlyBoundToBooleanRule(PropertyNames.Amount14, PropertyNames.Amount16, false));

            return new PropertyCollection(props, propRules);
        }

        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Red Tint");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Green Tint");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Blue Tint");

            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Roughness");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderLargeChange, 0.25);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.SliderSmallChange, 0.05);
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.UpDownIncrement, 0.01);

            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "Scale");

            // The checkbox takes its caption from Description, so the display name is blanked to
            // avoid a second label.
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Mono");

            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.Description, "Show Gradient");

   
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
            // An increment button raises the value on each click, and that value becomes the cloud
            // seed, so each click gives new clouds.
            configUI.SetPropertyControlType(PropertyNames.Amount7, PropertyControlType.IncrementButton);
            configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.ButtonText, "Reseed");

            configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Background");

            // Amount8's choices resolve to 0, 1 and 2 in this order; Render tests those numbers
            // directly.
            PropertyControlInfo BlendMode = configUI.FindControlForPropertyName(PropertyNames.Amount8);
            BlendMode.SetValueDisplayName(Amount1Options.Amount1Option1, "Normal");
            BlendMode.SetValueDisplayName(Amount1Options.Amount1Option2, "Transparent Background");
            BlendMode.SetValueDisplayName(Amount1Options.Amount1Option3, "Original Image Background");

            configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, "Transparency Amount");

            configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Gradient angle");
            configUI.SetPropertyControlType(PropertyNames.Amount10, PropertyControlType.AngleChooser);
         
            configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, "Gradient mode");


            // Gradient shapes map to Amount12 values 0 through 4, which OnSetRenderInfo compares
            // as plain numbers.
            PropertyControlInfo BlendMode2 = configUI.FindControlForPropertyName(PropertyNames.Amount12);
            BlendMode2.SetValueDisplayName(Amount12Options.Amount12Option1, "Linear");
            BlendMode2.SetValueDisplayName(Amount12Options.Amount12Option2, "Ellipse");
            BlendMode2.SetValueDisplayName(Amount12Options.Amount12Option3, "Rectangle");
            BlendMode2.SetValueDisplayName(Amount12Options.Amount12Option4, "Triangle");
            BlendMode2.SetValueDisplayName(Amount12Options.Amount12Option5, "Star");

            configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, "Gradient width");
            configUI.SetPropertyControlValue(PropertyNames.Amount17, ControlInfoPropertyNames.DisplayName, "Gradient Height");

            configUI.SetPropertyControlValue(PropertyNames.Amount16, ControlInfoPropertyNames.DisplayName, String.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount16, ControlInfoPropertyNames.Description, "Use premade Gradient");
            return configUI;
        }

        /// <summary>
        /// Runs before rendering with the current token; it fills the fields Render reads and,
        /// unless the premade gradient is chosen, redraws the whole gradient surface.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            this.Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            this.Amount2 = newToken.GetProperty<Int32Property>(PropertyNames.Amount2).Value;
            this.Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
            this.Amount4 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount4).Value;
            this.Amount5 = newToken.GetProperty<Int32Property>(PropertyNames.Amount5).Value;
            this.Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;
            this.Amount7 = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Amount7).Value;
            this.randomSeed = (int)this.Amount7;
            this.Amount8 = (byte)(Amount1Options)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount8).Value;
            this.Amount9 = newToken.GetProperty<Int32Property>(PropertyNames.Amount9).Value;
            // The angle is stored negated. A UI angle of 0 becomes 0 here, giving a 90-degree
            // rotation below; a UI angle of 90 gives 0 degrees.
            this.Amount10 = -newToken.GetProperty<DoubleProperty>(PropertyNames.Amount10).Value;


            this.Amount12 = (byte)(Amount12Options)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount12).Value;

            this.Amount14 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount14).Value;
            this.Amount15 = newToken.GetProperty<Int32Property>(PropertyNames.Amount15).Value;
            this.Amount16 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount16).Value;
            this.Amount17 = newToken.GetProperty<Int32Property>(PropertyNames.Amount17).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
            // With Amount16 on, Render uses the source pixels instead, so no gradient surface is
            // drawn and the previous one is left in place.
            if (!this.Amount16)
            {
                // The gradient is fitted to the selection's bounding box, not to the whole image.
                Rectangle rect = this.EnvironmentParameters.GetSelection(srcArgs.Surface.Bounds).GetBoundsInt();

                // The surface matches the full image size so that Render can read gradient[x, y]
                // with the same coordinates as src and dst.
                gradient = new Surface(srcArgs.Surface.Bounds.Size);
                RenderArgs gradientArgs = new RenderArgs(gradient);
                Graphics gfx = gradientArgs.Graphics;

                Rectangle surroundingRect = new Rectangle(rect.Left - 1, rect.Top - 1, rect.Width + 2, rect.Height + 2);

                int centerW = (int)rect.Width / 2;
                int centerH = (int)rect.Height / 2;
                int CenterX = (int)rect.Width / 2 + rect.Left;
                int CenterY = (int)rect.Height / 2 + rect.Top;

                // Amount12 value 0 is Linear; its drawing errors are caught and ignored, which
                // leaves the surface as drawn so far.
                if (this.Amount12 == 0)
                {
                    try
                    {
                        // Width and height are scaled by the percentages and padded by 2, with the
                        // box kept centered. For a 200×100 selection at the origin with 50% and
                        // 100%: width 102, height 102, X 100-50-1=49, Y 50-50-1=-1.
                        int LinearWidth = rect.Width * this.Amount15 / 100 + 2;
                        int LinearHeight = rect.Height * this.Amount17 / 100 + 2;
                        int LinearX = CenterX - centerW * this.Amount15 / 100 - 1;
                        int LinearY = CenterY - centerH * this.Amount17 / 100 - 1;

                        // At angle 0 the brush runs black to white across the same horizontal span
                        // as the filled box, so the full ramp fits that width before rotation.
                        LinearGradientBrush Linear = new LinearGradientBrush(new Rectangle(LinearX, rect.Location.Y, LinearWidth, LinearHeight), Color.Black, Color.White, 0f, false);

                        // Translate, rotate, translate back rotates the drawing about the
                        // selection center rather than the image origin.
                        gfx.TranslateTransform(CenterX, CenterY);
                        gfx.RotateTransform((float)(this.Amount10 + 90.0));
                        gfx.TranslateTransform(-(float)CenterX, -(float)CenterY);
                        gfx.FillRectangle(Linear, new Rectangle(LinearX, LinearY, LinearWidth, LinearHeight));
                    }
                    catch
                    {
                    }
                }
                else
                {
                    
                    // Same centered, percentage-scaled box as the linear case; every shape is
                    // drawn inside it.
                    int LinearWidth = rect.Width * this.Amount15 / 100 + 2;
                    int LinearHeight = rect.Height * this.Amount17 / 100 + 2;
                    int LinearX = CenterX - centerW * this.Amount15 / 100 - 1;
                    int LinearY = CenterY - centerH * this.Amount17 / 100 - 1;
                    Rectangle polyGon = new Rectangle(LinearX, LinearY, LinearWidth, LinearHeight);
                    
                    int polyGonCenterX = polyGon.Width / 2 + polyGon.Left;
                    
                    Point[] polyGonPoints = null;
                    


                    
                    // Only the ellipse and rectangle shapes use this path; the triangle and the
                    // star build their brush from polyGonPoints instead.
                    GraphicsPath Path = new GraphicsPath();

                    if (this.Amount12 == 1)
                    {
                        Path.AddEllipse(polyGon);
                    }
                    else if (this.Amount12 == 2)
                    {
                        Path.AddRectangle(polyGon);
                    }
                    else if (this.Amount12 == 3)
                    {
                        try
                        {
                            // Apex at the top center of the box, base along its bottom edge.
                            polyGonPoints = new Point[]
                            {
                                new Point(polyGonCenterX, polyGon.Top),
                                new Point(polyGon.Left,polyGon.Bottom),
                                new Point(polyGon.Right,polyGon.Bottom)
                                
                            };

                        }
                        catch
                        {
                        }
                    }
                    else if (this.Amount12 == 4)
                    {
                        try
                        {
                            // Ten vertices listed in order around the shape, with coordinates
                            // given as fractions of the box in 64ths.
                            polyGonPoints = new Point[]
                            {
                                
                                 new Point(), new Point(), new Point(),
                                 new Point(), new Point(), new Point(),
                                 new Point(), new Point(), new Point(), new Point() 
                            };

                            // Even indices touch the box edges (top, right, bottom, bottom, left)
                            // and odd indices sit inside, alternating to form the star outline.
                            // For a 64-wide box, point 1 lies 42 pixels from the left.
                            polyGonPoints[0].X = polyGon.X + polyGon.Width / 2;
                            polyGonPoints[0].Y = polyGon.Y + 0 * polyGon.Height / 8;

                            polyGonPoints[1].X = polyGon.X + 42 * polyGon.Width /  64;
                            polyGonPoints[1].Y = polyGon.Y + 19 * polyGon.Height / 64;

                            polyGonPoints[2].X = polyGon.X + polyGon.Width;
                            polyGonPoints[2].Y = polyGon.Y + 22 * polyGon.Height / 64;

                            polyGonPoints[3].X = polyGon.X + 48 * polyGon.Width / 64;
                            polyGonPoints[3].Y = polyGon.Y + 38 * polyGon.Height / 64;

                            polyGonPoints[4].X = polyGon.X + 52 * polyGon.Width / 64;
                            polyGonPoints[4].Y = polyGon.Y + polyGon.Height;

                            polyGonPoints[5].X = polyGon.X + polyGon.Width / 2;
                            polyGonPoints[5].Y = polyGon.Y + 52 * polyGon.Height / 64;

                            polyGonPoints[6].X = polyGon.X + 12 * polyGon.Width / 64;
                            polyGonPoints[6].Y = polyGon.Y + polyGon.Height;

                            polyGonPoints[7].X = polyGon.X + polyGon.Width / 4;
                            polyGonPoints[7].Y = polyGon.Y + 38 * polyGon.Height / 64;

                            polyGonPoints[8].X = polyGon.X;
                            polyGonPoints[8].Y = polyGon.Y + 22 * polyGon.Height / 64;

                            polyGonPoints[9].X = polyGon.X + 22 * polyGon.Width / 64;
                            polyGonPoints[9].Y = polyGon.Y + 19 * polyGon.Height / 64;

                        }
                        catch
                        {
                        }
                    }

                    PathGradientBrush gradB;

                    // The triangle and star brushes follow their point lists; the ellipse and
                    // rectangle brushes follow the GraphicsPath.
                    if (this.Amount12 == 3 || this.Amount12 == 4)
                    {
                        gradB = new PathGradientBrush(polyGonPoints);
                    }
                    else
                    {
                        gradB = new PathGradientBrush(Path);
                    }

                    // Each shape goes from white at its center to black along its outline.
                    gradB.CenterColor = Color.White;
                    gradB.SurroundColors = new Color[] { Color.Black };

                       
                    // Same center-based rotation as the linear case, applied before filling.
                    gfx.TranslateTransform(CenterX, CenterY);
                    gfx.RotateTransform((float)(this.Amount10 + 90.0));
                    gfx.TranslateTransform(-(float)CenterX, -(float)CenterY);

                    if (this.Amount12 == 1)
                    {
                        gfx.FillEllipse(gradB, polyGon);
                    }
                    
                    // The triangle and star fill their bounding box, and the path brush supplies
                    // the shape within it.
                    if (this.Amount12 == 2 || this.Amount12 == 3 || this.Amount12 == 4)
                    {
                        gfx.FillRectangle(gradB, polyGon);
                    }
                }
                // Disposing the RenderArgs releases its Graphics; the gradient surface stays alive
                // for Render.
                gradientArgs.Dispose();
            }
        }
        
        protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
        {
            props[ControlInfoPropertyNames.WindowTitle].Value = "Lightning by Plugin Author";
          
            base.OnCustomizeConfigUIWindowProperties(props);
        }

        /// <summary>
        /// An empty batch returns at once, so rois[startIndex] is never read when there is nothing
        /// to render.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            if (length == 0)
            {
                return;
            }
            RandomNumber = GetRandomNumberGenerator(rois, startIndex);
            for (int i = startIndex; i < startIndex + length; i++)
            {
                this.Render(base.DstArgs.Surface, base.SrcArgs.Surface, rois[i]);
            }
        }

        /// <summary>
        /// The shift operators bind tighter than XOR, so this combines instanceSeed, randomSeed
        /// shifted by 16, the tile X shifted by 8, and the tile Y into one seed.
        /// </summary>
        private Random GetRandomNumberGenerator(Rectangle[] rois, int startIndex)
        {
            Rectangle rect = rois[startIndex];
            return new Random(instanceSeed ^ randomSeed << 16 ^ rect.X << 8 ^ rect.Y);
        }

        /// <summary>
        /// Processes one rectangle. It renders clouds into dst and then rewrites each pixel from
        /// that cloud value, unless only the gradient preview is wanted.
        /// </summary>
        private unsafe void Render(Surface dst, Surface src, Rectangle rect)
        {
            // The preview branch is taken only when Show Gradient is on and the premade gradient
            // is off; every other combination draws lightning.
            if (!((this.Amount14) && !(this.Amount16)))
            {
                // The shared CloudsEffect keeps its settings between SetRenderInfo and Render, so
                // both calls stay inside one lock when render calls overlap.
                lock (this.RendCloud)
                {
                    // Because the field is cleared just before the test, the clouds are configured
                    // and rendered again on every call.
                    this.cloudProps = null;
                    if (this.cloudProps == null)
                    {
                        this.cloudProps = this.RendCloud.CreatePropertyCollection();
                        PropertyBasedEffectConfigToken cloudtok = new PropertyBasedEffectConfigToken(this.cloudProps);
                        cloudtok.SetPropertyValue(PaintDotNet.Effects.CloudsEffect.PropertyNames.Power, this.Amount4);
                        cloudtok.SetPropertyValue(PaintDotNet.Effects.CloudsEffect.PropertyNames.Scale, this.Amount5);
                        cloudtok.SetPropertyValue(PaintDotNet.Effects.CloudsEffect.PropertyNames.Seed, (int)this.Amount7);
                        // The clouds are written into dst for this rectangle only; the loop below
                        // reads them back through dstPtr.
                        this.RendCloud.SetRenderInfo(cloudtok, new RenderArgs(dst), new RenderArgs(src));
                        this.RendCloud.Render(new Rectangle[] { rect }, 0, 1);
                    }
                }
                // The two pointers walk each row in step, starting at the rectangle's left edge;
                // both are advanced at the end of each pixel.
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    ColorBgra* srcPtr = src.GetPointAddressUnchecked(rect.Left, y);
                    ColorBgra* dstPtr = dst.GetPointAddressUnchecked(rect.Left, y);
                    for (int x = rect.Left; x < rect.Right; x++)
                    {
                        ColorBgra color = *srcPtr;

                        if (!this.Amount16)
                        {
                            // The difference between cloud and gradient is small where they match;
                            // after the inversion below, those places become the brightest.
                            color = this.differenceOp.Apply(*dstPtr, this.gradient[x, y]);
                        }
                        else
                        {
                            color = this.differenceOp.Apply(*dstPtr, *srcPtr);
                        }
                        color = this.invertOp.Apply(color);

                        // Only values near 255 survive the curve. With Amount1 = -3: divisor 14,
                        // and 255/14 = 18 in integer math; R = 250 gives (250-238-3)*18 = 162; R =
                        // 241 or less clamps to 0.
                        color.R = (byte)((byte)Int32Util.ClampToByte((color.R - 238 + Amount1) * (255 / (17 + Amount1))));
                        color.G = (byte)((byte)Int32Util.ClampToByte((color.G - 242 + Amount2) * (255 / (13 + Amount2))));
                        color.B = (byte)((byte)Int32Util.ClampToByte((color.B - 232 + Amount3) * (255 / (23 + Amount3))));

                        // For the transparent and original-image backgrounds, alpha follows
                        // brightness. For example, R=162, G=247, B=253 at 50% gives
                        // (162+247+84)*50/100 = 246.
                        if (this.Amount8 == 1 || this.Amount8 == 2)
                        {
                            color.A = (byte)Int32Util.ClampToByte((color.R + color.G + (color.B / 3)) * Amount9 / 100);
                        }

                        // Desaturation happens after alpha, so alpha is computed from the tinted
                        // channels.
                        if (this.Amount6) // mono
                        {
                            color = this.desaturateOp.Apply(color);
                        }
                        // For the original-image background, the lightning is composited over the
                        // source pixel using its own alpha.
                        if (this.Amount8 == 2)
                        {
                            color = this.normalOp.Apply(src[x, y], color);
                        }
                        *dstPtr = color;
                        srcPtr++;
                        dstPtr++;
                    }
                }
            }
            else
            {
                // Preview branch: it shows the gradient surface as drawn, placing it over the
                // source when the original-image background is chosen.
                for (int y = rect.Top; y < rect.Bottom; y++)
                {
                    for (int x = rect.Left; x < rect.Right; x++)
                    {

                        if (this.Amount8 == 2)
                        {
                            dst[x, y] = this.normalOp.Apply(src[x, y], this.gradient[x, y]);
                        }
                        else
                        {
                            dst[x, y] = this.gradient[x, y];
                        }
                    }
                }
            }
        }
    }
}
