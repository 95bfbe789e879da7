// Stand-in for ImSvg, the outside SVG renderer that 061's SVG file type draws with: the members
// 061 calls. Reading the root's attributes is done here; parsing and drawing the SVG are handed
// to the Svg package (a GDI+ SVG renderer).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Svg;

/// <summary>
/// Draws an SVG document onto a Graphics whose canvas is width x height pixels: with a viewBox
/// on the root, the viewBox is fitted into the canvas (as preserveAspectRatio says); without
/// one, user units are pixels. Lengths in in, cm, mm, pt and pc are at the SVG's native 90 dpi, at
/// which 061 measures its size; 061 scales the drawing to the load dpi itself. With a layer
/// handler, each top-level element is drawn on its own and the handler is called after each,
/// with the element's name, opacity and visibility.
/// </summary>
public class ImSvg
{
    public enum ImSvgPreserveAspectRatioEnum
    {
        none,
        xMinYMin,
        xMidYMin,
        xMaxYMin,
        xMinYMid,
        xMidYMid,
        xMaxYMid,
        xMinYMax,
        xMidYMax,
        xMaxYMax,
    }

    /// <summary>Takes what was drawn since the last call as a layer.</summary>
    public delegate void LayerHandler(string name, float opacity, bool visible);

    public LayerHandler _layerHandler;

    private readonly SvgDocument _document;
    private readonly XmlDocument _xml;

    public ImSvg(XmlDocument document, float dpi, int width, int height)
    {
        _xml = document;
        // The Svg package places text baselines by its Ppi too, rightly only at 96; so it draws
        // at 96 and lengths in in, cm, mm, pt and pc are scaled by 90 / 96 beforehand. The load
        // dpi is not used here: 061 scales the drawing to it.
        _document = SvgDocument.Open(ScaledToPpi96(document, 90));
        _document.Ppi = 96;
        _document.Width = new SvgUnit(SvgUnitType.Pixel, width);
        _document.Height = new SvgUnit(SvgUnitType.Pixel, height);
    }

    private static readonly Regex AbsoluteLength = new Regex(@"(?<=^|[\s,:(])([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)(in|cm|mm|pt|pc)(?=$|[\s,;)!])");

