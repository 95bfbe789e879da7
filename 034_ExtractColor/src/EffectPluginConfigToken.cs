using PaintDotNet.Effects;

namespace ExtractColor
{
	/// <summary>
	/// The source choice ("RGBA", "RGB", "Red", "Green", "Blue" or "Alpha") and, for each
	/// channel, the inclusive range 0..255 of values that are kept in colour.
	/// </summary>
	public class EffectPluginConfigToken : EffectConfigToken
	{
		public string Source = "RGBA";
		public int RedStart = 0;
		public int GreenStart = 0;
		public int BlueStart = 0;
		public int AlphaStart = 0;
		public int RedEnd = 255;
		public int GreenEnd = 255;
		public int BlueEnd = 255;
		public int AlphaEnd = 255;

		public EffectPluginConfigToken()
			: base()
		{
		}

		protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
			: base(copyMe)
		{
			Source = copyMe.Source;
			RedStart = copyMe.RedStart;
			GreenStart = copyMe.GreenStart;
			BlueStart = copyMe.BlueStart;
			AlphaStart = copyMe.AlphaStart;
			RedEnd = copyMe.RedEnd;
			GreenEnd = copyMe.GreenEnd;
			BlueEnd = copyMe.BlueEnd;
			AlphaEnd = copyMe.AlphaEnd;
		}

		public override object Clone()
		{
			return new EffectPluginConfigToken(this);
		}
	}
}
