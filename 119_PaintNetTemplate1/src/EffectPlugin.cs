/*
 * Copies the source image and then draws one of several shapes over it in the primary colour, each
 * built from many short line strokes. The config token carries the settings from the dialog; the
 * host clones it, and Render casts it back on every call. Render copies each of its rectangles
 * from source to destination, clips drawing to that rectangle, and picks a shape by the Combo
 * string. Some shapes are drawn inline; the others are passed to the paintnet helper along with
 * the token, the destination and the pen. Each shape moves a start point step by step and can add
 * random jitter to it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using PaintDotNet;
using PaintDotNet.Effects;

/*namespace - used by EffectConfigDialog.cs*/
namespace PaintNetTemplate1
{
    /// <summary>
    /// Holds every setting of the effect; the same numeric field means a coordinate, count, angle
    /// in degrees or pixel size depending on which shape Combo selects.
    /// </summary>
    public class EffectPluginConfigToken : EffectConfigToken
    {/*start public class*/
        private double x;
        private double y;
        private double fx;
        private double fy;
        private string variable;
        private bool antialiased;
        /// <summary>
        /// The shape key matched by the switch in Render; a value matching no case leaves only the
        /// copied source.
        /// </summary>
        private string combo;
        private int loop;
        /// <summary>
        /// Degree increment for the circular shapes and wing length for arrows; loops that add it
        /// never end unless it is positive.
        /// </summary>
        private int step;
        /// <summary>
        /// Stroke count for straight shapes (strokes run from 0 to Magna inclusive, so 100 gives
        /// 101) and radius in pixels for circular ones.
        /// </summary>
        private int magna;
        private int brushwidth;
        /// <summary>
        /// Jitter width in pixels: each coordinate moves by up to half of it in either direction,
        /// and 0 turns jitter off.
        /// </summary>
        private int rnd;
        private float angle;
        /// <summary>
        /// Wing spread in degrees for arrows, side or spoke count for polygon and radii, and the
        /// swing limit for zigzag.
        /// </summary>
        private int arrow;
        private bool invtext;
        /// <summary>
        /// Distance each stroke's end is offset from its start, so it sets the stroke length.
        /// </summary>
        private double precision;
        /// <summary>
        /// When set, stroke ends come from the unjittered point, so only stroke starts wander.
        /// </summary>
        private bool dirt;
        /// <summary>
        /// When set, strokes lie along the drawing direction; otherwise every stroke ends at start
        /// minus (Precis, Precis), which points up and to the left on screen.
        /// </summary>
        private bool flp;

        public bool Antialiased
        {
            get { return antialiased; }
            set { antialiased = value; }
        }
        public string Variable
        {
            get { return variable; }
            set { variable = value; }
        }
        public double X
        {
            get { return x; }
            set { x = value; }
        }
        public double Y
        {
            get { return y; }
            set { y = value; }
        }
        public double FX
        {
            get { return fx; }
            set { fx = value; }
        }
        public double FY
        {
            get { return fy; }
            set { fy = value; }
        }
        public string Combo
        {
            get { return combo; }
            set { combo = value; }
        }
        public int Loop
        {
            get { return loop; }
            set { loop = value; }
        }
        public int Step
        {
            get { return step; }
            set { step = value; }
        }
        public Int32 Magna
        {
            get { return magna; }
            set { magna = value; }
        }
        public Int32 Brushwidth
        {
            get { return brushwidth; }
            set { brushwidth = value; }
        }
        public Int32 Rnd
        {
            get { return rnd; }
            set { rnd = value; }
        }
        public float Angle
        {
            get { return angle; }
            set { angle = value; }
        }
        public Int32 Arrow
        {
            get { return arrow; }
            set { arrow = value; }
        }
        public Boolean Invtext
        {
            get { return invtext; }
            set { invtext = value; }
        }
        public double Precis
        {
            get { return precision; }
            set { precision = value; }
        }
	public Boolean Dirt
        {
            get { return dirt; }
            set { dirt = value; }
        }
	public Boolean Flp
        {
            get { return flp; }
            set { flp = value; }
        }

