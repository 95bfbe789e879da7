using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;


namespace SelriRio.Effects.Mosaic
{
	class Helper
	{
		//Constrain int to value between specified range
		internal static int Constrain(int i, int min, int max)
		{
			if (i < min)
				i = min;
			else if (i > max)
				i = max;
			return i;
		}

		//Constrain point to within specified size
		internal static Point Constrain(Point point, Size size)
		{
			// Point is a value type, so the copy is clamped and the caller's point is not changed.
			Point p = point;
			// The upper limit is the size itself, one past the last pixel index, so a point may
			// land on the far edge.
			p.X = Helper.Constrain(p.X, 0, size.Width);
			p.Y = Helper.Constrain(p.Y, 0, size.Height);
			return p;
		}

	}

}
