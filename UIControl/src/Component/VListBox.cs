using System.Drawing;
using System.Windows.Forms;

namespace UIControl.Component
{
    /// <summary>
    /// 虚拟列表：只保存行数，每行的文字由DrawItem事件绘制
    /// </summary>
    public class VListBox : ListBox
    {
        /// <summary>
        /// The number of rows. Rows are added or removed at the end, so the selection stays
        /// where it is when it still exists.
        /// </summary>
        public int Count
        {
            get { return Items.Count; }
            set
            {
                BeginUpdate();
                while (Items.Count > value)
                    Items.RemoveAt(Items.Count - 1);
                while (Items.Count < value)
                    Items.Add(Items.Count);
                EndUpdate();
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = ItemHeight;
            base.OnMeasureItem(e);
        }

        /// <summary>
        /// Draws one row with the list's own colours, highlighted when selected.
        /// </summary>
        public void DefaultDrawItem(DrawItemEventArgs e, string text)
        {
            if (e.Index < 0)
                return;
            e.DrawBackground();
            bool selected = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
            TextRenderer.DrawText(e.Graphics, text, e.Font ?? Font, e.Bounds,
                selected ? SystemColors.HighlightText : ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }
    }
}