        /// <summary>
        /// With these defaults the effect draws a ray of 101 strokes from (200,200), heading 10
        /// degrees clockwise from straight up, with a one-pixel pen and no jitter.
        /// </summary>
        public EffectPluginConfigToken()
        {
	    Variable = "this message";
	    X = 200;
	    Y = 200;
	    Antialiased = true;
	    FX = 100;
	    FY = 100;
            Combo = "ray";
            Loop = 360;
            Step = 1;
	    Magna = 100;
	    Brushwidth = 1;
	    Rnd = 0;
	    Angle = 10;
	    Arrow = 160;
	    Invtext = false;
	    Precis = 1;
	    Dirt = false;
	    Flp = false;
        }

        /// <summary>
        /// Used by Clone, so a setting added to the class but not copied here falls back to its
        /// default value in every clone.
        /// </summary>
        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
        : base(copyMe)
        {
            Variable = copyMe.Variable;
            X = copyMe.X;
            Y = copyMe.Y;
            Antialiased = copyMe.Antialiased;
	    FX = copyMe.FX;
	    FY = copyMe.FY;
            Combo = copyMe.Combo;
            Loop = copyMe.Loop;
            Step = copyMe.Step;
	    Magna = copyMe.Magna;
	    Brushwidth = copyMe.Brushwidth;
	    Rnd = copyMe.Rnd;
            Angle = copyMe.Angle;
            Arrow = copyMe.Arrow;
            Invtext = copyMe.Invtext;
	    Precis = copyMe.Precis;
	    Dirt = copyMe.Dirt;
	    Flp = copyMe.Flp;
        }

        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
    /*end public classs EffectPluginConfigToken*/
/*PLUGIN MAIN BODY*/
    public class EffectPlugin : PaintDotNet.Effects.Effect
    {/*start public class EFFECTS PLUGIN*/
        public static string StaticName
        {
            get{return "eShape_belrania";}
        }
        public static Bitmap StaticIcon
        {
            get{
                // Loads the icon from an embedded resource of that name, looked up in the
                // namespace of EffectPlugin.
                return new Bitmap(typeof(EffectPlugin), "EffectPluginIcon.png");
            }
        }

        public static string StaticSubMenuName
        {
            get{return null;
            }
        }

