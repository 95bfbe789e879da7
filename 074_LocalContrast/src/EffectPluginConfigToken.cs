/*
 * Holds the settings passed to Render: blur radius, Amount as a percentage, Protect (50 is
 * neutral), the on/off flag checkBox1, and the three tone-range flags.
 */
using PaintDotNet.Effects;

namespace LocalContrast
{
	public class EffectPluginConfigToken : EffectConfigToken
	{
		#region UICode
		public int Radius;
		public int Amount;
		public int Protect;
		public bool checkBox1;
		public bool Shadows;
		public bool Midtones;
		public bool Highlights;
		#endregion
		public EffectPluginConfigToken()
		{
			Radius = (60);
			Amount = (20);
			Protect = (50);
			checkBox1 = (true);
			Shadows = (true);
			Midtones = (true);
			Highlights = (true);
		}
		protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
		: base (copyMe)
		{
			this.Radius = copyMe.Radius;
			this.Amount = copyMe.Amount;
			this.Protect = copyMe.Protect;
			this.checkBox1 = copyMe.checkBox1;
			this.Shadows = copyMe.Shadows;
			this.Midtones = copyMe.Midtones;
			this.Highlights = copyMe.Highlights;
		}
		/// <summary>
		/// Copies every field through the protected copy constructor.
		/// </summary>
		public override object Clone()
		{
			return new EffectPluginConfigToken(this);
		}
	}
}
