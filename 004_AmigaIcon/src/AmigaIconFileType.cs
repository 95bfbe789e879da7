/*
 * Loads Amiga icon files into Paint.NET documents and writes documents back out as icons. OnLoad
 * turns the decoded bitmaps into layers. When icon details come back with them, it parks those
 * details in the static CachedIcon store under a random number, which it writes into the document
 * metadata. OnSave looks that number up again and carries the cached details into the save token.
 * It then renders every layer to a bitmap and hands the bitmaps and the token's IconInfo to
 * MagicCode.SaveIcon.
 */
using AmigaIcon;
using PaintDotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

internal sealed partial class AmigaIconFileType : PaintDotNet.FileType
{
    /// <summary>
    /// OnSave invokes this with the merged token after cached icon details have been copied in.
    /// Being static, it is shared by every instance of the file type.
    /// </summary>
    private static SaveTokenHandler tokenHandler;

    /// <summary>
    /// Shared generator for the cache keys that OnLoad creates.
    /// </summary>
    private static Random random = new Random();

    ///<summary>Called when the file format loader should load the specified file.</summary>
    protected override Document OnLoad(System.IO.Stream input)
    {
        ax(ResourceStrings.LookupString(1435345860));
        try
        {
            AmigaIcon.IconInfo info = null;
            // info receives icon details alongside the bitmaps. If it stays null, only the caching
            // step below is skipped.
            Bitmap[] bitmaps = AmigaIcon.MagicCode.GetBitmaps(input, null, out info);
            // An icon that yields no images counts as an error and is reported through the catch
            // below.
            if (bitmaps.Length == 0) throw new Exception(ResourceStrings.LookupString(1435345838));
            Document output = Document.FromImage(bitmaps[0]);
            ((Layer)output.Layers[0]).Name = ResourceStrings.LookupString(1435345879);
            // Only a result of exactly two bitmaps adds a second layer, and it is hidden so the
            // first image is what shows. With three or more bitmaps, only the first is loaded.
            if (bitmaps.Length == 2)
            {
                output.Layers.Add(new BitmapLayer(Surface.CopyFromBitmap(bitmaps[1])));
                ((Layer)output.Layers[1]).Name = ResourceStrings.LookupString(1435345795);
                ((Layer)output.Layers[1]).Visible = false;
            }
            if (info != null)
            {
                // The key lies in [10000, int.MaxValue), so it fits in a uint and a decimal
                // string. OnSave reads the string back with uint.Parse.
                uint num = (uint)random.Next(10000, int.MaxValue);
                CachedIcon.Store(num, info);
                output.Metadata.SetUserValue(ResourceStrings.LookupString(1435345812), num.ToString());
            }
            for (int i = 0; i < bitmaps.Length; i++)
                bitmaps[i] = null;
            return output;
        }
        catch (Exception ex)
        {
            // A failed load is shown in a message box and yields a blank 32 by 32 document instead
            // of an exception.
            MessageBox.Show(ex.Message);
            return Document.FromImage(new Bitmap(32, 32));
        }
    }

    ///<summary>Called when the file format saver should save the current document to the specified stream.</summary>
    protected override void OnSave(Document input, System.IO.Stream output, SaveConfigToken token, Surface scratchSurface, ProgressEventHandler callback)
    {
        ax(ResourceStrings.LookupString(1435345775));
        try
        {
            AmigaIconSaveConfigToken config = (AmigaIconSaveConfigToken)token;
            List<Bitmap> list = new List<Bitmap>();
            // Each layer is rendered into its own surface the size of the document. The bitmap
            // list therefore keeps layer order, layer 0 first.
            RenderArgs[] array = new RenderArgs[input.Layers.Count];
            int i;
            for (i = 0; i < input.Layers.Count; ++i)
            {
                array[i] = new RenderArgs(new Surface(input.Size));
                Layer layer = (Layer)input.Layers[i];
                layer.Render(array[i], new System.Drawing.Rectangle(0, 0, layer.Width, layer.Height));
                list.Add(array[i].Bitmap);
            }
            string userValue = input.Metadata.GetUserValue(ResourceStrings.LookupString(1435345812));
            CachedIcon obj;
            // Cached details are used only when the metadata key is present, the cache still holds
            // it and its IconInfo is not null. A document that did not come through OnLoad skips
            // this block. With an age limit of int.MaxValue seconds, entry age never rejects an
            // entry in practice.
            if (!string.IsNullOrEmpty(userValue) && CachedIcon.TryGetRecent(uint.Parse(userValue), out obj, int.MaxValue) && obj.GetIconInfo() != null)
            {
                // When TruncateHeader is set, the widget's own header values win. Otherwise the
                // loaded icon's type, stack size, palette, highlight and format flags overwrite
                // them.
                if (!config.GetIconInfo().TruncateHeader)
                {
                    config.GetIconInfo().Version = obj.GetIconInfo().Version;
                    config.GetIconInfo().IconType = obj.GetIconInfo().IconType;
                    config.GetIconInfo().Stacksize = obj.GetIconInfo().Stacksize;
                    config.GetIconInfo().Palette = obj.GetIconInfo().Palette;
                    config.GetIconInfo().Highlight = obj.GetIconInfo().Highlight;
                    config.GetIconInfo().IsAmigaOS35 = obj.GetIconInfo().IsAmigaOS35;
                    config.GetIconInfo().Compressed = obj.GetIconInfo().Compressed;
                }
                // Default tool, tool types, tool data and drawer data are carried over the same
                // way, unless TruncateToolData is set.
                if (!config.GetIconInfo().TruncateToolData)
                {
                    config.GetIconInfo().HasDefaultTool = obj.GetIconInfo().HasDefaultTool;
                    config.GetIconInfo().HasToolTypes = obj.GetIconInfo().HasToolTypes;
                    config.GetIconInfo().ToolData = obj.GetIconInfo().ToolData;
                    config.GetIconInfo().DrawerData = obj.GetIconInfo().DrawerData;
                }
                tokenHandler(config);
            }
            ax(config.GetIconInfo().Describe());
            config.GetIconInfo().IsChanged = true;
            AmigaIcon.MagicCode.SaveIcon(output, config.GetIconInfo(), list.ToArray());
            // The render surfaces are disposed only after SaveIcon has used their bitmaps.
            RenderArgs[] array2 = array;
            foreach (RenderArgs renderArgs in array2)
                renderArgs.Dispose();
        }
        catch (Exception ex)
        {
            // Unlike OnLoad, the error is shown and then rethrown, so the host sees the save fail.
            MessageBox.Show(ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Creates a default SaveConfigToken for this FileType. If there are no options, just return null.
    /// </summary>
    /// <returns>A SaveConfigToken to be used by SaveConfigWidget, or null if there are no settings.</returns>
    protected override SaveConfigToken OnCreateDefaultSaveConfigToken()
    {
        // Every default token starts from a fresh IconInfo.
        return new AmigaIconSaveConfigToken(new AmigaIcon.IconInfo());
    }

    /// <summary>
    /// Gets the options Control used to configure the save process.
    /// </summary>
    /// <returns>A SaveConfigWidget object, or null.</returns>
    public override SaveConfigWidget CreateSaveConfigWidget()
    {
        return new AmigaIconSaveConfigWidget();
    }

    internal delegate void SaveTokenHandler(AmigaIcon.AmigaIconSaveConfigToken p0);
}
