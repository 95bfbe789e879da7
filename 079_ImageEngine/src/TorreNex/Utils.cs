using System;
using System.Drawing;
using Microsoft.Win32;

namespace TorreNex
{
    /// <summary>
    /// Small helpers of the collage engine: file names from URLs, the bounds of a set of points,
    /// fitting a size into a box, and the default browser.
    /// </summary>
    public static class Utils
    {
        /// <summary>A file: URL as a local path; anything else as it is.</summary>
        public static string UrlToFilename(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile) return uri.LocalPath;
            return url;
        }

        public static RectangleF BoundingRectF(PointF[] points)
        {
            float left = float.MaxValue, top = float.MaxValue, right = float.MinValue, bottom = float.MinValue;
            foreach (PointF p in points)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>The size scaled, keeping its aspect, to fit the box; placed at the box's corner.</summary>
        public static Rectangle ScaleToFit(Size size, Rectangle box)
        {
            double scale = Math.Min((double)box.Width / size.Width, (double)box.Height / size.Height);
            return new Rectangle(box.X, box.Y, Math.Max(1, (int)(size.Width * scale)), Math.Max(1, (int)(size.Height * scale)));
        }

        /// <summary>The program registered to open http links, or the desktop's opener.</summary>
        public static string GetDefaultBrowserPath()
        {
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command"))
            {
                string command = key == null ? null : key.GetValue(null) as string;
                if (string.IsNullOrEmpty(command)) return "xdg-open";
                command = command.Trim();
                if (command.StartsWith("\"")) return command.Substring(1, command.IndexOf('"', 1) - 1);
                int space = command.IndexOf(' ');
                return space < 0 ? command : command.Substring(0, space);
            }
        }
    }

    /// <summary>The plug-in's settings, kept as values under HKCU\Software\TorreNex.</summary>
    public static class RegistryUtils
    {
        private const string KeyPath = @"Software\TorreNex";

        public static void Write(string name, string data)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue(name, data);
            }
        }

        public static string Read(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }
    }
}
