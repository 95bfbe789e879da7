/*
 * Builds a small fixed-size dialog in code with one text box prefilled from the constructor
 * argument and OK and Cancel buttons. The caller shows it, checks the DialogResult it closes with,
 * and then reads EnteredName.
 */
namespace Veldazo.AniEffect
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for a name (a new sequence's), starting with the given default.
    /// </summary>
    public class NameForm : Form
    {
        private TextBox txtName;
        private Button btnOk;
        private Button btnCancel;

        public NameForm(string defaultName)
        {
            this.txtName = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();

            this.txtName.Location = new Point(12, 12);
            this.txtName.Size = new Size(200, 20);
            this.txtName.Text = defaultName;

            this.btnOk.Location = new Point(56, 42);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Text = "OK";
            // Because the button has a DialogResult, clicking it closes a modally shown form with
            // that result, and no Click handler is needed.
            this.btnOk.DialogResult = DialogResult.OK;

            this.btnCancel.Location = new Point(137, 42);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.DialogResult = DialogResult.Cancel;

            // AcceptButton and CancelButton make Enter and Escape act as OK and Cancel while the
            // text box has focus.
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(224, 77);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Name";
        }

        public string EnteredName
        {
            // Reads the text box at call time, so it returns whatever was typed even after Cancel;
            // only the DialogResult tells the two apart.
            get { return this.txtName.Text; }
        }
    }
}
