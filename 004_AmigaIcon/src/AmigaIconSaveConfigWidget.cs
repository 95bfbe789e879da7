/*
 * Save-options panel that copies the IconInfo of an AmigaIconSaveConfigToken into the controls and
 * back again. InitWidgetFromToken fills the controls. It enables the header options only when the
 * header is truncated, because otherwise OnSave replaces those values with the loaded icon's.
 * InitTokenFromWidget reads the controls back into the token. The constructor fills the palette
 * list from MagicCode.GetPalettes and passes LinkMethodToEvent, wrapped in a SaveTokenHandler, to
 * AmigaIconFileType.az.
 */
using PaintDotNet;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

internal sealed partial class AmigaIconSaveConfigWidget : SaveConfigWidget
{
    private Label labelIconType;
    private NumericUpDown numericStacksize;
    private Label labelStacksize;
    private ComboBox comboBoxType;
    private Label labelPalette;
    private ComboBox comboBoxPalette;
    private Label labelHighlight;
    private ComboBox comboBoxHighlight;
    private CheckBox checkBoxTooldata;
    private CheckBox checkBoxHeader;
    private ToolTip toolTip1;
    private CheckBox checkBoxAmigaOS35;
    private CheckBox checkBoxCompression;

    /// <summary>
    /// Designer container released in Dispose.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// True only while InitWidgetFromToken is setting controls. The finally block clears it even if
    /// a setter throws.
    /// </summary>
    private bool m_useChangeEvents;

    public AmigaIconSaveConfigWidget()
    {
        this.InitializeComponent();
        // Palette names appear in GetPalettes order. InitWidgetFromToken selects index 0 of this
        // list when the token has no palette.
        comboBoxPalette.Items.AddRange(AmigaIcon.MagicCode.GetPalettes().Select<AmigaIcon.PaletteConfiguration, string>(GetPaletteName).ToArray());
        AmigaIconFileType.az(new AmigaIconFileType.SaveTokenHandler(this.LinkMethodToEvent));
    }

    protected override void InitFileType()
    {
        this.fileType = new AmigaIconFileType();
    }

    protected override void InitTokenFromWidget()
    {
        AmigaIconFileType.ax(ResourceStrings.LookupString(1435345645));
        AmigaIcon.IconInfo info = ((AmigaIcon.AmigaIconSaveConfigToken)this.token).GetIconInfo();
        // The IconType enum is offset by one from the combo index: index 0 stores IconType value
        // 1, matching the minus one in InitWidgetFromToken.
        info.IconType = (AmigaIcon.IconType)(comboBoxType.SelectedIndex + 1);
        info.Stacksize = (uint)numericStacksize.Value;
        info.Palette = (String)comboBoxPalette.SelectedItem;
        // A checked box means keep, so each truncate flag is the inverse of its box.
        info.TruncateToolData = !checkBoxTooldata.Checked;
        info.TruncateHeader = !checkBoxHeader.Checked;
        info.IsAmigaOS35 = checkBoxAmigaOS35.Checked;
        info.Compressed = checkBoxCompression.Checked;
        // Index 0 maps to Complement and 1 to Backfill. Any other index, including -1 for no
        // selection, maps to Image.
        switch (comboBoxHighlight.SelectedIndex)
        {
            case 0:
                info.Highlight = AmigaIcon.HighlightMode.Complement;
                break;
            case 1:
                info.Highlight = AmigaIcon.HighlightMode.Backfill;
                break;
            default:
                info.Highlight = AmigaIcon.HighlightMode.Image;
                break;
        }
    }

    protected override void InitWidgetFromToken(SaveConfigToken token)
    {
        AmigaIconFileType.ax(ResourceStrings.LookupString(1435345609));
        try
        {
            m_useChangeEvents = true;
            AmigaIcon.IconInfo info = ((AmigaIcon.AmigaIconSaveConfigToken)token).GetIconInfo();
            checkBoxTooldata.Checked = !info.TruncateToolData;
            checkBoxHeader.Checked = !info.TruncateHeader;
            // An IconType value of 0 gives index -1, which clears the combo selection.
            comboBoxType.SelectedIndex = (int)info.IconType - 1;
            // A stack size outside the control's Minimum to Maximum range throws
            // ArgumentOutOfRangeException here.
            numericStacksize.Value = (decimal)info.Stacksize;
            checkBoxAmigaOS35.Checked = info.IsAmigaOS35;
            checkBoxCompression.Checked = info.Compressed;
            switch (info.Highlight)
            {
                case AmigaIcon.HighlightMode.Complement:
                    comboBoxHighlight.SelectedIndex = 0;
                    break;
                case AmigaIcon.HighlightMode.Backfill:
                    comboBoxHighlight.SelectedIndex = 1;
                    break;
                default:
                    comboBoxHighlight.SelectedIndex = 2;
                    break;
            }
            if (!String.IsNullOrEmpty(info.Palette))
                comboBoxPalette.SelectedItem = info.Palette;
            else
                comboBoxPalette.SelectedIndex = 0;
            // The header controls are editable only when TruncateHeader is set, because otherwise
            // OnSave overwrites these values from the cached icon. Compression also requires the
            // AmigaOS 3.5 option.
            comboBoxType.Enabled = info.TruncateHeader;
            numericStacksize.Enabled = info.TruncateHeader;
            comboBoxHighlight.Enabled = info.TruncateHeader;
            comboBoxPalette.Enabled = info.TruncateHeader;
            checkBoxAmigaOS35.Enabled = info.TruncateHeader;
            checkBoxCompression.Enabled = info.TruncateHeader && info.IsAmigaOS35;
        }
        finally
        {
            m_useChangeEvents = false;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
            this.components = null;
        }
        base.Dispose(disposing);
    }

    private delegate void WidgetSaveHandler(AmigaIcon.AmigaIconSaveConfigToken p0);
}
