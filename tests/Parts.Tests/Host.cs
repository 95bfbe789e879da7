using System;
using System.Collections.Generic;
using System.Drawing;
using PaintDotNet;
using PaintDotNet.Effects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Parts.Tests
{
    /// <summary>Runs a part's effect through the start's loader, as the start's command line does.</summary>
    internal static class Host
    {
        public static Surface Render(string part, Surface src, params string[] settings)
        {
            return Render(part, null, src, new StartOptions(), settings);
        }

        public static Surface Render(string part, string type, Surface src, StartOptions options, params string[] settings)
        {
            using (Effect effect = Start.CreateEffect(part, type))
            {
                return Start.RenderEffect(effect, src, WithSettings(options, settings));
            }
        }

        /// <summary>The options with each Name=Value setting added, as the command line gives them.</summary>
        public static StartOptions WithSettings(StartOptions options, params string[] settings)
        {
            foreach (string setting in settings)
            {
                int eq = setting.IndexOf('=');
                options.Values.Add(new KeyValuePair<string, string>(setting.Substring(0, eq), setting.Substring(eq + 1)));
            }
            return options;
        }

        /// <summary>Whether two surfaces hold the same pixels.</summary>
        public static bool Same(Surface a, Surface b)
        {
            for (int y = 0; y < a.Height; y++) for (int x = 0; x < a.Width; x++) if (a[x, y] != b[x, y]) return false;
            return true;
        }

        /// <summary>A surface filled with one colour.</summary>
        public static Surface Filled(int width, int height, ColorBgra color)
        {
            Surface surface = new Surface(width, height);
            surface.Clear(color);
            return surface;
        }
    }
}