    /// <summary>A copy whose attributes (links aside) and style sheets have each absolute length times dpi / 96.</summary>
    private static XmlDocument ScaledToPpi96(XmlDocument document, float dpi)
    {
        XmlDocument copy = (XmlDocument)document.CloneNode(true);
        MatchEvaluator scale = m => (float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) * dpi / 96).ToString("R", CultureInfo.InvariantCulture) + m.Groups[2].Value;
        foreach (XmlNode node in copy.SelectNodes("//@*[local-name() != 'href'] | //*[local-name() = 'style']/text()"))
            node.Value = AbsoluteLength.Replace(node.Value, scale);
        return copy;
    }

    /// <summary>The folder that relative links (images) are read from; empty for none.</summary>
    public string CurrentFolder { get; set; }

    public void Draw(Graphics graphics)
    {
        // Linked images and elements are read from files only, never fetched over the network.
        SvgDocument.ResolveExternalImages = ExternalType.Local;
        SvgDocument.ResolveExternalElements = ExternalType.Local;
        if (!string.IsNullOrEmpty(CurrentFolder))
        {
            _document.BaseUri = new Uri(Path.GetFullPath(CurrentFolder).TrimEnd('/', '\\') + Path.DirectorySeparatorChar);
        }
        if (_layerHandler == null)
        {
            _document.Draw(graphics);
            return;
        }
        List<SvgElement> topLevel = _document.Children.Where(e => e is SvgVisualElement || e is SvgFragment).ToList();
        var display = topLevel.ToDictionary(e => e, e => e.Display);
        foreach (SvgElement element in topLevel)
        {
            // Only this element is drawn, at full opacity and shown; its own opacity and
            // visibility go to its layer.
            float opacity = element.Opacity;
            string visibility = element.Visibility;
            bool visible = display[element] != "none" && visibility != "hidden" && visibility != "collapse";
            foreach (SvgElement other in topLevel)
                other.Display = other == element ? "inline" : "none";
            element.Opacity = 1;
            element.Visibility = "visible";
            _document.Draw(graphics);
            element.Opacity = opacity;
            element.Visibility = visibility;
            _layerHandler(LayerName(element, topLevel.IndexOf(element)), opacity, visible);
        }
        foreach (SvgElement element in topLevel)
            element.Display = display[element];
    }

    /// <summary>The element's inkscape:label, else its id, else its element name and number.</summary>
    private string LayerName(SvgElement element, int index)
    {
        if (!string.IsNullOrEmpty(element.ID))
        {
            XmlElement node = _xml.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(n => n.GetAttribute("id") == element.ID);
            string label = node == null ? null : node.GetAttribute("label", "http://www.inkscape.org/namespaces/inkscape");
            return string.IsNullOrEmpty(label) ? element.ID : label;
        }
        return element.GetType().Name.Replace("Svg", "") + " " + (index + 1);
    }

    private static readonly Regex LengthPattern = new Regex(@"^\s*([-+]?(?:\d+\.?\d*|\.\d+)(?:[eE][-+]?\d+)?)\s*([a-zA-Z%]*)\s*$");

    /// <summary>
    /// The attribute's number, with its unit ("", px, %, in, cm, mm, pt, pc, em, ex) in unit;
    /// a missing or unreadable attribute reads defaultValue instead.
    /// </summary>
    public static float AttributeLengthWithUnit(XmlNode node, string name, out string unit, string defaultValue)
    {
        XmlAttribute attribute = node.Attributes[name];
        Match match = LengthPattern.Match(attribute == null ? defaultValue : attribute.Value);
        if (!match.Success)
            match = LengthPattern.Match(defaultValue);
        unit = match.Groups[2].Value;
        return float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
    }

    /// <summary>Reads viewBox="x y w h" (spaces or commas); false where it is missing or not four numbers.</summary>
    public static bool AttributeViewBox(XmlNode node, out RectangleF viewBox)
    {
        viewBox = RectangleF.Empty;
        XmlAttribute attribute = node.Attributes["viewBox"];
        if (attribute == null)
            return false;
        string[] parts = attribute.Value.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        float[] n = new float[4];
        if (parts.Length != 4)
            return false;
        for (int i = 0; i < 4; i++)
        {
            if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i]))
                return false;
        }
        viewBox = new RectangleF(n[0], n[1], n[2], n[3]);
        return true;
    }

    /// <summary>The alignment of preserveAspectRatio (a leading "defer" and a trailing "meet" or "slice" are passed over).</summary>
    public static ImSvgPreserveAspectRatioEnum AttributePreserveAspectRatio(XmlNode node, ImSvgPreserveAspectRatioEnum defaultValue)
    {
        XmlAttribute attribute = node.Attributes["preserveAspectRatio"];
        if (attribute == null)
            return defaultValue;
        ImSvgPreserveAspectRatioEnum value;
        string align = attribute.Value.Replace("defer", "").Trim().Split(' ')[0];
        return Enum.TryParse(align, false, out value) ? value : defaultValue;
    }

    /// <summary>
    /// The viewport-fill colour (attribute or style property) with its viewport-fill-opacity;
    /// "inherit" gives the inherited colour, "none" or no fill gives transparent.
    /// </summary>
    public static Color AttributeViewportColorInherit(XmlNode node, Color? inheritedColor)
    {
        string fill = Property(node, "viewport-fill");
        if (fill == "inherit")
            return inheritedColor ?? Color.Transparent;
        if (fill == null || fill == "none")
            return Color.Transparent;
        Color color = (Color)new SvgColourConverter().ConvertFrom(null, CultureInfo.InvariantCulture, fill);
        string opacity = Property(node, "viewport-fill-opacity");
        float alpha;
        if (opacity != null && float.TryParse(opacity, NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
            color = Color.FromArgb((int)Math.Round(color.A * Math.Max(0, Math.Min(1, alpha))), color);
        return color;
    }

    /// <summary>A presentation property from the style attribute, else from its own attribute.</summary>
    private static string Property(XmlNode node, string name)
    {
        XmlAttribute style = node.Attributes["style"];
        if (style != null)
        {
            foreach (string declaration in style.Value.Split(';'))
            {
                int colon = declaration.IndexOf(':');
                if (colon > 0 && declaration.Substring(0, colon).Trim() == name)
                    return declaration.Substring(colon + 1).Trim();
            }
        }
        XmlAttribute attribute = node.Attributes[name];
        return attribute == null ? null : attribute.Value.Trim();
    }
}
