/*
 * Abstract base for a single option editor. It builds header, prefix and description labels from
 * translated text keyed by Id. Subclasses add those labels to their Controls and, inside OnLayout,
 * call BeginLayout, then LayoutResetButton, then EndLayout to stack them and size the control.
 * Property setters re-run layout when a value changes. Subclasses move values to and from an
 * OptionDictionary and restore defaults in OnReset. A value change raises PreValueChanged and then
 * ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace OptionControls
{
    abstract public class OptionControl
        : UserControl
    {
        private ToolTip _toolTip;
        private bool _suppressTopMargin;
        /// <summary>
        /// These labels are created here but not added to Controls; each subclass adds them and
        /// positions them through BeginLayout and EndLayout.
        /// </summary>
        protected ControlExtensions.ControlHeaderLabel _displayNameControl;
        private string _displayName;
        protected readonly ControlExtensions.ControlLabel _prefix;
        protected ControlExtensions.ControlDescription _descriptionControl;
        private string _description;
        private bool _readonly;
        private EventHandler _onValueChanged;

        abstract protected void OnReset();

        // sub classes must implement conversion methods
        abstract public void OptionDefaultToValues(OptionDictionary values);
        abstract public void OptionToValues(OptionDictionary values);
        abstract public void ValuesToOption(OptionDictionary values);

        public string Id { get; private set; }
        public OptionContext Context { get; private set; }

        /// <summary>
        /// Id becomes the enum member's name, so every text key below starts with that name.
        /// </summary>
        public OptionControl(Enum optId, OptionContext optContext)
            : this(optId.ToString(), optContext)
        { }

        /// <summary>
        /// The reset button shows only while both this flag and _individualResetButtons are true
        /// (see OptionShowResetButton).
        /// </summary>
        private bool _showResetButton = true;
        public OptionControl(string id, OptionContext optContext)
        {
            Id = id;
            Context = optContext;

            DoubleBuffered = true;
            // The DisplayName and Description setters call PerformLayout, and _descriptionControl
            // is still null when DisplayName is set. Suspending layout defers those calls, so
            // EndLayout cannot run against a null description label during construction.
            SuspendLayout();

            _displayNameControl = new ControlExtensions.ControlHeaderLabel()
            {
                Name = "optionHeader",
                RightMargin = 0,
                TabStop = false,
            };

            _prefix = new ControlExtensions.ControlLabel()
            {
                Name = "optionPrefix",
                Text = optContext.GetTranslatedText(Id + ".Prefix", null),
                TabStop = false,
            };

            // The second argument is Id only when the prefix text is empty, otherwise an empty
            // string. An empty name makes BeginLayout hide the header and reserve no height for
            // it.
            DisplayName = optContext.GetTranslatedText(Id + ".DisplayName", String.IsNullOrEmpty(_prefix.Text) ? Id : "");

            _descriptionControl = new ControlExtensions.ControlDescription
            {
                Name = "optionDescription",
                AutoSize = false,
                TabStop = false,
            };

            Description = optContext.GetTranslatedText(Id + ".Description", null);

            // Passing false leaves the deferred layout pending; subclasses add their children and
            // then lay out themselves.
            ResumeLayout(false);
        }

        private bool _individualResetButtons = true;

        protected override void Dispose(bool disposing)
        {
            if (disposing && _toolTip != null)
            {
                _toolTip.Dispose();
                _toolTip = null;
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Places the header at the top and returns the first free y for content. For example, a
        /// header 20 px high returns 20 + vMargin, and a control with no display name returns 0.
        /// </summary>
        protected int BeginLayout()
        {
            bool noName = String.IsNullOrEmpty(DisplayName);

            _displayNameControl.Location = new Point(0, 0);
            _displayNameControl.Size = noName
                                     ? new Size(ClientSize.Width, 0)
                                     : _displayNameControl.GetPreferredSize(new Size(ClientSize.Width, 1));
            _displayNameControl.Visible = !noName;
            return noName ? 0 : _displayNameControl.Bottom + ControlExtensions.Ui.vMargin;
        }

        /// <summary>
        /// Each argument is the bottom of one content column; the tallest one wins, so (30, 45)
        /// gives vPos 45. The margin is added only when a description follows content. Without a
        /// description the size is empty, so the bottom equals vPos.
        /// </summary>
        protected void EndLayout(params int[] vPosList)
        {
            bool  hasDescription = !String.IsNullOrEmpty(Description);
            int vPos = 0;
            for (int i = 0; i < vPosList.Length; i++)
                if (vPos < vPosList[i])
                    vPos = vPosList[i];
            if (hasDescription && vPos > 0)
                vPos += ControlExtensions.Ui.vMargin;
            int hPos = ControlExtensions.Ui.indent;
            int width = ClientSize.Width;
            var s = hasDescription ? _descriptionControl.GetPreferredSize(new Size(width - hPos, 1)) :  Size.Empty;
            _descriptionControl.Bounds = new Rectangle(new Point(hPos, vPos), s);
            _descriptionControl.Visible = hasDescription;
            // Only the height changes. This is the height OptionPanel reads through Height and
            // Bottom when stacking controls.
            ClientSize = new Size(ClientSize.Width, _descriptionControl.Bottom);
        }

        private void ResetButtonClick(object sender, EventArgs e)
        {
            this.OnReset();
        }
        protected Button CreateResetButton()
        {
            return CreateResetButton(ResetButtonClick);
        }
        protected Button CreateResetButton(EventHandler eh)
        {
            var resetButton = new Button
            {
                AutoSize = false,
                Name = "resetButton",
                FlatStyle = FlatStyle.Standard,
            };
            resetButton.Click += eh;
            resetButton.Image = ControlExtensions.Ui.resetButtonImage;
            // Removing '&' strips the mnemonic marker, so the tooltip shows the plain command
            // text.
            ToolTip.SetToolTip(resetButton, ControlExtensions.Ui.GetTranslatedText("Command.Reset").Replace("&", ""));
            return resetButton;
        }

        /// <summary>
        /// Needs resetButton to be parented already, because its x position comes from the parent's
        /// client width. Returns the right edge left for other content: width - hMargin - button
        /// width when the button is shown, or the full width when it is hidden. A hidden button
        /// gets zero size at x = width.
        /// </summary>
        protected int LayoutResetButton(Button resetButton, int vPos)
        {
            bool showResetButon = OptionShowResetButton();

            resetButton.Visible = showResetButon;
            resetButton.Size = showResetButon
                             ? new Size(ControlExtensions.Ui.baseIconButtonWidth,
                                        ControlExtensions.Ui.baseIconButtonHeight)
                             : new Size(0, 0);

            var width = resetButton.Parent.ClientSize.Width;
            resetButton.Location = new Point(width - resetButton.Width, vPos);
            return width - (showResetButon ? ControlExtensions.Ui.hMargin + resetButton.Width : 0);
        }

        /// <summary>
        /// Created on first use and disposed in Dispose.
        /// </summary>
        protected ToolTip ToolTip => _toolTip ?? (_toolTip = new ToolTip());

        public bool SuppressTopMargin
        {
            get => _suppressTopMargin;
            set
            {
                if (_suppressTopMargin != value)
                {
                    _suppressTopMargin = value;
                    PerformLayout();
                }
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    _displayNameControl.Text = value;
                    OnDisplayNameChanged();
                    PerformLayout();
                }
            }
        }

        protected virtual void OnDisplayNameChanged()
        {
        }

        public string Prefix
        {
            get => _prefix.Text;
            set
            {
                if (value != _prefix.Text)
                {
                    _prefix.Text = value;
                    PerformLayout();
                }
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    _descriptionControl.Text = value;
                    OnDescriptionChanged();
                    PerformLayout();
                }
            }
        }

        protected virtual void OnDescriptionChanged()
        {
        }

        public bool ReadOnly
        {
            get => _readonly;
            set
            {
                if (_readonly != value)
                {
                    _readonly = value;
                    // Disabling the whole UserControl also disables its children, including the
                    // reset button.
                    Enabled = !ReadOnly;
                    OnReadOnlyChanged();
                    PerformLayout();
                }
            }
        }

        protected virtual void OnReadOnlyChanged()
        {
        }

        public event EventHandler ValueChanged
        {
            add => _onValueChanged += value;
            remove => _onValueChanged -= value;
        }
        public event OptionValueEventHandler PreValueChanged;
        /// <summary>
        /// Both events are raised with this as the sender, PreValueChanged first; subclasses that
        /// override should call the base to keep both notifications.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            if (PreValueChanged != null)
                PreValueChanged(this, new OptionValueEventArgs());
            if (_onValueChanged != null)
                _onValueChanged(this, EventArgs.Empty);
        }

        public bool ShowResetButton
        {
            get => _showResetButton;
            set
            {
                _showResetButton = value;
                PerformLayout();
            }
        }
        public bool OptionShowResetButton()
        {
            return ShowResetButton && IndividualResetButtons;
        }
        public bool IndividualResetButtons
        {
            get => _individualResetButtons;
            set
            {
                if (_individualResetButtons != value)
                {

                    _individualResetButtons = value;
                    PerformLayout();
                }
            }
        }

        public void Reset()
        {
            OnReset();
        }

        /// <summary>
        /// The request is only logged and marked handled, so no further help processing takes
        /// place.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            ControlExtensions.Ui.Debug("Got Help Request: " + Id);
            hevent.Handled = true;
        }

        /// <summary>
        /// The base implementation matches only this control's own Id and returns null for any
        /// other id.
        /// </summary>
        public virtual OptionControl OptionControlById(string id)
        {
            return (id == Id) ? this : null;
        }
        /// <summary>
        /// Detects duplicate Ids across controls sharing one set. The first control with Id "A"
        /// adds it and returns null; a later control with the same Id returns "A".
        /// </summary>
        public virtual string CollectId(HashSet<string> idSet)
        {
            if (idSet.Contains(Id))
                return Id;
            idSet.Add(Id);
            return null;
        }

    }
}
