using PaintDotNet;
using System.Diagnostics;

internal sealed partial class AmigaIconFileType
{
    /// <summary>
    /// Loads and saves Workbench .info icons; every layer is saved as one of the icon's images.
    /// </summary>
    public AmigaIconFileType()
        : base("Amiga Icon", FileTypeFlags.SupportsLayers | FileTypeFlags.SupportsLoading | FileTypeFlags.SupportsSaving, new string[] { ".info" })
    {
    }

    /// <summary>
    /// Writes a line to the trace listeners, for following loads, saves and the widget.
    /// </summary>
    internal static void ax(string message)
    {
        Trace.WriteLine(message);
    }

    /// <summary>
    /// Registers the handler OnSave hands the token to once cached icon values are merged into it.
    /// </summary>
    internal static void az(SaveTokenHandler handler)
    {
        tokenHandler = handler;
    }
}
