/*
 * Keeps a list of unit controls hosted in one panel and stretches each control to the panel's
 * width, minus the panel's left and right margins. Adding or removing a control updates both the
 * list and the panel's child controls, then lays them out again. The owning form's resize start
 * and end also trigger that layout.
 */
using DortaTor.IXNEBEX.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXNEBEXDownloader.AddRemovePanels
{
    internal class IndividualUnitControlManager : IIndividualUnitControlManager
    {

        /// <summary>
        /// Holds every unit control this manager has put into parentPanel, with no duplicates.
        /// </summary>
        private List<IndividualUnitControl> iucList;

        private Panel parentPanel;

        public IndividualUnitControlManager(Panel parentPanel)
        {
            this.parentPanel = parentPanel;
            // The panel must already sit inside a Form. Otherwise TopLevelControl cast with as
            // gives null and the next two lines throw.
            this.parentPanel.SizeChanged += Parent_SizeChanged;
            (this.parentPanel.TopLevelControl as Form).ResizeBegin += IndividualUnitControlManager_ResizeBegin;
            (this.parentPanel.TopLevelControl as Form).ResizeEnd += IndividualUnitControlManager_ResizeEnd;
            iucList = new List<IndividualUnitControl>();
        }

        private void IndividualUnitControlManager_ResizeBegin(object sender, EventArgs e)
        {
            Relayout();

        }

        private void IndividualUnitControlManager_ResizeEnd(object sender, EventArgs e)
        {
            Relayout();

        }

        public IEnumerable<IndividualUnitControl> Controls
        {
            // Returns the live list itself, so callers see later adds and removes.
            get { return iucList; }
        }

        public void AddPanel(IndividualUnitControl iuc)
        {
            if (iucList.Contains(iuc))
            {
                throw new Exception("Individual Unit Panel is already added.");
            }
            iucList.Add(iuc);
            parentPanel.Controls.Add(iuc);
            Relayout();
        }

        public void RemovePanel(IndividualUnitControl iuc)
        {
            if (!iucList.Contains(iuc))
            {
                throw new Exception("Individual Unit Panel doesn't exist.");
            }
            parentPanel.Controls.Remove(iuc);
            iucList.Remove(iuc);
            Relayout();
        }

        private void Parent_SizeChanged(object sender, EventArgs e)
        {
        }

        private void Relayout()
        {
            parentPanel.SuspendLayout();
            // SuspendLayout and ResumeLayout bracket the loop so the panel lays out once, not once
            // per width change.
            foreach (IndividualUnitControl panel in iucList)
            {
                // For example, a client width of 500 with margins of 3 on each side gives each
                // control a width of 494.
                panel.Width = parentPanel.ClientSize.Width - parentPanel.Margin.Right - parentPanel.Margin.Left;
            }
            parentPanel.ResumeLayout();

        }
    }
}
