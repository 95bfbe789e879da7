namespace JalteVik
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using Data = PaintDotNet.Data;
    using Effects = PaintDotNet.Effects;
    using IndirectUI = PaintDotNet.IndirectUI;
    using Rendering = PaintDotNet.Rendering;
    using PaintDotNet;

    class MyUtils
    {
         /// <summary>
         /// Keeps p within l..h, for example clamp(12, 0, 10) is 10.
         /// </summary>
         public static int clamp(int p, int l, int h) {p = p < l ? l : p > h ? h : p; return p;}
         /// <summary>
         /// Clamps before the cast truncates toward zero, so clampD(9.7, 0, 10) is 9 and
         /// clampD(-3.2, 0, 10) is 0.
         /// </summary>
         public static int clampD(double p, int l, int h) {p = p < l ? l : p > h ? h : p; return (int)p;}
         /// <summary>
         /// r.Right and r.Bottom are accepted as limits, so a point can end up one past r's last
         /// pixel column or row.
         /// </summary>
         public static Point clampP(Point p, Rectangle r) {p.X = p.X < r.Left ? r.Left : p.X > r.Right ? r.Right : p.X; p.Y = p.Y < r.Top ? r.Top : p.Y > r.Bottom ? r.Bottom : p.Y; return p;}
          /// <summary>
          /// Each edge is clamped on its own, giving the overlap of p and r; p = (-5, 0, 20, 10) in
          /// r = (0, 0, 10, 10) gives (0, 0, 10, 10).
          /// </summary>
          public static Rectangle clampR(Rectangle p, Rectangle r){
          int left = p.X < r.Left ? r.Left : p.X > r.Right ? r.Right : p.X;
          int top = p.Y < r.Top ? r.Top : p.Y > r.Bottom ? r.Bottom : p.Y;
          int right = p.Right < r.Left ? r.Left : p.Right > r.Right ? r.Right : p.Right;
          int bottom = p.Bottom < r.Top ? r.Top : p.Bottom > r.Bottom ? r.Bottom : p.Bottom;

          return new Rectangle(left, top, right-left, bottom-top);
          }  
          
          public static double Pythag(double p1, double p2) //Calculates c using a and b (c = Sqrt(a² + b²))
          {
          return Math.Sqrt((p1 * p1) + (p2 * p2));
          } 

          /// <summary>
          /// Distance between two points, for example (0, 0) to (3, 4) is 5.
          /// </summary>
          public static double PythagP(PointF p1, PointF p2) //Calculates c using a and b (c = Sqrt(a² + b²))
          {
          return Math.Sqrt(((p2.X - p1.X) * (p2.X - p1.X)) + ((p2.Y - p1.Y) * (p2.Y - p1.Y)));
          }

          /// <summary>
          /// Colour distance over blue, green and red only; alpha is ignored. Black to white is
          /// about 441.7.
          /// </summary>
          public static double PythagTriple(ColorBgra CP, ColorBgra CP2) //Calculates c using a and b (c = Sqrt(a² + b²))
          {
          return Math.Sqrt(((CP.G - CP2.G) * (CP.G - CP2.G)) + ((CP.B - CP2.B) * (CP.B - CP2.B)) +((CP.R - CP2.R) * (CP.R - CP2.R)));
          } 

        /// <summary>
        /// Returns the center point of a set of points
        /// </summary>
        /// <param name="source">The set of points to find the center of</param>
        /// <returns>The center-most point of the set</returns>
    public static Point Centroid(Point[] source)
    {
    	// An empty set gives (0, 0). The int division truncates, so (0, 0) and (1, 1) average to
    	// (0, 0).
    	Point output = new Point();
    	if(source.Length == 0) return output;    
    	foreach(Point p in source)
    	{
    		output.X += p.X;
    		output.Y += p.Y;
    	}
    	
    	output.X /= source.Length;
    	output.Y /= source.Length;
    	
    	return output;
    }
        /// <summary>
        /// Returns a Point array with the selected index removed
        /// </summary>
        /// <param name="source">The point set to use as a source</param>
        /// <param name="index">The index to be removed</param>
        /// <returns>A Point array with the selected index removed</returns>
          public static Point[] RemoveP(Point[] source, int index)
        {
        	var output = new Point[source.Length-1];
        	// An index out of range returns source itself, not a copy.
        	if(index > -1 && index < source.Length)
        	{
        	Array.Copy(source, 0, output, 0, index);
        	Array.Copy(source, index+1, output, index, source.Length-index-1);

        	return output;
        	}
        	else return source;
        }
        /// <summary>
        /// Inserts a point into a Point array in between two indexes in the array
        /// </summary>
        /// <param name="source">The source point set</param>
        /// <param name="index">The insert index</param>
        /// <param name="p">The point to insert</param>
        /// <returns>The source point set with the new point inserted</returns>
        public static Point[] InsertP(Point[] source, int index, Point p)
        {
        	var output = new Point[source.Length+1];
        	// Inserts after index, so only 0 to Length-2 is accepted. The first copy shifts
        	// everything right by one, the second restores the leading entries, leaving a gap: {A,
        	// B, C} with index 1 becomes {A, B, p, C}.
        	if(index > -1 && index < source.Length-1)
        	{
        	Array.Copy(source, 0, output, 1, source.Length);
        	Array.Copy(source, 0, output, 0, index+1);
        	output[index+1] = p;
        	return output;
        	}
        	else return source;
        }
    }
}
