/*
 * Holds the settings for one collage or mosaic build. They come either from the parameterless
 * constructor, which sets fixed defaults, or from an XPath node whose attributes are parsed and
 * clamped into range. The options dialog in TorreNex later writes CollageMaxThumbSize, Steps and
 * Arrange straight into the fields, and a redraw overwrites AdjustHue.
 */
using System;
using System.Xml.XPath;

namespace ImageEngine
{
    class BuildParams
    {
        /// <summary>
        /// Mosaic is 0, so RenderingEngine holds Mosaic whenever the XML constructor leaves it
        /// unset.
        /// </summary>
        public enum RenderingEngines { Mosaic = 0, Collage };

        public string Action;
        public Int32 MinAngle;
        public Int32 MaxAngle;
        public Int32 Rotations;
        /// <summary>ratio of tile size to original image size</summary>
        public Int32 Size;
        public Int32 AdjustHue;
        public Int32 Transparency;
        public Boolean ReuseImages;
        public RenderingEngines RenderingEngine;
        /// <summary>
        /// Maximum thumbnail size in pixels; the options dialog keeps it within 0 to 256 as the
        /// user types.
        /// </summary>
        public Int32 CollageMaxThumbSize;
        /// <summary>
        /// Set by the options dialog: 0 when image rotation is checked and 1 when it is not.
        /// </summary>
        public Int32 Steps;
        /// <summary>
        /// Index chosen in the options dialog's Arrange list.
        /// </summary>
        public Int32 Arrange;

        // Mosaic parameters
        public BuildParams()
        {
            this.Action = "Collage";
            this.MinAngle = 0;
            this.MaxAngle = 0;
            this.Rotations = 6;
            this.Size = 6;
            this.AdjustHue = 100;
            this.Transparency = 255;
            this.ReuseImages = false;
            this.RenderingEngine = RenderingEngines.Mosaic;
            this.CollageMaxThumbSize = 32;
        }

        /// <summary>
        /// A missing or unparsable attribute makes TryParse write 0 and skips the clamp, so
        /// Rotations, Size and AdjustHue can end at 0. Steps, Arrange and CollageMaxThumbSize keep
        /// their type defaults.
        /// </summary>
        public BuildParams(XPathNavigator node)
        {
            this.Action = node.GetAttribute("Action", string.Empty);
            this.Transparency = 255;
            // Both angles are reduced modulo 360, and a minimum above the maximum goes a turn back,
            // so the span between them stays as set. Example: 330 to 30 becomes -30 to 30.
            if (Int32.TryParse(node.GetAttribute("MinAngle", string.Empty), out this.MinAngle)) this.MinAngle %= 360;
            if (Int32.TryParse(node.GetAttribute("MaxAngle", string.Empty), out this.MaxAngle)) this.MaxAngle %= 360;
            if (this.MinAngle > this.MaxAngle) this.MinAngle -= 360;
            // Example: Rotations="50" becomes 36 and "0" becomes 1; SizeRatio and AdjustHue are
            // held to 1..100 the same way.
            if (Int32.TryParse(node.GetAttribute("Rotations", string.Empty), out this.Rotations)) this.Rotations = Math.Max(1, Math.Min(36, this.Rotations));
            if (Int32.TryParse(node.GetAttribute("SizeRatio", string.Empty), out this.Size)) this.Size = Math.Min(100, Math.Max(1, this.Size));
            if (Int32.TryParse(node.GetAttribute("AdjustHue", string.Empty), out this.AdjustHue)) this.AdjustHue = Math.Min(100, Math.Max(1, this.AdjustHue));
            // Any value other than true or false leaves ReuseImages false.
            Boolean.TryParse(node.GetAttribute("ReuseImages", string.Empty), out this.ReuseImages);
        }
    }
}
