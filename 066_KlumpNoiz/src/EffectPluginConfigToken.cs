using System.Drawing;
using PaintDotNet.Effects;
namespace KlumpNoiz
{
    /// <summary>
    /// The dialog's settings: whether OK saved a finished render for the effect to draw, the
    /// four sliders and the two wheel colours.
    /// </summary>
    public class EffectPluginConfigToken : EffectConfigToken
    {
        public bool Save;
        public int _Sn;
        public int _Reps;
        public int _Bias;
        public int _Choices;
        public Color _Color1;
        public Color _Color2;

        public EffectPluginConfigToken(bool save, int sn, int reps, int choices, int bias, Color color1, Color color2)
        {
            Save = save;
            _Sn = sn;
            _Reps = reps;
            _Choices = choices;
            _Bias = bias;
            _Color1 = color1;
            _Color2 = color2;
        }

        protected EffectPluginConfigToken(EffectPluginConfigToken copyMe)
            : base(copyMe)
        {
            Save = copyMe.Save;
            _Sn = copyMe._Sn;
            _Reps = copyMe._Reps;
            _Bias = copyMe._Bias;
            _Choices = copyMe._Choices;
            _Color1 = copyMe._Color1;
            _Color2 = copyMe._Color2;
        }

        public override object Clone()
        {
            return new EffectPluginConfigToken(this);
        }
    }
}
