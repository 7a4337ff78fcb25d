/*
 * Window with no control box that shows a title, three lines of text and a progress bar, whose
 * value the caller sets through UpdateProgress.
 */
using System.Drawing;
using System.Windows.Forms;

namespace UIControl
{
    /// <summary>
    /// 进度窗口：标题、三行说明和一个进度条
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly ProgressBar _progress = new ProgressBar();

        public ProgressForm(string title, string line1, string line2, string line3)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(420, 150);
            int y = 12;
            // The title appears both as the caption and as the first label. Labels are placed at y
            // 12, 36, 60 and 84, which leaves y at 108, so the bar goes to 112.
            foreach (string line in new[] { title, line1, line2, line3 })
            {
                Controls.Add(new Label { Text = line, Location = new Point(12, y), Size = new Size(396, 20) });
                y += 24;
            }
            _progress.Bounds = new Rectangle(12, y + 4, 396, 18);
            Controls.Add(_progress);
        }

        public void UpdateProgress(int value)
        {
            // The bar keeps the ProgressBar default range of 0 to 100, and a value outside that
            // range throws.
            _progress.Value = value;
        }
    }
}
