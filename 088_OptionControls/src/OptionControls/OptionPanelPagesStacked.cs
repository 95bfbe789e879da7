/*
 * Holds a set of option pages laid over each other, of which at most one is visible at a time,
 * chosen by SelectedIndex. Pages start hidden when added, and layout sizes all of them, visible or
 * not, to the full width and gives the stack the height of the tallest page. Value export, import,
 * reset and identifier lookups are forwarded to every page, not just the visible one, and a value
 * change on any page is raised again as a change of the stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using PaintDotNet;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using ControlExtensions;

namespace OptionControls
{
    // stack of OptionPanelPage controls, only the selected page is visible
    public sealed class OptionPanelPagesStacked :
              OptionControl,
              IEnumerable<OptionPanelPage>
    {
        List<OptionPanelPage> _octpList = null; 
     
        public OptionPanelPagesStacked(Enum optId,
                                OptionContext optContext) : base(optId, optContext)
        {
           SuspendLayout();

           DoubleBuffered = true;
           _octpList = new List<OptionPanelPage>();

           Controls.AddRange(new Control[] {
                         });
           ResumeLayout(false);
        }

        public void Add(OptionPanelPage oc)
        {
           Ui.Debug("OptionPagesStacked: Add " + oc.Id);

           SuspendLayout();
           _octpList.Add(oc);
           oc.Visible = false; // on adding always invisible
           Controls.Add(oc);
           ResumeLayout(false);

           oc.ValueChanged += OptionPage_ValueChanged;
        }

        public IEnumerator<OptionPanelPage> GetEnumerator()
        {
           foreach (OptionPanelPage oc in _octpList)
               yield return oc;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
           return GetEnumerator();
        }

        void OptionPage_ValueChanged(object sender, EventArgs e)
        {
           OnValueChanged();
        }

        int _selectedIndex = -1;

        public int SelectedIndex
        {
           get
           {
              return _selectedIndex;
           }

           set
           {
              // Any index outside the valid range gives -1: with three pages, setting 5 hides the
              // visible page and leaves none shown.
              if (value < 0 || value >= Controls.Count)
                 value = -1; // no selection

              if (value != _selectedIndex)
              {
                 // Only the previously selected page is hidden and only the new one shown, so the
                 // other pages keep their Visible state.
                 if (_selectedIndex != -1)
                    _octpList[_selectedIndex].Visible = false;
                 if (value != -1)
                    _octpList[value].Visible = true;

                 _selectedIndex = value;
              }
           }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
           int hMax = 0;

           // Each child is cast to OptionControl, so only option controls may be added as
           // children.
           foreach (OptionControl oc in Controls)
           {
              oc.Location = new Point(0, 0);
              oc.Width = ClientSize.Width;
              oc.PerformLayout();
              if (oc.Height > hMax)
                 hMax = oc.Height;
           } 
           // Using the tallest page keeps the stack's height the same when the selection changes.
           ClientSize = new Size(ClientSize.Width, hMax);

           base.OnLayout(levent);
        }

        protected override void OnReset()
        {
           foreach (OptionPanelPage oc in _octpList)
              oc.Reset();
        }

        public override void OptionDefaultToValues(OptionDictionary values)
        {
           foreach (OptionPanelPage oc in _octpList)
              oc.OptionDefaultToValues(values);
        }

        public override void OptionToValues(OptionDictionary values)
        {
           foreach (OptionPanelPage oc in _octpList)
              oc.OptionToValues(values);
        }

        public override void ValuesToOption(OptionDictionary values)
        {
           foreach (OptionPanelPage oc in _octpList)
           {
              Ui.Debug(Id + ": Set option " + oc.Id);
              try
              {
                 oc.ValuesToOption(values);
              }
              catch (Exception ex)
              {
                 // The page id becomes the message of the new exception and the original is kept
                 // as its inner exception, so a failed import names the page.
                 throw new Exception(oc.Id, ex);
              }
           }
        }

        /// <summary>
        /// Searches the pages first and uses the base lookup only when no page matches.
        /// </summary>
        public override OptionControl OptionControlById(string id)
        {
            OptionControl ocb = null;
            foreach (OptionPanelPage oc in _octpList)
            {
               ocb = oc.OptionControlById(id);
               if (ocb != null)
                  return ocb;
            }
            return base.OptionControlById(id);
        }

        /// <summary>
        /// Returns the first collision reported by a page at once, without checking the remaining
        /// pages or the base identifier.
        /// </summary>
        public override string CollectId(HashSet<string> idSet)
        {
            string idColl = null;
            foreach (OptionPanelPage oc in _octpList)
            {
               idColl = oc.CollectId(idSet);
               if (idColl != null)
                  return idColl;
            }
            return base.CollectId(idSet);
        }
    }
}
