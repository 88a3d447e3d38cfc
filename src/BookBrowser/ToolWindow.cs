using System;
using WeifenLuo.WinFormsUI.Docking;

namespace BookBrowser
{
    /// <summary>
    /// Base of the docked windows. m_timer defers work: when it elapses, on the window's own
    /// thread, it stops, clears m_callback and runs what m_callback held.
    /// </summary>
    public class ToolWindow : DockContent
    {
        protected System.Timers.Timer m_timer = new System.Timers.Timer();
        protected Action m_callback;

        public ToolWindow()
        {
            m_timer.SynchronizingObject = this;
            m_timer.Elapsed += (sender, e) =>
            {
                m_timer.Stop();
                Action callback = m_callback;
                m_callback = null;
                if (callback != null)
                    callback();
            };
        }
    }
}
