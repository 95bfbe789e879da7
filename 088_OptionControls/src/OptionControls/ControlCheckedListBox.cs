/*
 * A CheckedListBox that raises ItemChecked after the new check state has already been applied,
 * whereas ItemCheck fires before the change. It also clears the selection while focus is elsewhere
 * and restores it when focus returns.
 */
using System;
using System.Windows.Forms;

namespace OptionControls
{
    internal class ControlCheckedListBox
        : CheckedListBox
    {
        private int _lastSelectedIndex;

#pragma warning disable 0067
        public EventHandler ItemChecked;
#pragma warning restore 0067

        protected override void OnLeave(EventArgs e)
        {
            _lastSelectedIndex = SelectedIndex;
            SelectedIndex = -1;
            base.OnLeave(e);
        }

        protected override void OnEnter(EventArgs e)
        {
            SelectedIndex = _lastSelectedIndex;
            base.OnEnter(e);
        }

        protected override void OnItemCheck(ItemCheckEventArgs e)
        {
            base.OnItemCheck(e);

            if (ItemChecked != null)
            {
                // SetItemCheckState re-enters OnItemCheck. Because every handler is detached
                // first, ItemChecked is null in that nested call, so the block is skipped and each
                // handler runs once, seeing the new state.
                var delList = ItemChecked.GetInvocationList();

                // remove the handler before setting 
                foreach (var del in delList)
                    ItemChecked -= (EventHandler)del;

                // workaround for https://msdn.microsoft.com/en-US/library/7s24bz10(v=vs.110).aspx
                SetItemCheckState(e.Index, e.NewValue);

                // add the handler again after setting 
                foreach (var del in delList)
                    ItemChecked += (EventHandler)del;

                ItemChecked(this, e);
            }
        }

        public ControlCheckedListBox()
            : base()
        {
            DoubleBuffered = true;
        }
    }
}
