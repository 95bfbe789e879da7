/*
 * Holds the effect's single Strength setting, which defaults to 0.5, and carries it into Clone
 * through the protected copy constructor.
 */
using PaintDotNet.Effects;

namespace SmartSharpen {
	public class EffectPluginConfigToken : EffectConfigToken {
		public float Strength;

		public EffectPluginConfigToken()
			: base() {
			Strength = 0.5f;
		}

		protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
			: base(copyMe) {
			Strength = copyMe.Strength;
		}

		public override object Clone() {
			return new EffectPluginConfigToken(this);
		}
	}
}