        /// <summary>
        /// The final true tells the base class that the effect has a configuration dialog.
        /// </summary>
        public EffectPlugin()
            : base(StaticName, StaticIcon, StaticSubMenuName, true)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new EffectPluginConfigDialog();
        }
	/// <summary>
	/// Converts degrees to radians with a rounded factor; for example, 90 gives 1.5705 rather than
	/// 1.5708. fmangl divides by the same factor, so the two reverse each other.
	/// </summary>
	public double angl(double inang)
	{
		inang =  inang*.01745;
		return inang;
	}
	public double fmangl(double innang)
	{
		innang =  innang/.01745;
		return innang;
	}
        /// <summary>
        /// Handles the rectangles rois[startIndex] up to rois[startIndex+length-1]. Each one is
        /// copied and then the whole chosen shape is drawn again under that rectangle's clip, so
        /// together the calls build a single image.
        /// </summary>
        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {/*start rendering graphics*/
            EffectPluginConfigToken token = (EffectPluginConfigToken)parameters;
	    // A new drawing helper is made on each call; the random generator is reseeded the same way
	    // for every rectangle, so jittered strokes drawn here match where the slices meet.
	    var Sets = new PaintNetTemplate1.paintnet(); 

	    ColorBgra c2d = EnvironmentParameters.PrimaryColor;
            // The pen uses the primary colour, including its alpha, and Brushwidth as its width;
            // round caps keep one-pixel strokes looking like dots.
            Pen inPen = new Pen(System.Drawing.Color.FromArgb((int)c2d.A, (int)c2d.R, (int)c2d.G, (int)c2d.B), (float)token.Brushwidth);
	    inPen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
	    inPen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            string inCombo = token.Combo;
            double thisloop;
	    double X1=0;
	    double Y1=0;
	    double X2=0;
	    double Y2=0;
	    int trytx=1;
	    int tryty=1;
	    float STEP=1.0f;
	    double x3=0;
	    double y3=0;
	    double PN=1;
            double PN2=token.Precis;
	    double angle1=angl(token.Angle);
	    double ex;
	    double ey;
	    double mtx;
	    double mty;
            // Created without a seed, but replaced by a fixed seed for each rectangle before any
            // jitter is drawn.
            System.Random randomPt = new System.Random();
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                trytx = (int)token.FX;
                tryty = (int)token.FY;
                STEP = token.Step;
                thisloop = token.Loop;
                PN = token.Magna;
                randomPt.NextDouble();
                int rnd;
                rnd = token.Rnd;

            thisloop = (double)token.Loop;

         // Holds the destination Graphics for the whole call, so calls running at the same time
         // cannot interleave their clip and smoothing settings with each other's drawing.
         lock (dstArgs.Graphics)
          {
	    for (int i = startIndex; i < startIndex + length; ++i)
            {

	        Rectangle roi = rois[i];
                randomPt = new System.Random(0);
                // Copies the source pixels first, so every pixel that no stroke touches keeps the
                // original image.
                for (int y = roi.Top; y < roi.Bottom; y++)
                {
                    for (int x = roi.Left; x < roi.Right; x++)
                    {
                        dstArgs.Surface[x, y] = srcArgs.Surface[x, y];
                    }
                }





                    if (token.Antialiased == true)
                    {
                        dstArgs.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    }
                    else
                    {
                        dstArgs.Graphics.SmoothingMode = SmoothingMode.None;
		    }



                // Drawing is limited to the current rectangle; strokes that fall outside it are
                // left to the call that owns those pixels.
                dstArgs.Graphics.Clip = new System.Drawing.Region(roi);
                switch (inCombo)
                {/*start switch inCombo*/
            // This is the only shape that treats FX and FY as a plain end point; it draws one line
            // from (X,Y).
            case "line":
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                dstArgs.Graphics.DrawLine(inPen, (float)X1, (float)Y1, (float)X2, (float)Y2);

                break;
                    case "ray":
			Sets.Ray(token, dstArgs, inPen);
                    break;
                    // Walks Magna+1 unit steps along Angle and pushes each stroke sideways by a
                    // counter that rises and falls. The counter's sign picks Angle+90 or Angle−90
                    // as the push direction.
                    case "zigzag":
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
		ex=0;
		ey=0;
		mtx=0;
		mty=0;
		double dalt=1;
		double AA1;
		double chges=0;
		double curr=0;
		double AA2 = token.Angle;
		double Tryone = token.Arrow;
		double Tryone1 = Tryone * -1;
                thisloop = token.Magna;
                    // With Flp the offset is the heading vector scaled by Precis, so each stroke
                    // points back along the path.
                    if (token.Flp)
                    {
                    	if (Math.Abs(Math.Sin(angle1)) > 0) { mtx = Math.Sin(angle1) * PN2; } else { mtx = Math.Sin(angle1) * PN2; }
                    	if (Math.Abs(Math.Cos(angle1)) > 0) { mty = -(Math.Cos(angle1) * PN2); } else { mty = -(Math.Cos(angle1) * PN2); }
                    }
                    else
                    {
                    	mtx=PN2;
                            mty=PN2;
                    }
	AA1 = AA2 - 90;
	AA2 = AA2 + 90;
	for (float i2 = 0; i2 <= thisloop; i2++)
	{
	   X1 += Math.Sin(angle1);
	   Y1 += -Math.Cos(angle1);
	   ex = X1;
	   ey = Y1;
	// The counter moves by two each pass and turns around once it passes ±Arrow. With Arrow 160 it
	// climbs 0, 2, …, 162 and then falls 160, 158, …, giving a swing of about Arrow pixels.
	if (chges > Tryone) {dalt = -1;}
	if (chges < Tryone1){dalt = 1;}
	chges = chges + dalt;

	if (chges < 0)
	{
	   curr = angl(AA1);
	}
	if (chges > 0)
	{
	   curr = angl(AA2);
	}
	if (chges == 0)
	{
	curr = angl(token.Angle);
	}
	chges=chges + dalt;
	ex = ex + (chges * Math.Sin(curr));
	ey = ey + (chges * -Math.Cos(curr));
                       // Jitter here is worked out from the path point and not carried forward, so
                       // the path itself does not drift.
                       x3 = ex + (-0.5 + randomPt.NextDouble()) * rnd;
                       y3 = ey - (-0.5 + randomPt.NextDouble()) * rnd;
	   // Without Dirt both ends of a stroke share the jitter; with Dirt only the start moves.
	   if (!token.Dirt)
	   {
		        X2 = x3 - mtx;
			Y2 = y3 - mty;
		}
	   else
	   {
		        X2 = ex - mtx;
			Y2 = ey - mty;
	   }
	   dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
	}
                break;

                    case "polygon":
			Sets.Polygon(token, dstArgs, inPen);
                    break;
                    case "radii":
			Sets.Radii(token, dstArgs, inPen);
                    break;
                    case "radiib":
			Sets.Radiib(token, dstArgs, inPen);
                    break;

                    // Unlike ray, the jitter is added to X1 and Y1 themselves, so it builds up
                    // from step to step and the path wanders like a random walk.
                    case "wray":
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                thisloop = token.Magna;
		for (float i2 = 0; i2 <= thisloop; i2++)
		{
			X1 = X1 + Math.Sin(angle1);
			Y1 = Y1 + -Math.Cos(angle1);
			X1 = X1 + (-0.5 + randomPt.NextDouble()) * rnd;
			Y1 = Y1 - (-0.5 + randomPt.NextDouble()) * rnd;
			X2 = X1 - PN2;
			Y2 = Y1 - PN2;
			dstArgs.Graphics.DrawLine(inPen, (float)X1, (float)Y1, (float)X2, (float)Y2);
		}
                break;
                        case "arrow":
				Sets.Arrow(token, dstArgs, inPen);
                     break;
                        // Places strokes around a circle of radius Magna centred on (X,Y), from 0
                        // to Loop degrees. With the defaults that is 361 strokes, and the first
                        // and last overlap at 0 and 360.
                        case "scircle":
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                PN = token.Magna;
		for (float r2 = 0; r2 <= thisloop; r2 += STEP)
		{
			X1 = token.X + PN * Math.Cos(angl(r2));
			Y1 = token.Y + PN * Math.Sin(angl(r2));
			X2 = X1 - PN2;
			Y2 = Y1 - PN2;
			dstArgs.Graphics.DrawLine(inPen, (float)X1, (float)Y1, (float)X2, (float)Y2);
		}
                break;
                        // Scales the x radius by FY/100 and the y radius by FX/100, so FX=FY=100
                        // gives a true circle of radius Magna. The +0.5 moves every point half a
                        // pixel right and down.
                        case "lcircle":
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                PN = token.Magna;
		for (float r2 = 0; r2 <= thisloop; r2 += STEP)
		{
			X1 = token.X + PN * (Math.Cos(angl(r2)) * (tryty * .01)) + 0.5;
			Y1 = token.Y + PN * (Math.Sin(angl(r2)) * (trytx * .01)) + 0.5;
			// Each stroke runs 7 pixels outward along the radius, so this ring ignores Precis and
			// Flp.
			X2 = X1 + 7 * Math.Cos(angl(r2));
			Y2 = Y1 + 7 * Math.Sin(angl(r2));
			angle1 = token.Angle;
			dstArgs.Graphics.DrawLine(inPen, (float)X1, (float)Y1, (float)X2, (float)Y2);
		}
                break;
                        case "circle":
				Sets.Circle(token, dstArgs, inPen);
                     break;
                        case "arc":
				Sets.Arc(token, dstArgs, inPen);
                     break;
                        case "egg":
				Sets.Egg(token, dstArgs, inPen);
                     break;
                       // An ellipse built the same way as lcircle, but shifted half a pixel right
                       // for each degree of i2. With Loop 360 the loop ends 180 pixels to the
                       // right of where it started.
                       case "noth":
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                PN = token.Magna;
		for (float i2 = 0; i2 <= thisloop; i2 += STEP)
		{
			    x3 = Math.Cos(angl(i2) + Math.Cos(angl(angle1)));
			    y3 = Math.Sin(angl(i2));
			    X1 = token.X + ((PN * x3*(tryty * .01)) + i2 * .5);
			    Y1 = token.Y + PN * y3*(trytx * .01);
			    x3 = X1 + (-0.5 + randomPt.NextDouble()) * rnd;
			    y3 = Y1 + (-0.5 + randomPt.NextDouble()) * rnd;
	   if (!token.Dirt)
	   {
		        X2 = x3 - PN2;
			Y2 = y3 - PN2;
		}
	   else
	   {
		        X2 = X1 - PN2;
			Y2 = Y1 - PN2;
	   }
		angle1 = token.Angle;
		dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
		}
                break;

		} /*out of switch inCombos*/

            } /*out of for statement*/
          }

        }  /*out of render*/
    }
}
