/*
 * Dialog that subscribes a comic to update checks. On OK it passes the interval in seconds, the
 * showPop callback and the auto-download choice to the comic's StartInform, then closes with
 * DialogResult.OK. Any other close, whether by Cancel, Escape or the title bar, calls stopInform
 * with false when one was given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ComicDown.Model;

namespace UIControl
{
    /// <summary>
    /// 订阅设置：检查间隔和有更新时是否下载；取消则撤销订阅
    /// </summary>
    public class InformForm : Form
    {
        private readonly Comic _comic;
        private readonly InformEvent _showPop;
        private readonly InformEvent _stopInform;
        /// <summary>
        /// The interval runs from 1 minute up to 1440, which is one day, and starts at 10.
        /// </summary>
        private readonly NumericUpDown nudMinutes = new NumericUpDown { Minimum = 1, Maximum = 1440, Value = 10 };
        private readonly CheckBox cbDownload = new CheckBox { Text = "有更新时自动下载", AutoSize = true };

        public InformForm(Comic comic, InformEvent showPop, InformEvent stopInform)
        {
            _comic = comic;
            _showPop = showPop;
            _stopInform = stopInform;
            Text = string.Format("订阅《{0}》", comic.Name);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 110);
            Controls.Add(new Label { Text = "检查间隔(分钟)：", Location = new Point(12, 15), AutoSize = true });
            nudMinutes.Location = new Point(130, 12);
            nudMinutes.Width = 60;
            cbDownload.Location = new Point(12, 42);
            var btnOk = new Button { Text = "订阅", Location = new Point(90, 74), Size = new Size(75, 26) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new Button { Text = "取消", Location = new Point(172, 74), Size = new Size(75, 26), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { nudMinutes, cbDownload, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Minutes are turned into seconds here, so 10 becomes 600.
            _comic.StartInform((int)nudMinutes.Value * 60, _showPop, cbDownload.Checked);
            // Setting DialogResult closes the modal dialog, and OnClosed then sees OK and leaves
            // the subscription in place.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Closing without subscribing takes the bell back.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Only a close without OK reaches the callback, and a null callback is skipped.
            if (DialogResult != DialogResult.OK && _stopInform != null)
                _stopInform(false);
        }
    }
}
