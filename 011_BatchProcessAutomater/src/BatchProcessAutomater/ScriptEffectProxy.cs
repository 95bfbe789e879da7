/*
 * An effect that wraps its own ScriptLab instance and forwards setup and rendering to it. When the
 * static OverrideEffectToken is set, that token replaces whatever the host passes in. This lets
 * the script loaded in BulkProcess run through the normal effect path.
 */
using PaintDotNet.Effects;
using System.Drawing;
using PaintDotNet;
using pyrochild.effects.scriptlab;

namespace BatchProcessAutomater
{
    class ScriptEffectProxy:Effect
    {
        private Effect effect;
        public static EffectConfigToken OverrideEffectToken;

        /// <summary>
        /// Borrows ScriptLab's icon and submenu name for the proxy's own registration.
        /// </summary>
        public ScriptEffectProxy() : base("Effect Proxy", (Image)pyrochild.effects.scriptlab.ScriptLab.StaticIcon, pyrochild.effects.scriptlab.ScriptLab.StaticSubMenuName, EffectFlags.None)
        {
            
            effect = new pyrochild.effects.scriptlab.ScriptLab();
        }

        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            // The inner effect gets the proxy's environment before its render info is set.
            effect.EnvironmentParameters = EnvironmentParameters;
            // A null override passes the host's token through unchanged.
            effect.SetRenderInfo(OverrideEffectToken ?? parameters, dstArgs, srcArgs);
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            if (OverrideEffectToken != null)
            {
                // The same substitution as in OnSetRenderInfo, so setup and rendering see the same
                // token.
                parameters = OverrideEffectToken;
            }

            effect.Render(parameters, dstArgs, srcArgs, rois, startIndex, length);
        }
    }
}
