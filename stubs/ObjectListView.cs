// Stand-in for the ObjectListView library (namespace BrightIdeasSoftware), written from this
// program's calls: a ListView whose items are built from model objects through its columns'
// getters, with sorting, groups, an empty-list message and an owner-drawn tile view. DataListView
// takes its objects from a data source and rebuilds whenever that list changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    /// <summary>
    /// Draws a whole item of the tile view.
    /// </summary>
    public abstract class BaseRenderer
    {
        public abstract void RenderItem(DrawListViewItemEventArgs e, Graphics g, Rectangle itemBounds, object rowObject);
    }

    public class OLVColumn : ColumnHeader
    {
        bool m_isVisible = true;

        public string AspectName { get; set; }
        public Func<object, object> AspectGetter { get; set; }
        public Func<object, object> ImageGetter { get; set; }
        public Func<object, object> GroupKeyGetter { get; set; }
        public Func<object, string> GroupKeyToTitleConverter { get; set; }

        /// <summary>
        /// A hidden column takes no width.
        /// </summary>
        public bool IsVisible
        {
            get { return m_isVisible; }
            set
            {
                m_isVisible = value;
                if (!value)
                    Width = 0;
            }
        }

        /// <summary>
        /// The AspectGetter's value, else the model's property named by AspectName.
        /// </summary>
        public object GetValue(object rowObject)
        {
            if (AspectGetter != null)
                return AspectGetter(rowObject);
            PropertyDescriptor property = AspectName == null ? null : TypeDescriptor.GetProperties(rowObject)[AspectName];
            return property == null ? null : property.GetValue(rowObject);
        }
    }

    public class OLVListItem : ListViewItem
    {
        public OLVListItem(object rowObject)
        {
            RowObject = rowObject;
        }

        public object RowObject { get; private set; }
    }

    public class ObjectListView : ListView, ISupportInitialize
    {
        readonly Label m_emptyListLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        BaseRenderer m_itemRenderer;
        IEnumerable m_objects;
        OLVColumn m_sortColumn;
        SortOrder m_sortOrder;
        int m_frozen;
        bool m_building;

        public ObjectListView()
        {
            Controls.Add(m_emptyListLabel);
            SelectedIndexChanged += (sender, e) =>
            {
                if (!m_building && SelectionChanged != null)
                    SelectionChanged(this, EventArgs.Empty);
            };
            DrawItem += (sender, e) =>
            {
                e.DrawDefault = View != View.Tile;
                if (!e.DrawDefault)
                    m_itemRenderer.RenderItem(e, e.Graphics, e.Bounds, ((OLVListItem)e.Item).RowObject);
            };
            DrawSubItem += (sender, e) => e.DrawDefault = true;
            DrawColumnHeader += (sender, e) => e.DrawDefault = true;
        }

        public event EventHandler SelectionChanged;

        public List<OLVColumn> AllColumns { get; } = new List<OLVColumn>();
        public Action<OLVListItem> RowFormatter { get; set; }

        public string EmptyListMsg
        {
            get { return m_emptyListLabel.Text; }
            set { m_emptyListLabel.Text = value; }
        }

        public Font EmptyListMsgFont
        {
            get { return m_emptyListLabel.Font; }
            set { m_emptyListLabel.Font = value; }
        }

        /// <summary>
        /// Draws the items of the tile view.
        /// </summary>
        public BaseRenderer ItemRenderer
        {
            get { return m_itemRenderer; }
            set
            {
                m_itemRenderer = value;
                OwnerDraw = value != null;
            }
        }

        public IList SelectedObjects
        {
            get { return SelectedItems.Cast<OLVListItem>().Select(item => item.RowObject).ToList(); }
        }

        /// <summary>
        /// The model of the selected item, or null unless exactly one is selected.
        /// </summary>
        public object SelectedObject
        {
            get { return SelectedItems.Count == 1 ? ((OLVListItem)SelectedItems[0]).RowObject : null; }
        }

        public object GetSelectedObject()
        {
            return SelectedObject;
        }

        protected IEnumerable Objects
        {
            get { return m_objects; }
            set
            {
                m_objects = value;
                BuildList();
            }
        }

        /// <summary>
        /// Holds the items as they are until the matching Unfreeze, which rebuilds them.
        /// </summary>
        public void Freeze()
        {
            m_frozen++;
        }

        public void Unfreeze()
        {
            if (--m_frozen == 0)
                BuildList();
        }

        void ISupportInitialize.BeginInit()
        {
            Freeze();
        }

        void ISupportInitialize.EndInit()
        {
            Unfreeze();
        }

        public void Sort(OLVColumn column, SortOrder order)
        {
            m_sortColumn = column;
            m_sortOrder = order;
            BuildList();
        }

        /// <summary>
        /// Makes an item a model: its text from each column, its image from the first column's
        /// ImageGetter, its group from the sort column's group key when ShowGroups is on, then the
        /// RowFormatter. The sort keeps the models' order among equal values, and the models that
        /// were selected stay selected.
        /// </summary>
        protected void BuildList()
        {
            if (m_frozen > 0)
                return;
            IEnumerable<object> models = m_objects == null ? new object[0] : m_objects.Cast<object>().ToList();
            if (m_sortColumn != null)
                models = m_sortOrder == SortOrder.Descending ? models.OrderByDescending(m_sortColumn.GetValue) : models.OrderBy(m_sortColumn.GetValue);
            bool grouped = ShowGroups && m_sortColumn != null && m_sortColumn.GroupKeyGetter != null;
            IList selected = SelectedObjects;

            m_building = true;
            BeginUpdate();
            Items.Clear();
            Groups.Clear();
            foreach (object model in models)
            {
                OLVListItem item = new OLVListItem(model);
                for (int i = 0; i < Columns.Count; i++)
                {
                    OLVColumn column = Columns[i] as OLVColumn;
                    string text = column == null ? "" : Convert.ToString(column.GetValue(model));
                    if (i == 0)
                        item.Text = text;
                    else
                        item.SubItems.Add(text);
                }
                OLVColumn first = Columns.Count > 0 ? Columns[0] as OLVColumn : null;
                object image = first != null && first.ImageGetter != null ? first.ImageGetter(model) : null;
                if (image is int)
                    item.ImageIndex = (int)image;
                if (grouped)
                {
                    object key = m_sortColumn.GroupKeyGetter(model);
                    string title = m_sortColumn.GroupKeyToTitleConverter != null ? m_sortColumn.GroupKeyToTitleConverter(key) : Convert.ToString(key);
                    item.Group = Groups[title] ?? Groups.Add(title, title);
                }
                if (RowFormatter != null)
                    RowFormatter(item);
                Items.Add(item);
                item.Selected = selected.Contains(model);
            }
            EndUpdate();
            m_building = false;
            m_emptyListLabel.Visible = Items.Count == 0;
        }
    }

    /// <summary>
    /// Shows the rows of its DataSource (a BindingSource or a DataView), rebuilt whenever that
    /// list changes: a filter, a sort, a row added, changed or removed.
    /// </summary>
    public class DataListView : ObjectListView
    {
        object m_dataSource;

        public object DataSource
        {
            get { return m_dataSource; }
            set
            {
                if (m_dataSource is IBindingList)
                    ((IBindingList)m_dataSource).ListChanged -= OnListChanged;
                m_dataSource = value;
                if (value is IBindingList)
                    ((IBindingList)value).ListChanged += OnListChanged;
                Objects = value as IEnumerable;
            }
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            BuildList();
        }
    }
}
