/*
 * A drawing helper that the effect's Render creates once per call and uses for the shapes it does
 * not draw inline. Each public shape method first calls Setval, which loads the token into shared
 * fields and reseeds the random generator. The method then loops: it moves a point, optionally
 * jitters it with stRnd, sets the stroke offset with chkflp and the stroke end with chkdirt or
 * chkadirt, and draws one line. Those helpers read and write the same position fields, so they
 * must run in that order. Arrow relies on Ray leaving X1 and Y1 at the tip of the ray.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
/**change to "PaintNetTemplate1" to match your EffectPlugin.cs namespace
 */
namespace PaintNetTemplate1
{
    /// <summary>
    /// Keeps its working position in fields, so one instance should not run two shapes at the same
    /// time.
    /// </summary>
    class paintnet
    {
        private Random myrand = new Random();
        /// <summary>
        /// Copied from Precis by Setval; sets the stroke offset.
        /// </summary>
        public double Precision;
        double angle;
        int rnd;
	/// <summary>
	/// Offset subtracted from a stroke's start to find its end; chkflp sets it.
	/// </summary>
	public double OffsetX=0;
	public double OffsetY=0;
	public double thisloop;
        /// <summary>
        /// Start point for strokes that must not move X1 and Y1: arrow wings and radii spokes.
        /// </summary>
        public double ArrowX; /*End x point*/
        public double ArrowY; /*End y point*/
	/// <summary>
	/// X1 and Y1 hold the unjittered path point, x3 and y3 its jittered copy, and X2 and Y2 the
	/// stroke end.
	/// </summary>
	double X1, Y1, X2, Y2, x3, y3;
        float STEP;
	private Pen inPen;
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
        /// Must run before any shape loop; it turns Angle into radians and resets the path to
        /// (X,Y).
        /// </summary>
        public void Setval(EffectPluginConfigToken token, Pen inPen1)
        {
                inPen = inPen1;
                Precision = token.Precis;
                angle = angl(token.Angle);
                X1 = token.X;
                Y1 = token.Y;
                X2 = token.FX;
                Y2 = token.FY;
                rnd = token.Rnd;
                // Reseeded for every shape call, so each rectangle draws the same jitter.
                myrand = new Random(0);
        }
        /// <summary>
        /// Sets the stroke end from the plain path point when the flag is set, otherwise from the
        /// jittered one, so that with the flag only stroke starts wobble.
        /// </summary>
        public void chkdirt(bool tokendrt)
        {
                if (tokendrt)
                {
                        X2 = X1 - OffsetX;
                        Y2 = Y1 - OffsetY;
                }
                else
                {
                        X2 = x3 - OffsetX;
                        Y2 = y3 - OffsetY;
                }
        }
        /// <summary>
        /// Same as chkdirt, but takes the plain point from ArrowX and ArrowY.
        /// </summary>
        public void chkadirt(bool tokendrt)
        {
                if (tokendrt)
                {
                        X2 = ArrowX - OffsetX;
                        Y2 = ArrowY - OffsetY;
                }
                else
                {
                        X2 = x3 - OffsetX;
                        Y2 = y3 - OffsetY;
                }
        }

