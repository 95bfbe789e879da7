/*
 * Holds the settings of a Paint.NET effect, a file path, the double Lum (default 0.85) and the
 * Bitmap B, and copies them through Clone.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using PaintDotNet.Effects;

namespace Apply_Texture
{
	public class EffectPluginConfigToken : PaintDotNet.Effects.EffectConfigToken
	{
		public EffectPluginConfigToken()
		{
			File = "";
			Lum = 0.85;
			// Starts B as a 1×1 bitmap so that copying a fresh token has a non-null bitmap to
			// clone.
			B = new Bitmap(1, 1);
		}

		protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
			: base(copyMe) // this calls the base class copy constructor
		{
			File = copyMe.File;
			Lum = copyMe.Lum;
			// Clones the bitmap so each copy gets its own Bitmap object instead of sharing one.
			B = (Bitmap)copyMe.B.Clone();
		}

		public override object Clone()
		{
			return new EffectPluginConfigToken(this);
		}

		string file = "";
		public string File
		{
			get { return file; }
			set { file = value; }
		}

		Bitmap b;
		public Bitmap B
		{
			get { return b; }
			set { b = value; }
		}

		double lum = 0.85;
		public double Lum
		{
			get { return lum; }
			set { lum = value; }
		}
	}
}
