/*
 * Extends Button into a split button. A press in the rightmost ArrowWidth pixels opens the
 * ContextMenuStrip below the button instead of raising ButtonClick, but only while such a menu is
 * set. OnMouseDown records which part was hit in _onArrow, and OnClick reads that flag and then
 * clears it. A key press clears the flag, so keyboard clicks always go to the main part. The
 * image-name properties are copied into ImageKey as the hover, focus and enabled states change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControl.Component
{
    /// <summary>
    /// 分割按钮：主体部分触发ButtonClick，右侧箭头打开ContextMenuStrip。
    /// Click is raised for both parts first, so that a handler can prepare the menu.
    /// </summary>
    public class SplitButton : Button
    {
        /// <summary>
        /// Width in pixels of the arrow zone, shared by the hit test and the drawing so that the
        /// two line up.
        /// </summary>
        private const int ArrowWidth = 16;
        private bool _onArrow;

        public event EventHandler ButtonClick;

        /// <summary>
        /// Each value is assigned to ImageKey as it stands, so it names an image of the button's
        /// ImageList.
        /// </summary>
        public string NormalImage { get; set; }
        public string HoverImage { get; set; }
        public string ClickedImage { get; set; }
        public string FocusedImage { get; set; }
        public string DisabledImage { get; set; }

        private bool HasArrow
        {
            get { return ContextMenuStrip != null; }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // With Width 100, a press at e.X 84 or more counts as the arrow, while a press at 83
            // counts as the main part.
            _onArrow = HasArrow && e.X >= Width - ArrowWidth;
            ImageKey = ClickedImage;
            base.OnMouseDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            _onArrow = false;
            base.OnKeyDown(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // HasArrow is checked again because the menu may have been removed between the press
            // and the click.
            if (_onArrow && HasArrow)
                ContextMenuStrip.Show(this, new Point(0, Height));
            else if (ButtonClick != null)
                ButtonClick(this, e);
            _onArrow = false;
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            ImageKey = HoverImage;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // The focused image is kept after the pointer leaves a focused button.
            ImageKey = Focused ? FocusedImage : NormalImage;
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            ImageKey = Enabled ? NormalImage : DisabledImage;
            base.OnEnabledChanged(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            if (!HasArrow)
                return;
            int x = Width - ArrowWidth;
            using (var pen = new Pen(SystemColors.ControlDark))
                pevent.Graphics.DrawLine(pen, x, 4, x, Height - 5);
            // With Width 100 and Height 24 the points are (88,10), (96,10) and (92,14), a small
            // triangle pointing down.
            int cx = x + ArrowWidth / 2, cy = Height / 2;
            pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new[] {
                new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
        }
    }
}
