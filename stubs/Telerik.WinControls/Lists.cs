// Stand-in for Telerik.WinControls.UI.RadDropDownList (a WinForms ComboBox of RadListDataItems),
// RadListView (a WinForms ListView with check boxes) and RadGridView.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.UI.Data;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Wraps the WinForms ComboBox and ListView. RadDropDownList keeps shownIndex as the last
    /// accepted pick and uses a quiet flag so that its own selections skip SelectedIndexChanging.
    /// RadListView turns the native ItemCheck and ItemChecked events into its cancellable and
    /// after-the-fact check events.
    /// </summary>
    public enum RadDropDownStyle { DropDown, DropDownList }

    public class RadListDataItem
    {
        public RadListDataItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }

        public object Value { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class RadListDataItemCollection : IEnumerable<RadListDataItem>
    {
        private readonly ComboBox.ObjectCollection items;

        internal RadListDataItemCollection(ComboBox.ObjectCollection items)
        {
            this.items = items;
        }

        public int Count { get { return items.Count; } }

        public RadListDataItem this[int index] { get { return (RadListDataItem)items[index]; } }

        public void Add(RadListDataItem item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<RadListDataItem> GetEnumerator()
        {
            foreach (object item in items)
                yield return (RadListDataItem)item;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A user's pick raises SelectedIndexChanging first; a cancelled pick goes back to the previous
    /// item. Setting SelectedValue selects the item with that Value without raising it.
    /// </summary>
    public class RadDropDownList : ComboBox
    {
        private int shownIndex = -1;
        private bool quiet;

        public event PositionChangingEventHandler SelectedIndexChanging;

        public new RadListDataItemCollection Items { get { return new RadListDataItemCollection(base.Items); } }

        public new RadDropDownStyle DropDownStyle
        {
            get { return base.DropDownStyle == ComboBoxStyle.DropDownList ? RadDropDownStyle.DropDownList : RadDropDownStyle.DropDown; }
            set { base.DropDownStyle = value == RadDropDownStyle.DropDownList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown; }
        }

        public new object SelectedValue
        {
            get { return SelectedIndex >= 0 ? Items[SelectedIndex].Value : null; }
            set
            {
                for (int i = 0; i < Items.Count; i++)
                    if (Equals(Items[i].Value, value))
                    {
                        selectQuietly(i);
                        return;
                    }
                selectQuietly(-1);
            }
        }

        private void selectQuietly(int index)
        {
            quiet = true;
            try
            {
                SelectedIndex = index;
                shownIndex = index;
            }
            finally
            {
                quiet = false;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (!quiet && SelectedIndex != shownIndex && SelectedIndex >= 0)
            {
                PositionChangingCancelEventArgs changing = new PositionChangingCancelEventArgs(SelectedIndex);
                if (SelectedIndexChanging != null)
                    SelectedIndexChanging(this, changing);
                if (IsDisposed)
                    return;
                if (changing.Cancel)
                {
                    selectQuietly(shownIndex);
                    return;
                }
                shownIndex = SelectedIndex;
            }
            base.OnSelectedIndexChanged(e);
        }
    }

    public class ListViewDataItem : ListViewItem
    {
        public ListViewDataItem(object value) : base(value == null ? "" : value.ToString())
        {
            Value = value;
        }

        public object Value { get; set; }

        public ToggleState CheckState
        {
            get { return Checked ? ToggleState.On : ToggleState.Off; }
            // Indeterminate clears the check here, and the getter never returns it. Telerik's item
            // can hold that third state.
            set { Checked = value == ToggleState.On; }
        }
    }

    public class ListViewItemEventArgs : EventArgs
    {
        public ListViewItemEventArgs(ListViewDataItem item)
        {
            Item = item;
        }

        public ListViewDataItem Item { get; private set; }
    }

    public class ListViewItemCancelEventArgs : CancelEventArgs
    {
        public ListViewItemCancelEventArgs(ListViewDataItem item)
        {
            Item = item;
        }

        public ListViewDataItem Item { get; private set; }
    }

    public delegate void ListViewItemEventHandler(object sender, ListViewItemEventArgs e);

    public delegate void ListViewItemCancelEventHandler(object sender, ListViewItemCancelEventArgs e);

    public class RadListViewElement
    {
        public Color BorderColor { get; set; }
    }

    /// <summary>
    /// Checking an item raises ItemCheckedChanging (cancellable) and then ItemCheckedChanged.
    /// </summary>
    public class RadListView : ListView
    {
        private readonly RadListViewElement element = new RadListViewElement();

        public RadListView()
        {
            View = View.List;
        }

        public event ListViewItemCancelEventHandler ItemCheckedChanging;

        public event ListViewItemEventHandler ItemCheckedChanged;

        public bool ShowCheckBoxes
        {
            get { return CheckBoxes; }
            set { CheckBoxes = value; }
        }

        public RadListViewElement ListViewElement { get { return element; } }

        protected override void OnItemCheck(ItemCheckEventArgs ice)
        {
            base.OnItemCheck(ice);
            ListViewItemCancelEventArgs changing = new ListViewItemCancelEventArgs(Items[ice.Index] as ListViewDataItem);
            if (ItemCheckedChanging != null)
                ItemCheckedChanging(this, changing);
            if (changing.Cancel)
                ice.NewValue = ice.CurrentValue;
        }

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            base.OnItemChecked(e);
            if (ItemCheckedChanged != null)
                ItemCheckedChanged(this, new ListViewItemEventArgs(e.Item as ListViewDataItem));
        }
    }

    /// <summary>
    /// Only DataGridView's own members exist here. None of RadGridView's own API is present.
    /// </summary>
    public class RadGridView : DataGridView
    {
    }
}
