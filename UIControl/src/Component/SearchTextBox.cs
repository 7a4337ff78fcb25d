using System;
using System.Drawing;
using System.Windows.Forms;

namespace UIControl.Component
{
    /// <summary>
    /// 带搜索图标和清除图标的搜索框；为空时显示InitText提示，提示文字不会出现在Text中
    /// </summary>
    public class SearchTextBox : UserControl
    {
        private readonly TextBox _box = new TextBox();
        private readonly Label _hint = new Label();
        private readonly PictureBox _search = new PictureBox();
        private readonly PictureBox _clear = new PictureBox();
        private Color _borderColor = Color.Gray;
        private Color _focusBorderColor = Color.Gray;
        private int _borderWidth = 1;

        public SearchTextBox()
        {
            _box.BorderStyle = BorderStyle.None;
            _hint.ForeColor = SystemColors.GrayText;
            _hint.Cursor = Cursors.IBeam;
            _hint.TextAlign = ContentAlignment.MiddleLeft;
            _search.SizeMode = _clear.SizeMode = PictureBoxSizeMode.Zoom;
            _clear.Cursor = Cursors.Hand;
            _clear.Visible = false;
            // The hint is added first, so it lies above the box; clicking it passes focus to the
            // box.
            Controls.AddRange(new Control[] { _hint, _box, _search, _clear });

            // Forwarded so that handlers on this control see edits and keys made in the inner box.
            _box.TextChanged += (o, e) => { ShowHint(); OnTextChanged(e); };
            _box.KeyDown += (o, e) => OnKeyDown(e);
            // Focus changes hide or show the hint and repaint the border in the focus colour.
            _box.GotFocus += (o, e) => { ShowHint(); Invalidate(); };
            _box.LostFocus += (o, e) => { ShowHint(); Invalidate(); };
            _hint.Click += (o, e) => _box.Focus();
            // Emptying the text raises TextChanged, which hides the clear icon.
            _clear.Click += (o, e) => { _box.Text = string.Empty; _box.Focus(); };
        }

        public string InitText
        {
            get { return _hint.Text; }
            set { _hint.Text = value; }
        }

        public override string Text
        {
            get { return _box.Text; }
            set { _box.Text = value; }
        }

        public Image SearchIcon
        {
            get { return _search.Image; }
            set { _search.Image = value; }
        }

        public Image ClearIcon
        {
            get { return _clear.Image; }
            set { _clear.Image = value; }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; Invalidate(); }
        }

        public Color FocusBorderColor
        {
            get { return _focusBorderColor; }
            set { _focusBorderColor = value; Invalidate(); }
        }

        public int BorderWidth
        {
            get { return _borderWidth; }
            // Re-lays out the children, since icon and box positions depend on the border width.
            set { _borderWidth = value; OnResize(EventArgs.Empty); }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            // The children take the same colour, so no other colour shows inside the border.
            set { base.BackColor = _box.BackColor = _hint.BackColor = value; }
        }

        private void ShowHint()
        {
            _hint.Visible = _box.Text.Length == 0 && !_box.Focused;
            _clear.Visible = _box.Text.Length > 0;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // With Height 24 and border 1: icon 18, top 3, search icon at x 3, clear icon at Width
            // - 21, box from x 24. The minimum of 1 keeps sizes positive on a very small control.
            int icon = Math.Max(1, Height - 2 * _borderWidth - 4);
            int top = _borderWidth + 2;
            _search.Bounds = new Rectangle(_borderWidth + 2, top, icon, icon);
            _clear.Bounds = new Rectangle(Width - _borderWidth - 2 - icon, top, icon, icon);
            int left = _search.Right + 3;
            int width = Math.Max(1, _clear.Left - 3 - left);
            _box.Bounds = new Rectangle(left, (Height - _box.PreferredHeight) / 2 + 1, width, _box.PreferredHeight);
            // The hint takes the full inner height: Mono draws no text in a label lower than the
            // text's own height, which is more than the box's.
            _hint.Bounds = new Rectangle(left, top, width, icon);
        }

        /// <summary>
        /// OnResize places the children, so scaling moves none of them.
        /// </summary>
        protected override bool ScaleChildren
        {
            get { return false; }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus on the control passes to the inner box so that typing reaches it.
            _box.Focus();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var pen = new Pen(_box.Focused ? _focusBorderColor : _borderColor, _borderWidth))
            {
                // A pen is centred on its line, so insetting by half its width keeps the whole
                // stroke inside the control.
                float half = _borderWidth / 2f;
                e.Graphics.DrawRectangle(pen, half, half, Width - _borderWidth, Height - _borderWidth);
            }
        }
    }
}
