using System.Collections.Generic;
using System.Windows.Forms;

namespace Valdevia
{
    /// <summary>
    /// A vertical list of check boxes, each with its own text colour. ItemClicked is raised when
    /// the user clicks an item, after its Checked state has changed; setting Checked from code
    /// raises nothing.
    /// </summary>
    public class CheckList : UserControl
    {
        public delegate void ObjectDelegate(CheckList sender, object ctx);

        public event ObjectDelegate ItemClicked;

        private List<CheckBox> items = new List<CheckBox>();
        private FlowLayoutPanel pnlItems = new FlowLayoutPanel();

        public CheckList()
        {
            pnlItems.Dock = DockStyle.Fill;
            pnlItems.FlowDirection = FlowDirection.TopDown;
            pnlItems.WrapContents = false;
            pnlItems.AutoScroll = true;
            Controls.Add(pnlItems);
        }

        /// <summary>
        /// Adds an item at the end of the list; ctx is handed back by ItemClicked.
        /// </summary>
        public void AddItem(string text, object ctx)
        {
            CheckBox item = new CheckBox();
            item.Text = text;
            item.Tag = ctx;
            item.AutoSize = true;
            item.Click += new System.EventHandler(item_Click);
            items.Add(item);
            pnlItems.Controls.Add(item);
        }

        /// <summary>
        /// The item at the given position, counted from 0 in the order the items were added.
        /// </summary>
        public CheckBox GetItem(int index)
        {
            return items[index];
        }

        public void EnableItem(int index, bool enabled)
        {
            items[index].Enabled = enabled;
        }

        public void ClearItems()
        {
            pnlItems.Controls.Clear();
            foreach (CheckBox item in items)
                item.Dispose();
            items.Clear();
        }

        private void item_Click(object sender, System.EventArgs e)
        {
            if (ItemClicked != null)
                ItemClicked(this, ((CheckBox)sender).Tag);
        }
    }
}
