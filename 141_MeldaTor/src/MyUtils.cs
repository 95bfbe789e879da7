namespace MeldaTor
{
    using System;
    using System.Drawing;

    class MyUtils
    {
         /// <summary>
         /// Keeps p within l..h, for example clamp(12, 0, 10) is 10.
         /// </summary>
         public static int clamp(int p, int l, int h) {p = p < l ? l : p > h ? h : p; return p;}

          /// <summary>
          /// Distance between two points, for example (0, 0) to (3, 4) is 5.
          /// </summary>
          public static double PythagP(PointF p1, PointF p2)
          {
          return Math.Sqrt(((p2.X - p1.X) * (p2.X - p1.X)) + ((p2.Y - p1.Y) * (p2.Y - p1.Y)));
          }

          /// <summary>
          /// The point at t (0..1) on the cubic Bezier curve from p0 to p3 with control points p1
          /// and p2: t = 0 gives p0, t = 1 gives p3.
          /// </summary>
          public static PointF Bezier(PointF p0, PointF p1, PointF p2, PointF p3, float t)
          {
          float u = 1f - t;
          float a = u * u * u, b = 3f * u * u * t, c = 3f * u * t * t, d = t * t * t;
          return new PointF(a * p0.X + b * p1.X + c * p2.X + d * p3.X, a * p0.Y + b * p1.Y + c * p2.Y + d * p3.Y);
          }
    }
}
