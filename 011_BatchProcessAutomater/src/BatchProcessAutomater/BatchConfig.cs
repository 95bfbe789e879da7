/*
 * Builds a window of four labelled text boxes, with the file filter starting at "*.*", and a Run
 * button. Clicking Run, or pressing Enter, passes the four texts to Automation.RunProcess.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BatchProcessAutomater
{
    /// <summary>
    /// The program's window: the input folder, the file filter, the output folder and the script,
    /// and a button that runs the batch.
    /// </summary>
    class BatchConfig : Form
    {
        private TextBox inputFolder = new TextBox();
        private TextBox fileFilter = new TextBox();
        private TextBox outputFolder = new TextBox();
        private TextBox scriptFile = new TextBox();
        private Button runButton = new Button();

        public BatchConfig()
        {
            Text = "Batch Process Automater";
            ClientSize = new Size(420, 160);
            AddRow("Input folder", inputFolder, 0);
            AddRow("File filter", fileFilter, 1);
            AddRow("Output folder", outputFolder, 2);
            AddRow("Script", scriptFile, 3);
            fileFilter.Text = "*.*";
            runButton.Name = "runButton";
            runButton.Text = "Run";
            runButton.SetBounds(330, 128, 80, 24);
            runButton.Click += new EventHandler(runButton_Click);
            Controls.Add(runButton);
            AcceptButton = runButton;
        }

        /// <summary>
        /// Rows are 28 pixels apart, with the label 2 pixels below its box. Row 2's label sits at y
        /// 68 and its box at 66. The box is named after its caption without spaces, so "Input
        /// folder" gives "InputFolder".
        /// </summary>
        private void AddRow(string caption, TextBox box, int row)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(10, 12 + row * 28, 90, 20);
            box.Name = caption.Replace(" ", "");
            box.SetBounds(100, 10 + row * 28, 310, 20);
            Controls.Add(label);
            Controls.Add(box);
        }

        private void runButton_Click(object sender, EventArgs e)
        {
            // The output folder goes before the filter here, unlike the row order. Texts are
            // passed as typed.
            Automation.RunProcess(inputFolder.Text, outputFolder.Text, fileFilter.Text, scriptFile.Text);
        }
    }
}
