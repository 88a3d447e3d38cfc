// Stand-in for the DockPanelSuite docking library (namespace WeifenLuo.WinFormsUI.Docking), written
// from this program's calls around the library's own DockContentEventArgs and DockWindowCollection
// in src/WeifenLuo. Each side window docks to its edge beside a splitter and shows its contents as
// tabs; it has no floating, auto-hide, drag docking or themes.
using System;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
    public enum DockState
    {
        Unknown, Float, DockTopAutoHide, DockLeftAutoHide, DockBottomAutoHide, DockRightAutoHide,
        Document, DockTop, DockLeft, DockBottom, DockRight, Hidden
    }

    public interface IDockContent
    {
        DockState DockState { get; }
    }

    /// <summary>
    /// A form shown inside a dock window's tab. Show puts it in the window of a dock state, Hide
    /// takes it out; both raise DockStateChanged.
    /// </summary>
    public class DockContent : Form, IDockContent
    {
        DockState m_dockState = DockState.Unknown;
        DockWindow m_window;
        string m_tabText;

        public DockContent()
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = DockStyle.Fill;
        }

        public DockState ShowHint { get; set; }
        public double AutoHidePortion { get; set; }
        public DockState DockState { get { return m_dockState; } }
        public bool IsHidden { get { return m_dockState == DockState.Hidden; } }
        public event EventHandler DockStateChanged;

        public string TabText
        {
            get { return m_tabText ?? Text; }
            set
            {
                m_tabText = value;
                if (Parent is TabPage)
                    Parent.Text = value;
            }
        }

        public void Show(DockPanel dockPanel)
        {
            Show(dockPanel, ShowHint);
        }

        public void Show(DockPanel dockPanel, DockState dockState)
        {
            if (dockState == DockState.Hidden)
            {
                Hide();
                return;
            }
            DockWindow window = dockPanel.DockWindows[dockState];
            if (m_window != window)
            {
                if (m_window != null)
                    m_window.Remove(this);
                m_window = window;
                window.Add(this);
            }
            window.Select(this);
            base.Show();
            SetDockState(dockState);
        }

        public new void Hide()
        {
            if (m_window != null)
                m_window.Remove(this);
            m_window = null;
            base.Hide();
            SetDockState(DockState.Hidden);
        }

        void SetDockState(DockState dockState)
        {
            if (m_dockState == dockState)
                return;
            m_dockState = dockState;
            if (DockStateChanged != null)
                DockStateChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The area of one dock state: a tab a content, hidden with its splitter while it holds none.
    /// </summary>
    public class DockWindow : Panel
    {
        readonly TabControl m_tabs = new TabControl();
        readonly Splitter m_splitter;

        internal DockWindow(DockPanel dockPanel, DockState dockState)
        {
            m_tabs.Dock = DockStyle.Fill;
            Controls.Add(m_tabs);
            Visible = false;
            switch (dockState)
            {
                case DockState.DockLeft: Dock = DockStyle.Left; Width = 300; break;
                case DockState.DockRight: Dock = DockStyle.Right; Width = 450; break;
                case DockState.DockTop: Dock = DockStyle.Top; Height = 150; break;
                case DockState.DockBottom: Dock = DockStyle.Bottom; Height = 150; break;
                default: Dock = DockStyle.Fill; break;
            }
            if (dockState != DockState.Document)
            {
                // Added before the window, so the window docks at the edge and the splitter inside.
                m_splitter = new Splitter { Dock = Dock, Visible = false };
                dockPanel.Controls.Add(m_splitter);
            }
            dockPanel.Controls.Add(this);
        }

        internal void Add(DockContent content)
        {
            TabPage page = new TabPage(content.TabText);
            page.Controls.Add(content);
            m_tabs.TabPages.Add(page);
            SetShown(true);
        }

        internal void Remove(DockContent content)
        {
            TabPage page = (TabPage)content.Parent;
            page.Controls.Remove(content);
            m_tabs.TabPages.Remove(page);
            SetShown(m_tabs.TabPages.Count > 0);
        }

        internal void Select(DockContent content)
        {
            m_tabs.SelectedTab = (TabPage)content.Parent;
        }

        void SetShown(bool shown)
        {
            Visible = shown;
            if (m_splitter != null)
                m_splitter.Visible = shown;
        }
    }

    /// <summary>
    /// Fills its parent with the document window and a window on each side.
    /// </summary>
    public class DockPanel : Panel
    {
        public DockPanel()
        {
            DockWindows = new DockWindowCollection(this);
        }

        public DockWindowCollection DockWindows { get; private set; }
    }
}
