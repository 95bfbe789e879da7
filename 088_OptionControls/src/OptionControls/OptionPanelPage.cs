/*
 * Lets a group of option controls act as one option. Add puts a child both into the private list
 * and into Controls, relays its ValueChanged as the page's own and lays the page out again.
 * OnLayout stacks the children in Add order under the header at the page's full width. Reset, the
 * dictionary methods, the lookup and the id collection walk the children in that same order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A page of option controls stacked under its header, as OptionPanel stacks them. The page
    /// stands for its children: a change of any child is a change of the page, and reset, the
    /// dictionary methods, the lookup by id and the id check go to each child.
    /// </summary>
    public class OptionPanelPage : OptionControl
    {
        /// <summary>
        /// Kept apart from Controls so the walks below skip the header and description controls;
        /// the order is Add order.
        /// </summary>
        private readonly OptionControlList _options = new OptionControlList();

        public OptionPanelPage(Enum optId, OptionContext optContext)
            : base(optId, optContext)
        {
            SuspendLayout();
            Controls.AddRange(new Control[] { _displayNameControl, _descriptionControl });
            ResumeLayout(false);
        }

        public void Add(OptionControl oc)
        {
            _options.Add(oc);
            Controls.Add(oc);
            // Each child change raises the page's OnValueChanged once, so a listener on the page
            // hears about any child.
            oc.ValueChanged += delegate { OnValueChanged(); };
            PerformLayout();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            int top = BeginLayout();
            bool first = true;
            foreach (OptionControl oc in _options)
            {
                // The first child sits right at the top BeginLayout returns; later ones get a
                // vertical gap unless they ask to suppress it. With top 10, children 30 high and a
                // gap of 6, they span 10 to 40 and 46 to 76.
                top += (first || oc.SuppressTopMargin) ? 0 : Ui.vOptionMargin;
                oc.Location = new Point(0, top);
                // The width is set before PerformLayout so the child works out its height at the
                // new width, and its Bottom is read only after that.
                oc.Width = ClientSize.Width;
                oc.PerformLayout();
                top = oc.Bottom;
                first = false;
            }
            // The page's height follows from the bottom of the last child, or from the header
            // alone when there are none.
            EndLayout(top);
            base.OnLayout(levent);
        }

        protected override void OnReset()
        {
            foreach (OptionControl oc in _options)
                oc.Reset();
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
            foreach (OptionControl oc in _options)
                oc.OptionDefaultToValues(values);
        }

        public override void OptionToValues(OptionDictionary values)
        {
            foreach (OptionControl oc in _options)
                oc.OptionToValues(values);
        }

        public override void ValuesToOption(OptionDictionary values)
        {
            foreach (OptionControl oc in _options)
                oc.ValuesToOption(values);
        }

        public override OptionControl OptionControlById(string id)
        {
            foreach (OptionControl oc in _options)
            {
                // The search is depth first in Add order, and the first child that finds the id
                // wins before the page checks its own.
                OptionControl found = oc.OptionControlById(id);
                if (found != null)
                    return found;
            }
            return base.OptionControlById(id);
        }

        public override string CollectId(HashSet<string> idSet)
        {
            foreach (OptionControl oc in _options)
            {
                // The first non-null string any child returns ends the walk and is passed up
                // unchanged; only when none returns one does the page check itself.
                string idColl = oc.CollectId(idSet);
                if (idColl != null)
                    return idColl;
            }
            return base.CollectId(idSet);
        }
    }
}
