/*
 * Hooks the parent form's MdiClient window through NativeWindow so that its scroll bars are
 * hidden. Setting ParentForm hooks at once if the form's handle exists; otherwise it waits for
 * HandleCreated. InitializeMdiClient takes the first MdiClient among the form's controls and
 * assigns its handle to this window. When that handle is destroyed, the controller releases it and
 * forgets the client.
 */
using System;
using System.Windows.Forms;
using IxriVia.Win32;

namespace IxriVia.Utilities.GUI
{
    public class MdiClientController : NativeWindow
    {
        private Form parentForm;
        private MdiClient mdiClient;

        public MdiClientController(Form parentForm)
        {
            ParentForm = parentForm;
        }

        public Form ParentForm
        {
            get
            {
                return parentForm;
            }
            set
            {
                // Removed before the switch, so a form that is no longer the parent cannot trigger
                // InitializeMdiClient later. A newly built delegate removes the earlier one
                // because delegates with the same target and method compare equal.
                if (parentForm != null)
                {
                    parentForm.HandleCreated -= new EventHandler(ParentFormHandleCreated);
                }

                parentForm = value;

                if (parentForm == null)
                {
                    return;
                }

                if (parentForm.IsHandleCreated)
                {
                    InitializeMdiClient();
                }
                else
                {
                    parentForm.HandleCreated += new EventHandler(ParentFormHandleCreated);
                }
            }
        }

        private void ParentFormHandleCreated(object sender, EventArgs e)
        {
            // One-shot: the handler removes itself before hooking.
            parentForm.HandleCreated -= new EventHandler(ParentFormHandleCreated);
            InitializeMdiClient();
        }

        private void InitializeMdiClient()
        {
            // Detaches from the previous client before searching for a new one.
            if (mdiClient != null)
            {
                mdiClient.HandleDestroyed -= new EventHandler(MdiClientHandleDestroyed);
            }

            if (parentForm == null) return;

            for (int i = 0; i < parentForm.Controls.Count; i++)
            {
                // Overwritten on each pass, so mdiClient ends up null when the form has no
                // MdiClient.
                mdiClient = parentForm.Controls[i] as MdiClient;

                if (mdiClient != null)
                {
                    // Drops any earlier hooked window, because a NativeWindow holds a single
                    // handle.
                    ReleaseHandle();
                    AssignHandle(mdiClient.Handle);
                    mdiClient.HandleDestroyed += new EventHandler(MdiClientHandleDestroyed);
                    return;
                }
            }
        }

        private void MdiClientHandleDestroyed(object sender, EventArgs e)
        {
            if (mdiClient != null)
            {
                mdiClient.HandleDestroyed -= new EventHandler(MdiClientHandleDestroyed);
                mdiClient = null;
            }

            ReleaseHandle();
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_NCCALCSIZE = 0x83;
            const int SB_BOTH = 3;

            switch (m.Msg)
            {
                case WM_NCCALCSIZE:
                    // Hides both bars each time the non-client area is recalculated, before
                    // default processing sizes the window.
                    Win32API.ShowScrollBar(m.HWnd, SB_BOTH, 0);
                    break;
            }

            base.WndProc(ref m);
        }
    }
}
