// Stand-in for the host's main window, in its plainest form: the window the host's message
// loop runs while effects render on another thread, and that plug-ins look up by its name
// ("MainForm") to show their own windows on its thread.
using System.Drawing;
using System.Windows.Forms;

namespace PaintDotNet
{
    public class MainForm : Form
    {
        public MainForm()
            : this(new string[0])
        {
        }

        public MainForm(string[] args)
        {
            Name = "MainForm";
            Text = "Image editor (host stand-in)";
            ClientSize = new Size(400, 300);
            StartPosition = FormStartPosition.WindowsDefaultLocation;
        }
    }
}
