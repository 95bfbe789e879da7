/*
 * Shows only a display name and description with no value of its own: reset and all three option
 * dictionary methods do nothing, so the option is never stored or loaded.
 */
using System;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    /// <summary>
    /// A control to show nothing.
    /// It is exclusively tell users that something is presented.
    /// </summary>
    public sealed class OptionVoid
        : OptionControl
    {
        public OptionVoid(Enum optId, OptionContext optContext)
            : this(optId.ToString(), optContext)
        {
        }

        public OptionVoid(String id, OptionContext optContext)
            : base(id, optContext)
        {
            SuspendLayout();

            // Nothing inside can take input, so the row is skipped when tabbing.
            TabStop = false;

            // MUST: Only add once
            Controls.AddRange(new Control[] {
                _displayNameControl,
                _descriptionControl,
            });
            ResumeLayout(false);
        }

        protected sealed override void OnLayout(LayoutEventArgs levent)
        {
            int vPos = BeginLayout();
            // A positive vPos is shortened by one vMargin before it goes to EndLayout; 0 is left
            // as is, so the height never goes negative.
            if (vPos > 0)
            {
                vPos -= Ui.vMargin;
            }

            EndLayout(vPos);
            base.OnLayout(levent);
        }

        protected override void OnReset()
        {
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
        }

        public override void OptionToValues(OptionDictionary values)
        {
        }

        public override void ValuesToOption(OptionDictionary values)
        {
        }
    }
}
