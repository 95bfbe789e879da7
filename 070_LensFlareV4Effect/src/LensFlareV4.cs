/*
 * Draws a lens flare over the selection by adding the colours of a set of flare circles onto each
 * source pixel. Settings for sun position, angle, intensity and flare type are declared in
 * OnCreatePropertyCollection, shown in OnCreateConfigUI and copied into fields by OnSetRenderInfo
 * before any rendering. OnRender hands each rectangle to Render, which picks one of two circle
 * layouts from the type setting and builds it through a SetUpForFlare method. For every pixel,
 * each circle that covers it adds an interpolated colour to the source channels, and the sums are
 * clamped to 0..255.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace LensFlareV4Effect
{
  public class PluginSupportInfo
    : IPluginSupportInfo
  {
    public string Author
    {
        get
        {
            return "Alex Morgan";
        }
    }
    public string Copyright
    {
      get
      {
        // Indexing [0] throws if the assembly carries no AssemblyCopyrightAttribute, so the
        // attribute must stay in the assembly info.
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

  [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "LensFlareV4")]
  public class LensFlareV4EffectPlugin
      : PropertyBasedEffect
  {
    /// <summary>
    /// Property keys in the order the dialog shows them: sun position pair, flare angle in degrees,
    /// intensity, and flare type.
    /// </summary>
    public enum PropertyNames
    {
        Amount1 = 0,
        Amount2,
        Amount3,
        Amount4,
    }
    /// <summary>
    /// One flare element: a disc, or a ring when sizeStop is above zero, centred at position and
    /// shaded from colorStart at its centre toward colorEnd at its rim.
    /// </summary>
    public class LensCircle
    {
        public double distance;
        public double size;
        public double sizeStop;
        public double sizeSquared;
        public Vector position;
        public ColorBgra colorStart;
        public ColorBgra colorEnd;
        
        /// <summary>
        /// Scales the fractional size, stop and distance arguments by screenSize in pixels and
        /// places the circle along the flare axis from the flare centre.
        /// </summary>
        public void setPositionAndSize(Vector centerOfFlare, double screenSize, double angleOfFlare,double sizeOfCircleStart, double sizeOfCircleStop, double distanceOfCircle)
        {
            this.distance = (distanceOfCircle * screenSize);
            this.size = (sizeOfCircleStart * screenSize);
            this.sizeStop = (sizeOfCircleStop * screenSize);
            // Kept so Render can reject pixels outside the circle with LengthSquared, without a
            // square root.
            this.sizeSquared = (this.size * this.size);
            this.position = new Vector();

            // Sin drives X and Cos drives Y, so an angle of 0 puts the circles straight below the
            // centre, since image Y grows downward, and 90 degrees puts them to its right.
            // Example: centre (400, 300), distance 0.30 and screenSize 800 give 240 px, so at
            // angle 0 the position is (400, 540).
            this.position.X = (centerOfFlare.X + Math.Sin(angleOfFlare) * this.distance);
            this.position.Y = (centerOfFlare.Y + Math.Cos(angleOfFlare) * this.distance);
        }
    }
    public static string StaticName
    {
        get
        {
            return "Lens Flare (Alex Morgan)";
        }
    }

    public static System.Drawing.Image StaticIcon
    {
        get
        {
            // Loads the icon as an embedded resource that is resolved relative to this type's
            // namespace, so the PNG must be embedded under that name.
            return new Bitmap(typeof(LensFlareV4EffectPlugin), "LensFlareIcon.png");
        }
    }
    public enum Amount4Options
    {
        Amount4Option1 = 0,
        Amount4Option2,
    }
    /// <summary>
    /// These fields hold the current settings. OnSetRenderInfo overwrites them from the token
    /// before each render, so the initializers only mirror the property defaults.
    /// </summary>
    private Pair<double, double> Amount1 = Pair.Create<double, double>(0.0, 0.0);
    private double Amount2 = 45;
    private double Amount3 = 0.3;
    /// <summary>
    /// 0 selects the standard layout and any other value selects the blue one. The value is cast
    /// from the Amount4Options choice.
    /// </summary>
    private byte Amount4;

    public LensFlareV4EffectPlugin()
        : base( StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
    {
    }

    protected override PropertyCollection OnCreatePropertyCollection()
    {
        List<Property> props = new List<Property>();
        // The sun position is a pair limited to -1..1 on each axis, where (0, 0) is the centre of
        // the selection.
        props.Add(new DoubleVectorProperty(PropertyNames.Amount1, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
        props.Add(new DoubleProperty(PropertyNames.Amount2, 45, -180, 180));
        props.Add(new DoubleProperty(PropertyNames.Amount3, 0.30, 0, 1.0));
        // Builds the type drop-down from the Amount4Options values. Render branches only on
        // whether the value is zero, so any option added later would draw the blue layout.
        props.Add(StaticListChoiceProperty.CreateForEnum<Amount4Options>(PropertyNames.Amount4, Amount4Options.Amount4Option1, false));
        return new PropertyCollection(props);
    }

    /// <summary>
    /// Labels the controls and fine-tunes slider steps. The position picker is drawn over the
    /// current image so the sun can be placed visually.
    /// </summary>
    protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
    {
        ControlInfo configUI = CreateDefaultConfigUI(props);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Position of sun");
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
        Surface surf = this.EnvironmentParameters.SourceSurface;
        // The aliased bitmap wraps the source surface's pixels and is used only as a preview
        // underlay for the position control.
        Bitmap bmp = surf.CreateAliasedBitmap();
        ImageResource ir = ImageResource.FromImage(bmp);
        configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.StaticImageUnderlay, ir);
        configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Angle of flare");
        // Shows the angle setting as a dial. The value stays in degrees and Render converts it to
        // radians.
        configUI.SetPropertyControlType(PropertyNames.Amount2, PropertyControlType.AngleChooser);
        configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Intensity");
        configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderLargeChange, 0.25);
        configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.SliderSmallChange, 0.05);
        configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.UpDownIncrement, 0.01);
        configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, "Type");
        PropertyControlInfo amount4Prop = configUI.FindControlForPropertyName(PropertyNames.Amount4);
        amount4Prop.SetValueDisplayName(Amount4Options.Amount4Option1, "Standard");
        amount4Prop.SetValueDisplayName(Amount4Options.Amount4Option2, "Blue");

        return configUI;
    }

    /// <summary>
    /// Copies the token's values into the fields before calling the base class. Render reads only
    /// these fields, so this must run before OnRender.
    /// </summary>
    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
    {
        Amount1 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount1).Value;
        this.Amount2 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount2).Value;
        this.Amount3 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount3).Value;
        // The choice value is boxed as the enum, so it is unboxed to int first and then narrowed
        // to byte.
        this.Amount4 = (byte)(int)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount4).Value;
        base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props)
    {
      // Change the effect's window title
      props[ControlInfoPropertyNames.WindowTitle].Value = "Lens Flare (Alex Morgan)";
        base.OnCustomizeConfigUIWindowProperties(props);
    }

    /// <summary>
    /// Renders rois[startIndex] through rois[startIndex + length - 1] one rectangle at a time. Each
    /// call rebuilds the circle layout, so rectangles can be rendered independently.
    /// </summary>
    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
    {
      if (length == 0)
      {
          return;
      }

      for (int i = startIndex; i < startIndex + length; ++i)
      {
          Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
      }
    }

    /// <summary>
    /// Builds the 12-circle standard layout. Three discs sit at the sun and scale with intensity,
    /// and the rest lie along the flare axis at fixed fractions of size. All slots are filled,
    /// including 8 out of order, because Render walks every entry.
    /// </summary>
    public LensCircle[] SetUpForFlare1(double width, double height, double angleOfFlare, double size,double intensity)
    {
        LensCircle[] circles = new LensCircle[12];

        // Amount1 lies in -1..1 and maps across the selection, offset by its left and top.
        // Example: (0.5, 0.5) on an 800x600 selection at the origin gives (600, 450).
        Rectangle selection = this.EnvironmentParameters.GetSelection(this.EnvironmentParameters.SourceSurface.Bounds).GetBoundsInt();
        Vector position = new Vector(selection.Left + (Amount1.First + 1.0) * width / 2.0, selection.Top + (Amount1.Second + 1.0) * height / 2.0);

        circles[0] = new LensCircle();
        // Distance 0 keeps this disc at the sun. With size 800 and intensity 0.3 its radius is 0.5
        // * 0.3 * 800 = 120 px.
        circles[0].setPositionAndSize(position, size, angleOfFlare, 0.5 * intensity, 0.0, 0.0);
        circles[0].colorStart = ColorBgra.FromBgra(96, 128, 255, 255);
        circles[0].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[8] = new LensCircle();
        circles[8].setPositionAndSize(position, size, angleOfFlare, 1.1 * intensity, 0.0, 0.0);
        circles[8].colorStart = ColorBgra.FromBgra(126, 140, 168, 255);
        circles[8].colorEnd = ColorBgra.FromBgra(0, 0, 0, 230);

        circles[1] = new LensCircle();
        circles[1].setPositionAndSize(position, size, angleOfFlare, 0.07 * intensity, 0.0, 0.0);
        circles[1].colorStart = ColorBgra.FromBgra(64, 64, 0, 255);
        circles[1].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[2] = new LensCircle();
        // This circle and the ones after it ignore intensity. A positive distance places a circle
        // along the angle and a negative one places it on the opposite side of the sun.
        circles[2].setPositionAndSize(position, size, angleOfFlare, 0.1, 0.0, 0.30);
        circles[2].colorStart = ColorBgra.FromBgra(10, 0, 0, 255);
        circles[2].colorEnd = ColorBgra.FromBgra(54, 12, 12, 220);

        circles[3] = new LensCircle();
        circles[3].setPositionAndSize(position, size, angleOfFlare, 0.04, 0.0, -0.23);
        circles[3].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
        circles[3].colorEnd = ColorBgra.FromBgra(128, 0, 0, 220);

        circles[4] = new LensCircle();
        // A non-zero stop makes a ring. With size 800, pixels from 0.04 * 800 = 32 px to just
        // under 0.07 * 800 = 56 px from its centre are coloured.
        circles[4].setPositionAndSize(position, size, angleOfFlare, 0.07, 0.04, 0.40);
        circles[4].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
        circles[4].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[5] = new LensCircle();
        circles[5].setPositionAndSize(position, size, angleOfFlare, 0.03, 0.00, 0.61);
        circles[5].colorStart = ColorBgra.FromBgra(0, 10, 20, 255);
        circles[5].colorEnd = ColorBgra.FromBgra(0, 15, 30, 220);

        circles[6] = new LensCircle();
        circles[6].setPositionAndSize(position, size, angleOfFlare, 0.07, 0.0, 0.70);
        circles[6].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
        circles[6].colorEnd = ColorBgra.FromBgra(0, 22, 40, 220);

        circles[7] = new LensCircle();
        circles[7].setPositionAndSize(position, size, angleOfFlare, 0.15, 0.0, 0.92);
        circles[7].colorStart = ColorBgra.FromBgra(10, 0, 0, 255);
        circles[7].colorEnd = ColorBgra.FromBgra(64, 20, 0, 220);

        circles[9] = new LensCircle();
        circles[9].setPositionAndSize(position, size, angleOfFlare, 0.087, 0.07, -0.64);
        circles[9].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
        circles[9].colorEnd = ColorBgra.FromBgra(20, 0, 0, 220);

        circles[10] = new LensCircle();
        circles[10].setPositionAndSize(position, size, angleOfFlare, 0.1, 0.0, -0.94);
        circles[10].colorStart = ColorBgra.FromBgra(10, 0, 0, 155);
        circles[10].colorEnd = ColorBgra.FromBgra(30, 22, 20, 220);

        circles[11] = new LensCircle();
        circles[11].setPositionAndSize(position, size, angleOfFlare, 0.2, 0.0, -0.8);
        circles[11].colorStart = ColorBgra.FromBgra(60, 0, 0, 255);
        circles[11].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);
        return circles;
    }

    /// <summary>
    /// Builds the 10-circle blue layout the same way as SetUpForFlare1. Here the first three discs
    /// at the sun scale with intensity and the rest use fixed fractions.
    /// </summary>
    public LensCircle[] SetUpForFlareBlue(double width, double height, double angleOfFlare, double size, double intensity)
    {
        LensCircle[] circles = new LensCircle[10];

        Rectangle selection = this.EnvironmentParameters.GetSelection(this.EnvironmentParameters.SourceSurface.Bounds).GetBoundsInt();
        // Maps the sun position across the selection the same way as SetUpForFlare1.
        Vector position = new Vector(selection.Left + (Amount1.First + 1.0) * width / 2.0, selection.Top + (Amount1.Second + 1.0) * height / 2.0);

        circles[0] = new LensCircle();
        circles[0].setPositionAndSize(position, size, angleOfFlare, 0.3 * intensity, 0.0, 0.0);
        circles[0].colorStart = ColorBgra.FromBgra(255, 255, 255, 255);
        circles[0].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[1] = new LensCircle();
        circles[1].setPositionAndSize(position, size, angleOfFlare, 0.5 * intensity, 0.0, 0.0);
        circles[1].colorStart = ColorBgra.FromBgra(128, 128, 128, 255);
        circles[1].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[2] = new LensCircle();
        circles[2].setPositionAndSize(position, size, angleOfFlare, 0.97 * intensity, 0.0, 0.0);
        circles[2].colorStart = ColorBgra.FromBgra(255, 0, 0, 255);
        circles[2].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[3] = new LensCircle();
        circles[3].setPositionAndSize(position, size, angleOfFlare, 0.1, 0.0, 0.5);
        circles[3].colorStart = ColorBgra.FromBgra(32, 0, 0, 255);
        circles[3].colorEnd = ColorBgra.FromBgra(94, 30, 0, 220);

        circles[4] = new LensCircle();
        circles[4].setPositionAndSize(position, size, angleOfFlare, 0.04, 0.0, -0.43);
        circles[4].colorStart = ColorBgra.FromBgra(64, 0, 0, 255);
        circles[4].colorEnd = ColorBgra.FromBgra(128, 0, 0, 220);


        circles[5] = new LensCircle();
        circles[5].setPositionAndSize(position, size, angleOfFlare, 0.07, 0.04, 0.40);
        circles[5].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
        circles[5].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[6] = new LensCircle();
        circles[6].setPositionAndSize(position, size, angleOfFlare, 0.03, 0.0, 0.59);
        circles[6].colorStart = ColorBgra.FromBgra(24, 16, 36, 255);
        circles[6].colorEnd = ColorBgra.FromBgra(0, 0, 20, 220);

        circles[7] = new LensCircle();
        circles[7].setPositionAndSize(position, size, angleOfFlare, 0.08, 0.04, 0.81);
        circles[7].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
        circles[7].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);

        circles[8] = new LensCircle();
        circles[8].setPositionAndSize(position, size, angleOfFlare, 0.16, 0.0, 0.93);
        circles[8].colorStart = ColorBgra.FromBgra(0, 0, 0, 255);
        circles[8].colorEnd = ColorBgra.FromBgra(32, 0, 0, 220);

        circles[9] = new LensCircle();
        circles[9].setPositionAndSize(position, size, angleOfFlare, 0.065, 0.04, -0.51);
        circles[9].colorStart = ColorBgra.FromBgra(124, 26, 36, 255);
        circles[9].colorEnd = ColorBgra.FromBgra(0, 0, 0, 220);
        return circles;
    }

    /// <summary>
    /// Writes rect into dst. Each pixel is the source pixel plus the sum of every covering circle's
    /// colour, clamped per channel.
    /// </summary>
    private void Render(Surface dst, Surface src, Rectangle rect)
    {
        Rectangle selection = this.EnvironmentParameters.GetSelection(src.Bounds).GetBoundsInt();

        // Both the sun's position and every circle size and distance scale with the selection's
        // dimensions, so the flare keeps its proportions on any selection size.
        double width = (double)(selection.Right - selection.Left);
        double height = (double)(selection.Bottom - selection.Top);

        // Converts the angle from degrees to radians for Math.Sin and Math.Cos.
        double angleOfFlare = Amount2 * 3.1415926 / 180.0;
        // Circle sizes and distances scale with the selection's width only, so circles stay round
        // whatever the aspect ratio.
        double flareSize = width;

        LensCircle[] circles;

        if (this.Amount4 == 0)
        {
            circles = SetUpForFlare1(width, height, angleOfFlare, flareSize, this.Amount3);
        }
        else
        {
            circles = SetUpForFlareBlue(width, height, angleOfFlare, flareSize, this.Amount3);
        }

        Vector direction = new Vector();
        ColorBgra outputPixel;
        // Holds the channel sums as doubles so they can go past 255 before the single clamp at the
        // end.
        double[] outputColour = { 0, 0, 0, 0 };

        for (int y = rect.Top; y < rect.Bottom; ++y)
        {
            for (int x = rect.Left; x < rect.Right; ++x)
            {
                // Starts from the source pixel, alpha included, so the circles brighten the
                // existing image instead of replacing it.
                outputPixel = src[x, y];
                outputColour[0] = outputPixel.R;
                outputColour[1] = outputPixel.G;
                outputColour[2] = outputPixel.B;
                outputColour[3] = outputPixel.A;

                for (int i = 0; i < circles.Length; ++i)
                {
                    LensCircle current = circles[i];

                    direction.X = (x - current.position.X);
                    direction.Y = (y - current.position.Y);

                    // A pixel counts only when it is strictly inside the radius and at least
                    // sizeStop from the centre. For discs sizeStop is 0, so every inner pixel
                    // qualifies.
                    if ((direction.LengthSquared < current.sizeSquared) && direction.Length >= current.sizeStop)
                    {
                        // The ratio lies in [sizeStop/size, 1), which gives the fraction between
                        // colorStart and colorEnd. Example: 60 px from a 120 px circle gives 0.5.
                        double newAmount = direction.Length / current.size;

                        outputPixel = interpolateColour(current.colorStart, current.colorEnd, (float)newAmount);
                        // Additive blending adds the colours in any order, so the order of the
                        // array does not change the result.
                        outputColour[0] = outputColour[0] + outputPixel.R;
                        outputColour[1] = outputColour[1] + outputPixel.G;
                        outputColour[2] = outputColour[2] + outputPixel.B;
                        outputColour[3] = outputColour[3] + outputPixel.A;


                    }
                }

                // Clamps only after every circle has been added, so overlapping circles saturate
                // at 255 instead of wrapping around when cast to byte.
                for (int index = 0; index < 4; ++index)
                {
                    if (outputColour[index] > 255.0)
                    {
                        outputColour[index] = 255.0;
                    }
                    else if (outputColour[index] < 0.0)
                    {
                        outputColour[index] = 0.0;
                    }
                }

                outputPixel.R = (byte)outputColour[0];
                outputPixel.G = (byte)outputColour[1];
                outputPixel.B = (byte)outputColour[2];
                outputPixel.A = (byte)outputColour[3];

                dst[x, y] = outputPixel;
            }
        }
    }

    private void DrawSphere(Surface dst, Surface src, Rectangle rect)
    {
    }

    /// <summary>
    /// Interpolates each channel on its own with the same fraction, alpha included.
    /// </summary>
    private ColorBgra interpolateColour(ColorBgra start,ColorBgra end,float alpha) 
    { 
        ColorBgra outputColour = ColorBgra.Black;

        outputColour.R = interpolateValueByteOutput(start.R,end.R,alpha);
        outputColour.G = interpolateValueByteOutput(start.G, end.G, alpha);
        outputColour.B = interpolateValueByteOutput(start.B, end.B, alpha);
        outputColour.A = interpolateValueByteOutput(start.A, end.A, alpha);

        return outputColour;
    }

    /// <summary>
    /// Linear interpolation that is clamped to 0..255 and truncated. Example: start 96, end 0,
    /// alpha 0.5 gives 96 + (0 - 96) * 0.5 = 48.
    /// </summary>
    byte interpolateValueByteOutput(float start, float end,float alpha) 
    { 
        float currentValue = ((end-start) * alpha) + start;
      
        if (currentValue > 255f)
        {
            currentValue = 255f;
        }
        else if (currentValue < 0f)
        {
            currentValue = 0f;
        }
        // The cast truncates toward zero, so 47.9 becomes 47.
        byte outputValue = (byte)currentValue;
        return outputValue;
    }

  }
}
