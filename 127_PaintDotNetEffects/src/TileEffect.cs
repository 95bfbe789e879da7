/*
 * Draws a closed, star-like outline made of cubic Bézier curves on top of the image, centred on
 * the selection's bounding box, using the primary colour and brush width. The property collection
 * and config UI define nine settings, with labels in French or English depending on the UI
 * culture. OnSetRenderInfo copies each setting into instance fields and then calls RenderRI, which
 * copies the source pixels into the destination over the selection bounds and draws the curves
 * onto the destination Graphics. OnRender does nothing. A seed kept in randgen persists between
 * renders, so random radius offsets stay the same until the Reseed value changes.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using PaintDotNet.Rendering;
using Splashes;

namespace PaintDotNet.Effects
{
  public sealed class TileEffect
  : PropertyBasedEffect
  {
    /// <summary>
    /// English name of the current UI culture, read once when the type is initialised. StaticName
    /// and OnCreateConfigUI use French text only when it equals "French" exactly.
    /// </summary>
    public static string CICC    = CultureInfo.CurrentUICulture.EnglishName;
    public static string StaticName
    {
      get{
        if (CICC == "French")
          return "Eclaboussures";
        else
          return "Splashes";
      }
    }

    public static Bitmap StaticImage
    {
      get{
        return Splashes.Resource.Splashes;
      }
    }
    public static string StaticSubMenuName
    {
      get {
        return SubmenuNames.Render;
      }
    }    

    public TileEffect()
    : base(TileEffect.StaticName,TileEffect.StaticImage, TileEffect.StaticSubMenuName, EffectFlags.Configurable)
    {
    }

    public enum PropertyNames
    {
      Vertex, ExtRadius , IntRadius, RndRadius, ExtRot, IntRot, AAlias, RndAng, Reseed
    }

    protected override PropertyCollection OnCreatePropertyCollection()
    {
      List<Property> props = new List<Property>();

      // Vertex n gives 2n curve segments: the default 5 draws 10 arcs that alternate between R1
      // and R2.
      props.Add(new Int32Property(PropertyNames.Vertex, 5, 1, 200));
      props.Add(new DoubleProperty(PropertyNames.ExtRadius, 200, 1, 1000));

      props.Add(new DoubleProperty(PropertyNames.IntRadius, 100, 1, 1000));
      props.Add(new DoubleProperty(PropertyNames.RndRadius, 0, 0, 1000));
      // Rotations are in degrees here. OnSetRenderInfo negates both, but only ExtRot is converted
      // to radians there.
      props.Add(new DoubleProperty(PropertyNames.ExtRot, 0, -180, 180));
      props.Add(new DoubleProperty(PropertyNames.IntRot, 0, -180, 180));
      props.Add(new BooleanProperty(PropertyNames.AAlias, true));
      props.Add(new BooleanProperty(PropertyNames.RndAng, false));

      // The value itself has no meaning beyond being different. RenderRI picks a new random seed
      // whenever it differs from the last value seen.
      props.Add(new Int32Property(PropertyNames.Reseed, 0, 0, 255));

      return new PropertyCollection(props);
    }

    protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
    {
      ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);
      configUI.SetPropertyControlType(PropertyNames.Reseed, PropertyControlType.IncrementButton);
      if (CICC == "French")
      {
        configUI.SetPropertyControlValue(PropertyNames.Vertex, ControlInfoPropertyNames.DisplayName, "Nombre de pointes (n)");
        configUI.SetPropertyControlValue(PropertyNames.ExtRadius, ControlInfoPropertyNames.DisplayName, "Rayon Externe (R1)");
        configUI.SetPropertyControlValue(PropertyNames.IntRadius, ControlInfoPropertyNames.DisplayName, "Rayon Interne (R2)");
        configUI.SetPropertyControlValue(PropertyNames.RndRadius, ControlInfoPropertyNames.DisplayName, "+ rayon aléatoire");
        configUI.SetPropertyControlValue(PropertyNames.ExtRot, ControlInfoPropertyNames.DisplayName, "Rotation de la courbe (a)");
        configUI.SetPropertyControlValue(PropertyNames.IntRot, ControlInfoPropertyNames.DisplayName, "Rotation Globale (b)");

        configUI.SetPropertyControlValue(PropertyNames.AAlias, ControlInfoPropertyNames.DisplayName, "Options:");
        configUI.SetPropertyControlValue(PropertyNames.AAlias, ControlInfoPropertyNames.Description, "Antialiasing");
        configUI.SetPropertyControlValue(PropertyNames.RndAng, ControlInfoPropertyNames.Description , "Modifier aléatoirement l'angle de pointe");
        configUI.SetPropertyControlValue(PropertyNames.Reseed, ControlInfoPropertyNames.ButtonText , "Regénérer");
      }
      else
      {
        configUI.SetPropertyControlValue(PropertyNames.Vertex, ControlInfoPropertyNames.DisplayName, "Vertex (n)");
        configUI.SetPropertyControlValue(PropertyNames.ExtRadius, ControlInfoPropertyNames.DisplayName, "External Radius (R1)");
        configUI.SetPropertyControlValue(PropertyNames.IntRadius, ControlInfoPropertyNames.DisplayName, "Internal Radius (R2)");
        configUI.SetPropertyControlValue(PropertyNames.RndRadius, ControlInfoPropertyNames.DisplayName, "+ random Radius");
        configUI.SetPropertyControlValue(PropertyNames.ExtRot, ControlInfoPropertyNames.DisplayName, "Curves Rotation (a)");
        configUI.SetPropertyControlValue(PropertyNames.IntRot, ControlInfoPropertyNames.DisplayName, "Global Rotation (b)");

        configUI.SetPropertyControlValue(PropertyNames.AAlias, ControlInfoPropertyNames.DisplayName, "Options:");
        configUI.SetPropertyControlValue(PropertyNames.AAlias, ControlInfoPropertyNames.Description, "Anti-Aliasing");
        configUI.SetPropertyControlValue(PropertyNames.RndAng, ControlInfoPropertyNames.Description , "Apply random to the vertex angle");
        configUI.SetPropertyControlValue(PropertyNames.Reseed, ControlInfoPropertyNames.ButtonText , "Reseed");
      }

      configUI.SetPropertyControlValue(PropertyNames.Vertex, ControlInfoPropertyNames.ShowValueDisplay, true);
      configUI.SetPropertyControlValue(PropertyNames.ExtRadius, ControlInfoPropertyNames.ShowValueDisplay, true);
      configUI.SetPropertyControlValue(PropertyNames.IntRadius, ControlInfoPropertyNames.ShowValueDisplay, true);
      configUI.SetPropertyControlValue(PropertyNames.RndRadius, ControlInfoPropertyNames.ShowValueDisplay, true);
      configUI.SetPropertyControlType(PropertyNames.ExtRot, PropertyControlType.AngleChooser);
      configUI.SetPropertyControlType(PropertyNames.IntRot, PropertyControlType.AngleChooser);
      // Empty display names leave the checkbox and the button labelled only by their description
      // or button text.
      configUI.SetPropertyControlValue(PropertyNames.RndAng, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Reseed, ControlInfoPropertyNames.DisplayName, string.Empty);

      return configUI;
    }

    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
    {
     
      vertex = newToken.GetProperty<Int32Property>(PropertyNames.Vertex).Value;
      extrad = newToken.GetProperty<DoubleProperty>(PropertyNames.ExtRadius).Value;
      // ExtRot is negated and converted to radians, so 90° becomes -π/2. IntRot stays in degrees
      // and RenderRI converts it.
      extrot = -newToken.GetProperty<DoubleProperty>(PropertyNames.ExtRot).Value * Math.PI / 180d;
      intrad = newToken.GetProperty<DoubleProperty>(PropertyNames.IntRadius).Value;
      rndrad = newToken.GetProperty<DoubleProperty>(PropertyNames.RndRadius).Value;
      introt = -newToken.GetProperty<DoubleProperty>(PropertyNames.IntRot).Value;
      aalias = newToken.GetProperty<BooleanProperty>(PropertyNames.AAlias).Value;
      rndang = newToken.GetProperty<BooleanProperty>(PropertyNames.RndAng).Value;

      reseed = (byte)newToken.GetProperty<Int32Property>(PropertyNames.Reseed).Value;
      // Clearing Init makes RenderRI rebuild RandTable for the current vertex count. With an
      // unchanged randgen, the rebuilt values repeat the previous ones.
      Init = false;
      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
      // All drawing happens here, once per settings change, over the bounding rectangle of the
      // selection, rather than per region in OnRender.
      Rectangle rect = this.EnvironmentParameters.GetSelection(this.SrcArgs.Surface.Bounds).GetBoundsInt();
      RenderRI(this.DstArgs.Surface, this.SrcArgs.Surface, rect);
    }

    /// <summary>
    /// Left empty because OnSetRenderInfo has already produced the whole result.
    /// </summary>
    protected override void OnRender(Rectangle[] rois, int startIndex, int length)
    {
    }
    public static Random randinit = new Random();
    [ThreadStatic]
    private static Random rand = new Random();
    /// <summary>
    /// Seed for RandTable, where zero means none has been chosen yet. It is kept across renders so
    /// the random offsets stay stable.
    /// </summary>
    private int randgen;
    double [] RandTable;

    private int vertex;
    private double extrad = 0;
    private double extrot = 0;
    private double intrad = 0;
    private double introt = 0;
    private double rndrad = 0;
    private bool aalias;
    private bool rndang;
    private bool Init;
    byte reseed = 0;
    /// <summary>
    /// Reseed value seen when randgen was last chosen.
    /// </summary>
    byte reseed2 =0;

    private void RenderRI(Surface dst, Surface src, Rectangle rect)
    { 
      // Copies the source into the destination over the selection bounds, so the curves are drawn
      // over the original image rather than over whatever the destination held.
      for (int y = rect.Top; y < rect.Bottom; y++)
      {
        for (int x = rect.Left; x < rect.Right; x++)
        {
          this.DstArgs.Surface[x, y] = this.SrcArgs.Surface[x, y];
        }
      }
      int NVertex = vertex;
      double AlphaRotation = extrot;
      double GlobalRotation = introt; 
      double R1 = extrad;
      double R2 = intrad;
      Random local = new Random();
      // A new seed is taken on the first render and whenever the Reseed button has changed its
      // value. It is drawn below a bound that mixes the thread's hash with the current tick count.
      if (randgen == 0 || reseed2 != reseed)
      {
        randgen = local.Next(1+ Math.Abs(System.Threading.Thread.CurrentThread.GetHashCode() ^ (int) System.DateTime.Now.Ticks));
        reseed2 = reseed;
      }

      if (rndrad > 0 && !Init)
      {
        local = new Random(randgen);
        // One random value per point, 2n of them. Entry 2n repeats entry 0 so the last segment
        // ends exactly where the first began, closing the shape; entry 2n+1 is not filled.
        RandTable = new double[2*NVertex+2];
        for (int pr = 0; pr < 2 * NVertex; pr++)
          RandTable[pr] = local.NextDouble();
        RandTable[2*NVertex] = RandTable[0];
        Init = true;
      }

      // custom rendering code goes here
      Rectangle bb = this.EnvironmentParameters.GetSelection(this.SrcArgs.Bounds).GetBoundsInt();
      // Uses integer division on the width: Left 10 and Right 21 give 11/2 = 5, so the centre is
      // 15.
      double XCentre = (bb.Right - bb.Left) / 2 + bb.Left;
      double YCentre = (bb.Bottom - bb.Top) / 2 + bb.Top;

      ColorBgra crimson = this.EnvironmentParameters.PrimaryColor;
      float penWidth = (float)this.EnvironmentParameters.BrushWidth;
      // The stroke takes the host's primary colour and brush width, and round caps soften the
      // joins between segments.
      Pen pen = new Pen(Color.FromArgb(crimson.A, crimson.R, crimson.G, crimson.B), penWidth);
      pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
      pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
      int k;
      float RVertexAngle, RCurvAngle, Angle;
      float x1, y1, x2, xa, ya, x3, y3, x4, y4;
      double R1U, RndR, RU;
      double xx1, yy1;
      xx1 = XCentre; yy1 = YCentre;

      // The destination Graphics is shared, so all drawing on it is serialised under this lock.
      lock (this.DstArgs.Graphics)
      {
        // Without anti-aliasing, pens of width 1 or less still get HighQuality smoothing, while
        // wider pens get none.
        if (aalias)
          this.DstArgs.Graphics.SmoothingMode =System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        else if (penWidth <= 1)
          this.DstArgs.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        else
          this.DstArgs.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
          
        // Step k = 0 only computes the starting point at radius R1 without drawing. Its end point
        // and mirrored control point are carried into the loop.
        k = 0;
        R1U = R1;
        RndR = 0;
        if (rndrad > 0)
          RndR = (2 * RandTable[0] - 1) * rndrad;
        RU = R1U + RndR;
        // Adjacent points are π/n apart, so 2n steps cover a full turn; for n = 5 each step is
        // 36°.
        RVertexAngle = (float)(Math.PI / NVertex);
        RCurvAngle = (float)(Math.PI * GlobalRotation / 180);
        Angle = (float)(k * RVertexAngle + RCurvAngle);
        if (rndang)
          Angle += (float)RndR;
        x1 = (float)(xx1 + RU * Math.Cos(Angle));
        y1 = (float)(yy1 + RU * Math.Sin(Angle));
        // The control point lies at twice the point's radius from the centre, in the point's
        // direction shifted by AlphaRotation·π/3.
        x2 = (float)(Angle - AlphaRotation * Math.PI / 3);
        xa = (float)(xx1 + 2 * RU * Math.Cos(x2));
        ya = (float)(yy1 + 2 * RU * Math.Sin(x2));
        x3 = x1;
        y3 = y1;
        // Mirror of the control point through the end point. It becomes the first control of the
        // next curve, so consecutive curves meet with the same tangent.
        x4 = 2 * x1 - xa;
        y4 = 2 * y1 - ya;
        for (k = 1; k <= 2 * NVertex; k++)
        {
          // Toggles the radius so odd k lie on R2 and even k on R1, and k = 2n lands back on R1 at
          // the start angle plus a full turn. If R1 equals R2, the radius stays constant.
          if (R1U == R1)
            R1U = R2;
          else
            R1U = R1;
          RndR = 0;
          if (rndrad > 0)
            RndR = (2 * RandTable[k] - 1) * rndrad;
          RU = R1U + RndR;
          Angle = (float)(k * RVertexAngle + RCurvAngle);
          if (rndang)
            Angle += (float)RndR;

          x1 = (float)(xx1 + RU * Math.Cos(Angle));
          y1 = (float)(yy1 + RU * Math.Sin(Angle));
          x2 = (float)(Angle - AlphaRotation * Math.PI / 3);
          xa = (float)(xx1 + 2 * RU * Math.Cos(x2));
          ya = (float)(yy1 + 2 * RU * Math.Sin(x2));
          // Each curve runs from the previous point, leaving along its mirrored control and
          // arriving through this point's own control.
          this.DstArgs.Graphics.DrawBezier(pen, x3, y3, x4, y4, xa, ya, x1, y1);
          x3 = (float)x1;
          y3 = (float)y1;
          x4 = (float)(2 * x1 - xa);
          y4 = (float)(2 * y1 - ya);
        }
      }
    }

  }
}