        /// <summary>
        /// With the flag, the offset is the unit heading for angle1 scaled by Precision, so the
        /// stroke runs back along the heading. Without it, the offset is a fixed diagonal of
        /// Precision on both axes.
        /// </summary>
        public void chkflp(bool tokenfp, double angle1)
        {
                if (tokenfp)
                {
                        if (Math.Abs(Math.Sin(angle1)) > 0) { OffsetX = Math.Sin(angle1) * Precision; } else { OffsetX = Math.Sin(angle1) * Precision; }
                        if (Math.Abs(Math.Cos(angle1)) > 0) { OffsetY = -(Math.Cos(angle1) * Precision); } else { OffsetY = -(Math.Cos(angle1) * Precision); }
                }
                else
                {
                        OffsetX=Precision;
                        OffsetY=Precision;
                }
        }
	/// <summary>
	/// Wraps the angle by one turn into about 0 to 360 degrees and then returns radians; 370
	/// becomes 10, then 0.1745.
	/// </summary>
	public double PrepWing(double wing1)
	{
		if (wing1 > 359) {wing1 -= 360;}
		if (wing1 < 0){wing1 += 360;}
		wing1 = angl(wing1);
		return wing1;
	}
	/// <summary>
	/// Jitter is worked out fresh from X1 and Y1, so it never builds up along the path.
	/// </summary>
	public void stRnd()
	{
		x3 = X1 + (-0.5 + myrand.NextDouble()) * rnd;
		y3 = Y1 + (-0.5 + myrand.NextDouble()) * rnd;
	}
	/// <summary>
	/// Each pass moves one pixel along the heading, where 0 degrees is straight up and the heading
	/// turns clockwise. Magna 100 ends about 101 pixels from (X,Y).
	/// </summary>
	public void Ray(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
		Setval(token, inPen1);
		double Max=token.Magna;
		thisloop = Max;
                myrand.NextDouble();
                chkflp(token.Flp, angle);
                for (float i = 0; i <= thisloop; i++)
                {
                        X1 += Math.Sin(angle);
                        Y1 += -Math.Cos(angle);
			stRnd();
                        chkdirt(token.Dirt);
                        dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
                }
	}
	/// <summary>
	/// Draws the ray first, then two wings of Step+1 strokes each, starting at the ray's tip, or at
	/// (X,Y) when Invtext is set.
	/// </summary>
	public void Arrow(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
		Ray(token, dstArgs, inPen1);
		STEP = token.Step;
		double A1, A2;
		if (token.Invtext) /*place arrow at X1, Y1 instead of X2, Y2*/
		{
			// With Angle 10 and Arrow 160, A1 is 171 and A2 is −151, which PrepWing turns into
			// 209; the wings lean back from the heading by the same amount on each side.
			A1 = fmangl(angle) + 180 + 1 + token.Arrow;
			A2 = fmangl(angle) + 180 - 1 - token.Arrow;
		}
		else
		{
			A1 = fmangl(angle) + 1 + token.Arrow;
			A2 = fmangl(angle) - 1 - token.Arrow;
		}
		A1=PrepWing(A1); /*prepare arrow angles*/
                if (token.Invtext)
                {
                        ArrowX = token.X;
                        ArrowY = token.Y;
                }
                else
                {
                        ArrowX = X1;
                        ArrowY = Y1;
                }
                chkflp(token.Flp, A1);
		// The wing starts over from ArrowX and ArrowY, so X1 and Y1 still mark the ray's tip for
		// the second wing.
		for (float i = 0; i <= STEP; i++)
		{
			ArrowX += Math.Sin(A1);
			ArrowY += -Math.Cos(A1);
			x3 = ArrowX + (-0.5 + myrand.NextDouble()) * rnd;
			y3 = ArrowY - (-0.5 + myrand.NextDouble()) * rnd;
                        chkadirt(token.Dirt);
			dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
		}
		A2=PrepWing(A2);
                if (token.Invtext)
                {
                        ArrowX = token.X;
                        ArrowY = token.Y;
                }
                else
                {
                        ArrowX = X1;
                        ArrowY = Y1;
                }
                chkflp(token.Flp, A2);
		for (float i = 0; i <= STEP; i++)
		{
			ArrowX += Math.Sin(A2);
			ArrowY += -Math.Cos(A2);
			x3 = ArrowX + (-0.5 + myrand.NextDouble()) * rnd;
			y3 = ArrowY - (-0.5 + myrand.NextDouble()) * rnd;
			chkadirt(token.Dirt);
			dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
		}
	}
	/// <summary>
	/// Draws Arrow sides, or 3 when Arrow is below 3, each Magna+1 pixels long and turned 360/Arrow
	/// degrees from the one before. Arrow 4 gives headings of Angle, +90, +180 and +270.
	/// </summary>
	public void Polygon(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
                Setval(token, inPen1);
		x3 = 0;
		y3 = 0;
		double angle2;
		double brad=angle;
		double d;
		if (token.Arrow < 3)
		{
			d = 120;
		}
		else
		{
			d = 360.0 / token.Arrow;
		}
		double Max=token.Magna;
		thisloop = Max;
		double r2 = 0;
		while (r2 < 360)
		{
			angle2 = brad + angl(r2);
			chkflp(token.Flp, angle2);
			// X1 and Y1 are not reset between sides, so each side starts where the last one ended
			// and the outline closes.
			for (float i = 0; i <= thisloop; i++)
			{
				X1 += Math.Sin(angle2);
				Y1 += -Math.Cos(angle2);
				stRnd();
				chkdirt(token.Dirt);
				dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
			}
			r2 += d;
		}
	}  
	/// <summary>
	/// Like polygon, but every spoke starts again at (X,Y), so the result is a star of equally
	/// spaced rays.
	/// </summary>
	public void Radii(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
        	Setval(token, inPen1);
		x3 = 0;
		y3 = 0;
		double d;
		double E = token.Angle;
		if (token.Arrow < 3)
		{
			d = 120;
		}
		else
		{
			d = (360.0 / token.Arrow);
		}
		double Max = token.Magna;
		thisloop = Max;
		double r2 = 0;
		double angle2;
		while (r2 < 360)
		{
			ArrowX = X1;
			ArrowY = Y1;
			angle2 = angl(r2 + E);
			chkflp(token.Flp, angle2);
			for (float i = 0; i <= thisloop; i++)
			{
				ArrowX += Math.Sin(angle2);
				ArrowY += -Math.Cos(angle2);
				x3 = ArrowX + (-0.5 + myrand.NextDouble()) * rnd;
                           	y3 = ArrowY - (-0.5 + myrand.NextDouble()) * rnd;
				chkadirt(token.Dirt);
				dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
			}
			r2 += d;
		}
	}  
	/// <summary>
	/// Draws Arrow spokes, at least one, spaced Step×0.2 degrees apart from Angle. Step 5 and Arrow
	/// 3 give spokes at Angle, Angle+1 and Angle+2.
	/// </summary>
	public void Radiib(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
               	Setval(token, inPen1);
               	STEP = token.Step;
		double d;
		double angle2;
		double E = token.Angle;
		if (token.Arrow < 1)
		{
			d = 1;
		}
		else
		{
			d = token.Arrow;
		}
		double Max=token.Magna;
		thisloop = Max;
		for (double r2 = 0; r2 < d; r2++)
		{
			ArrowX = X1;
			ArrowY = Y1;
			angle2 = angl((r2 * STEP * .20) + E);
			chkflp(token.Flp, angle2);
			for (float i = 0; i <= thisloop; i++)
			{
				ArrowX += Math.Sin(angle2);
				ArrowY += -Math.Cos(angle2);
				x3 = ArrowX + (-0.5 + myrand.NextDouble()) * rnd;
				y3 = ArrowY - (-0.5 + myrand.NextDouble()) * rnd;
				chkadirt(token.Dirt);
				dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
			}
		}
	}
	/// <summary>
	/// Traces from 0 to Loop degrees in Step increments around (X,Y). The x radius is Magna×FY/100
	/// and the y radius is Magna×FX/100.
	/// </summary>
	public void Circle(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
		Setval(token, inPen1);
		double A=token.Loop;
		double Max=token.Magna;
		int trx=(int)token.FX;
		int tr2=(int)token.FY;
		STEP=token.Step;
		for (float r2 = 0; r2 <= A; r2 += STEP)
		{
			double angle2=angl(r2);
			// The offset follows the position angle, so with Flp each stroke lies along the
			// ellipse instead of across it.
			chkflp(token.Flp, angle2);
			X1 = token.X + Max * Math.Cos(angle2)*(tr2 * .01);
			Y1 = token.Y + Max * Math.Sin(angle2)*(trx * .01);
			stRnd();
			chkdirt(token.Dirt);
			dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
		}
	}
	/// <summary>
	/// The same as Circle, except the trace starts Angle degrees further round.
	/// </summary>
	public void Arc(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
		Setval(token, inPen1);
		double A=token.Loop;
		double Max=token.Magna;
		int trx=(int)token.FX;
		int tr2=(int)token.FY;
		STEP=token.Step;
		for (float r2 = 0; r2 <= A; r2 += STEP)
		{
			double angle2=angl(r2+token.Angle);
			chkflp(token.Flp, angle2);
			X1 = token.X + Max * Math.Cos(angle2) * (tr2 * .01);
			Y1 = token.Y + Max * Math.Sin(angle2) * (trx * .01);
			stRnd();
			chkdirt(token.Dirt);
			dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
		}
	}  
	/// <summary>
	/// Uses the FY and FX scaling only on the right and lower halves, where cosine or sine is zero
	/// or more. The other halves keep radius Magna, which gives a lopsided, egg-like outline.
	/// </summary>
	public void Egg(EffectPluginConfigToken token, PaintDotNet.RenderArgs dstArgs, Pen inPen1)
        {
		Setval(token, inPen1);
		double A=token.Loop;
		double Max=token.Magna;
		int trx=(int)token.FX;
		int tr2=(int)token.FY;
		STEP=token.Step;
		for (float r2 = 0; r2 <= A; r2 += STEP)
		{
			double angle2=angl(r2+token.Angle);
			// The stroke direction includes Angle, but the positions below use r2 alone, so Angle
			// only turns the strokes and not the shape.
			chkflp(token.Flp, angle2);
			x3=Math.Cos(angl(r2));
			if (x3 >= 0){X1 = token.X + Max * x3*(tr2 * .01);}
			else{X1 = token.X + Max * x3;}
			y3=Math.Sin(angl(r2));
			if (y3 >= 0){Y1 = token.Y + Max * y3*(trx * .01);}
			else{Y1 = token.Y + Max * y3;}
			stRnd();
			chkdirt(token.Dirt);
			dstArgs.Graphics.DrawLine(inPen, (float)x3, (float)y3, (float)X2, (float)Y2);
		}
	}  
    }
}
