/*
 * Holds exactly one DockWindow for each docking area of a DockPanel and maps any DockState onto
 * the window that hosts it.
 */
using System;
using System.Collections.Generic;

namespace WeifenLuo.WinFormsUI.Docking
{
    public class DockWindowCollection : System.Collections.ObjectModel.ReadOnlyCollection<DockWindow>
    {
        /// <summary>
        /// The order of the five windows is fixed, because the indexer below picks them by
        /// position: Document, left, right, top, bottom.
        /// </summary>
        internal DockWindowCollection(DockPanel dockPanel) : base(new List<DockWindow>())
        {
            this.Items.Add(new DockWindow(dockPanel, DockState.Document));
            this.Items.Add(new DockWindow(dockPanel, DockState.DockLeft));
            this.Items.Add(new DockWindow(dockPanel, DockState.DockRight));
            this.Items.Add(new DockWindow(dockPanel, DockState.DockTop));
            this.Items.Add(new DockWindow(dockPanel, DockState.DockBottom));
        }

        /// <summary>
        /// Each auto-hide state maps to the window on its own side, so DockLeftAutoHide gives the
        /// same window as DockLeft. Any state not named here throws ArgumentOutOfRangeException.
        /// </summary>
        public DockWindow this[DockState dockState]
        {
            get
            {
                if (dockState == DockState.Document)
                    return Items[0];
                else if (dockState == DockState.DockLeft || dockState == DockState.DockLeftAutoHide)
                    return Items[1];
                else if (dockState == DockState.DockRight || dockState == DockState.DockRightAutoHide)
                    return Items[2];
                else if (dockState == DockState.DockTop || dockState == DockState.DockTopAutoHide)
                    return Items[3];
                else if (dockState == DockState.DockBottom || dockState == DockState.DockBottomAutoHide)
                    return Items[4];
                else
                    throw (new ArgumentOutOfRangeException());
            }
        }
    }
}
