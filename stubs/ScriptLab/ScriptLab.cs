// Stand-in for the outside ScriptLab plug-in (namespace pyrochild.effects.scriptlab), which can't
// be had here: a script of effects, each with its settings, applied in order. Only the members
// part 011 calls. The script format is this stand-in's own, plain text: one effect per line,
// its class name (full or simple) followed by Name=Value settings; '#' starts a comment line.
//     AddDepthEffect.AddDepthEffectPlugin Amount1=20 Amount2=-135
//     AverageSelectionColorEffectPlugin
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using PaintDotNet;
using PaintDotNet.Effects;

namespace pyrochild.effects.scriptlab
{
    /// <summary>One effect of a script and its Name=Value settings.</summary>
    public class ScriptStep
    {
        public string EffectName;
        public List<KeyValuePair<string, string>> Settings = new List<KeyValuePair<string, string>>();
    }

    public class ScriptLabScript
    {
        public List<ScriptStep> Steps = new List<ScriptStep>();

        public static ScriptLabScript Parse(string text)
        {
            ScriptLabScript script = new ScriptLabScript();
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                ScriptStep step = new ScriptStep { EffectName = words[0] };
                foreach (string setting in words.Skip(1))
                {
                    int eq = setting.IndexOf('=');
                    if (eq <= 0) throw new FormatException("a setting is Name=Value: " + setting);
                    step.Settings.Add(new KeyValuePair<string, string>(setting.Substring(0, eq), setting.Substring(eq + 1)));
                }
                script.Steps.Add(step);
            }
            return script;
        }
    }

    public class ConfigToken : EffectConfigToken
    {
        public ScriptLabScript script;
        public List<Type> effects;

        public ConfigToken()
        {
        }

        protected ConfigToken(ConfigToken copyMe)
            : base(copyMe)
        {
            script = copyMe.script;
            effects = copyMe.effects;
        }

        public override object Clone()
        {
            return new ConfigToken(this);
        }
    }

    public class ConfigDialog : EffectConfigDialog
    {
        private ScriptLabScript sls = new ScriptLabScript();

        private void LoadFile(string path)
        {
            sls = ScriptLabScript.Parse(File.ReadAllText(path));
        }

        /// <summary>
        /// The effects the host has loaded: those of the plug-ins in its Effects folder and of
        /// the assemblies already loaded.
        /// </summary>
        public List<Type> AvailableEffects
        {
            get
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Effects");
                if (Directory.Exists(folder))
                {
                    foreach (string dll in Directory.GetFiles(folder, "*.dll"))
                    {
                        try { Assembly.LoadFrom(dll); }
                        catch (BadImageFormatException) { }
                    }
                }
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => Start.GetEffectTypes(a))
                    .Where(t => t != typeof(ScriptLab))
                    .ToList();
            }
        }

        protected override void InitialInitToken()
        {
            theEffectToken = new ConfigToken { script = sls, effects = AvailableEffects };
        }
    }

    public class ScriptLab : Effect
    {
        private Surface result;

        public static string StaticName { get { return "ScriptLab"; } }
        public static Image StaticIcon { get { return new Bitmap(16, 16); } }
        public static string StaticSubMenuName { get { return "Advanced"; } }

        public ScriptLab()
            : base(StaticName, StaticIcon, StaticSubMenuName, EffectFlags.Configurable)
        {
        }

        public override EffectConfigDialog CreateConfigDialog()
        {
            return new ConfigDialog();
        }

        /// <summary>Applies the script's effects in order, each on the one before's result.</summary>
        protected override void OnSetRenderInfo(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            ConfigToken token = (ConfigToken)parameters;
            Surface current = srcArgs.Surface.Clone();
            foreach (ScriptStep step in token.script.Steps)
            {
                Type type = token.effects.FirstOrDefault(t => t.FullName == step.EffectName)
                    ?? token.effects.FirstOrDefault(t => t.Name == step.EffectName);
                if (type == null) throw new ArgumentException("the script names an effect that is not available: " + step.EffectName);
                StartOptions options = new StartOptions
                {
                    PrimaryColor = EnvironmentParameters.PrimaryColor,
                    SecondaryColor = EnvironmentParameters.SecondaryColor,
                    BrushWidth = EnvironmentParameters.BrushWidth,
                    Selection = EnvironmentParameters.GetSelection(srcArgs.Bounds).GetBoundsInt(),
                    Values = step.Settings,
                };
                using (Effect effect = (Effect)Activator.CreateInstance(type))
                using (Surface previous = current)
                {
                    current = Start.RenderEffect(effect, previous, options);
                }
            }
            if (result != null) result.Dispose();
            result = current;
        }

        public override void Render(EffectConfigToken parameters, RenderArgs dstArgs, RenderArgs srcArgs, Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; i++) dstArgs.Surface.CopySurface(result, rois[i]);
        }
    }
}
