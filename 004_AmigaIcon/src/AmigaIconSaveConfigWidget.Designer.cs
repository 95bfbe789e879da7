using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed partial class AmigaIconSaveConfigWidget
{
    private void InitializeComponent()
    {
        this.components = new Container();
        this.labelIconType = new Label();
        this.comboBoxType = new ComboBox();
        this.labelStacksize = new Label();
        this.numericStacksize = new NumericUpDown();
        this.labelPalette = new Label();
        this.comboBoxPalette = new ComboBox();
        this.labelHighlight = new Label();
        this.comboBoxHighlight = new ComboBox();
        this.checkBoxTooldata = new CheckBox();
        this.checkBoxHeader = new CheckBox();
        this.checkBoxAmigaOS35 = new CheckBox();
        this.checkBoxCompression = new CheckBox();
        this.toolTip1 = new ToolTip(this.components);
        ((ISupportInitialize)this.numericStacksize).BeginInit();
        this.SuspendLayout();

        // Each label sits left of its control, one row of 27 pixels each.
        Label[] labels = { labelIconType, labelStacksize, labelPalette, labelHighlight };
        Control[] fields = { comboBoxType, numericStacksize, comboBoxPalette, comboBoxHighlight };
        string[] texts = { "Icon type:", "Stack size:", "Palette:", "Highlight:" };
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].AutoSize = true;
            labels[i].Location = new Point(0, 6 + 27 * i);
            labels[i].Text = texts[i];
            fields[i].Location = new Point(80, 3 + 27 * i);
            fields[i].Size = new Size(100, 21);
        }
        this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxType.Items.AddRange(new object[] { "Disk", "Drawer", "Tool", "Project", "Trashcan", "Device", "Kickstart", "AppIcon" });
        this.numericStacksize.Maximum = uint.MaxValue;
        this.numericStacksize.Increment = 1024;
        this.comboBoxPalette.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxHighlight.DropDownStyle = ComboBoxStyle.DropDownList;
        this.comboBoxHighlight.Items.AddRange(new object[] { "Complement", "Backfill", "Image" });

        CheckBox[] boxes = { checkBoxTooldata, checkBoxHeader, checkBoxAmigaOS35, checkBoxCompression };
        string[] boxTexts = { "Keep tool data", "Keep header", "AmigaOS 3.5", "Compression" };
        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].AutoSize = true;
            boxes[i].Location = new Point(0, 111 + 23 * i);
            boxes[i].Text = boxTexts[i];
            boxes[i].CheckedChanged += new EventHandler(this.OnValueChanged);
        }
        this.toolTip1.SetToolTip(this.checkBoxTooldata, "Keep the default tool and tool types of the icon this image was loaded from.");
        this.toolTip1.SetToolTip(this.checkBoxHeader, "Keep the type, stack size, palette and highlight of the icon this image was loaded from.");
        this.toolTip1.SetToolTip(this.checkBoxAmigaOS35, "Also store the image in full colour, as AmigaOS 3.5 icons do.");
        this.toolTip1.SetToolTip(this.checkBoxCompression, "Pack the AmigaOS 3.5 images.");
        this.comboBoxType.SelectedIndexChanged += new EventHandler(this.OnValueChanged);
        this.numericStacksize.ValueChanged += new EventHandler(this.OnValueChanged);
        this.comboBoxPalette.SelectedIndexChanged += new EventHandler(this.OnValueChanged);
        this.comboBoxHighlight.SelectedIndexChanged += new EventHandler(this.OnValueChanged);

        this.Controls.AddRange(labels);
        this.Controls.AddRange(fields);
        this.Controls.AddRange(boxes);
        this.Name = "AmigaIconSaveConfigWidget";
        this.Size = new Size(180, 200);
        ((ISupportInitialize)this.numericStacksize).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// A user's edit goes to the token, and the widget is shown from it again so the options
    /// follow the header and AmigaOS 3.5 boxes; updates from the token itself are let pass.
    /// </summary>
    private void OnValueChanged(object sender, EventArgs e)
    {
        if (m_useChangeEvents || this.token == null) return;
        UpdateToken();
        InitWidgetFromToken(this.token);
    }

    private string GetPaletteName(AmigaIcon.PaletteConfiguration palette)
    {
        return palette.Name;
    }

    /// <summary>
    /// Shows the values OnSave merged from the loaded icon, on the widget's own thread, while the
    /// widget is still there.
    /// </summary>
    private void LinkMethodToEvent(AmigaIcon.AmigaIconSaveConfigToken token)
    {
        if (IsDisposed) return;
        if (InvokeRequired)
            BeginInvoke(new WidgetSaveHandler(this.LinkMethodToEvent), token);
        else
            InitWidgetFromToken(token);
    }
}
