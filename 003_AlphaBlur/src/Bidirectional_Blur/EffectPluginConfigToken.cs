/*
 * A config token with no settings of its own: its constructors and Clone only pass through to
 * EffectConfigToken, so a clone is just a new instance of this type.
 */
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace Bidirectional_Blur
{
    public class EffectPluginConfigToken : EffectConfigToken
    {
        public EffectPluginConfigToken()   
            : base()
        {
        }

        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
        }

        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
