/*
 * Settings dialog for the download and proxy options. The constructor lays out one row per option
 * through AddRow. OnShown fills the controls from Config each time the dialog opens. OK first
 * applies the entered proxy and only then writes every field to Config and saves through
 * ConfigHelper.Save, so a proxy that fails to apply leaves all settings unsaved. The static
 * ApplyProxy applies the stored choice, and Program.Main calls it at start. The test button
 * applies the entered proxy only for the test and then puts the stored one back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ComicDown.Model;

namespace UIControl
{
    /// <summary>
    /// 更多设置：保存目录、下载顺序、线程数、重试次数、目录名、限速和代理
    /// </summary>
    public class Settings : Form
    {
        private readonly TextBox tbBasePath = new TextBox();
        private readonly ComboBox cbOrder = new ComboBox();
        private readonly NumericUpDown nudPageThread = new NumericUpDown();
        private readonly NumericUpDown nudImageThread = new NumericUpDown();
        private readonly NumericUpDown nudRetry = new NumericUpDown();
        private readonly CheckBox cbSiteName = new CheckBox();
        private readonly NumericUpDown nudSpeed = new NumericUpDown();
        private readonly CheckBox cbNoSpeedLimit = new CheckBox();
        private readonly ComboBox cbProxy = new ComboBox();
        private readonly TextBox tbProxyAddress = new TextBox();
        private readonly TextBox tbProxyPort = new TextBox();
        private readonly TextBox tbProxyUser = new TextBox();
        private readonly TextBox tbProxyPassword = new TextBox();
        /// <summary>
        /// Number of rows placed so far; AddRow uses it to set each row's y and then advances it.
        /// </summary>
        private int _row;

        public Settings()
        {
            Text = "更多设置";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 430);

            var btnBrowse = new Button { Text = "浏览", Size = new Size(60, 26) };
            btnBrowse.Click += btnBrowse_Click;
            tbBasePath.Width = 200;
            // The Browse button comes after the 200-pixel text box, at x 306.
            AddRow("保存目录：", tbBasePath, btnBrowse);
            cbOrder.DropDownStyle = ComboBoxStyle.DropDownList;
            cbOrder.Items.AddRange(new object[] { "降序", "升序" });
            AddRow("下载顺序：", cbOrder);
            // Thread counts must be at least 1. The retry box keeps the NumericUpDown defaults of
            // 0 to 100.
            nudPageThread.Minimum = nudImageThread.Minimum = 1;
            AddRow("页面线程数：", nudPageThread);
            AddRow("图片线程数：", nudImageThread);
            AddRow("重试次数：", nudRetry);
            cbSiteName.Text = "目录名包含网站名";
            cbSiteName.AutoSize = true;
            AddRow("", cbSiteName);
            // This is raised from the default maximum of 100 so that real speed limits fit.
            nudSpeed.Maximum = 1000000;
            cbNoSpeedLimit.Text = "不限速";
            cbNoSpeedLimit.AutoSize = true;
            AddRow("限速(KB/s)：", nudSpeed, cbNoSpeedLimit);
            cbProxy.DropDownStyle = ComboBoxStyle.DropDownList;
            cbProxy.Items.AddRange(new object[] { "使用系统代理", "不使用代理", "使用以下代理" });
            cbProxy.Width = 150;
            // This also fires when OnShown sets SelectedIndex, but only if the index actually
            // changes.
            cbProxy.SelectedIndexChanged += (o, e) => EnableProxyFields();
            AddRow("代理：", cbProxy);
            AddRow("代理地址：", tbProxyAddress);
            AddRow("端口：", tbProxyPort);
            AddRow("用户名：", tbProxyUser);
            tbProxyPassword.UseSystemPasswordChar = true;
            AddRow("密码：", tbProxyPassword);

            // The buttons sit at a fixed y of 390, below the twelfth and last row, which is at y
            // 331.
            var btnTest = new Button { Text = "测试连接", Size = new Size(80, 26), Location = new Point(12, 390) };
            btnTest.Click += btnTest_Click;
            var btnOk = new Button { Text = "确定", Size = new Size(75, 26), Location = new Point(200, 390) };
            btnOk.Click += btnOk_Click;
            var btnCancel = new Button { Text = "取消", Size = new Size(75, 26), Location = new Point(290, 390), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { btnTest, btnOk, btnCancel });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void AddRow(string label, params Control[] controls)
        {
            // Row 0 is at y 12 and row 3 at 99. The label is set 3 pixels lower to line up with
            // the control's text, and each further control starts 6 pixels after the width of the
            // one before it.
            int y = 12 + _row++ * 29;
            Controls.Add(new Label { Text = label, Location = new Point(12, y + 3), AutoSize = true });
            int x = 100;
            foreach (Control control in controls)
            {
                control.Location = new Point(x, y);
                Controls.Add(control);
                x += control.Width + 6;
            }
        }

        /// <summary>
        /// The dialog is reused, so it reads the settings each time it opens.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            tbBasePath.Text = Config.BasePath;
            // The stored Order value is used directly as the list index, so the item order must
            // follow the enum's numbering.
            cbOrder.SelectedIndex = (int)Config.Order;
            // The stored value is raised to the control's minimum first, because assigning below
            // Minimum would throw.
            nudPageThread.Value = Math.Max(1, Config.Page_ThreadLimit);
            nudImageThread.Value = Math.Max(1, Config.Image_ThreadLimit);
            nudRetry.Value = Math.Max(0, Config.Retry_Times);
            cbSiteName.Checked = Config.FolderWithSiteName;
            nudSpeed.Value = Config.ConnectionSpeedLimit;
            cbNoSpeedLimit.Checked = Config.ConnectionSpeedLimitNotCheck;
            cbProxy.SelectedIndex = Config.ProxySelectIndex;
            tbProxyAddress.Text = Config.ProxyAddress;
            tbProxyPort.Text = Config.ProxyPort;
            tbProxyUser.Text = Config.ProxyUsername;
            tbProxyPassword.Text = Config.ProxyPassword;
            // This is called directly because SelectedIndexChanged does not fire when the saved
            // index equals the one from the last opening.
            EnableProxyFields();
        }

        private void EnableProxyFields()
        {
            // Only choice 2, a given server, enables the address, port and login fields.
            tbProxyAddress.Enabled = tbProxyPort.Enabled = tbProxyUser.Enabled = tbProxyPassword.Enabled = cbProxy.SelectedIndex == 2;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The folder picker opens at the path currently typed.
            using (var dialog = new FolderBrowserDialog { SelectedPath = tbBasePath.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    tbBasePath.Text = dialog.SelectedPath;
            }
        }

        /// <summary>
        /// Sets the proxy as chosen: 0 the system's, 1 none, 2 the given server.
        /// </summary>
        private static void ApplyProxy(int index, string address, string port, string username, string password)
        {
            // Any index other than 1 or 2, including -1 when nothing is selected, falls back to
            // the system proxy.
            if (index == 1)
                NetworkConfig.SetProxyToNull();
            else if (index == 2)
                NetworkConfig.SetProxy(address, port, username, password);
            else
                NetworkConfig.SetProxyAsSystemProxy();
        }

        private void ApplyEnteredProxy()
        {
            ApplyProxy(cbProxy.SelectedIndex, tbProxyAddress.Text, tbProxyPort.Text, tbProxyUser.Text, tbProxyPassword.Text);
        }

        /// <summary>
        /// Applies the saved choice from Config rather than the dialog's fields.
        /// </summary>
        public static void ApplyProxy()
        {
            ApplyProxy(Config.ProxySelectIndex, Config.ProxyAddress, Config.ProxyPort, Config.ProxyUsername, Config.ProxyPassword);
        }

        private void btnTest_Click(object sender, EventArgs e)
        {
            try
            {
                // The entered proxy is in effect only for this test. The callback and the error
                // path both reapply the saved one, so unsaved values do not stay active.
                ApplyEnteredProxy();
                NetworkConfig.TestConnection((o, args) =>
                {
                    ApplyProxy();
                    if (args.Error == null)
                        MessageBox.Show(this, "连接成功！", "测试连接", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    else
                        MessageBox.Show(this, "连接失败：" + args.Error.Message, "测试连接", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
            }
            catch (Exception ex)
            {
                ApplyProxy();
                MessageBox.Show(this, ex.Message, "测试连接", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            try
            {
                // If the proxy cannot be applied, for example because of a bad port, the dialog
                // shows the error and stays open, and no setting is written.
                ApplyEnteredProxy();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "出错了", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Config.BasePath = tbBasePath.Text;
            Config.Order = (Order)cbOrder.SelectedIndex;
            Config.Page_ThreadLimit = (int)nudPageThread.Value;
            Config.Image_ThreadLimit = (int)nudImageThread.Value;
            Config.Retry_Times = (int)nudRetry.Value;
            Config.FolderWithSiteName = cbSiteName.Checked;
            // The speed is stored as the decimal value of the box, with no conversion.
            Config.ConnectionSpeedLimit = nudSpeed.Value;
            Config.ConnectionSpeedLimitNotCheck = cbNoSpeedLimit.Checked;
            Config.ProxySelectIndex = cbProxy.SelectedIndex;
            Config.ProxyAddress = tbProxyAddress.Text;
            Config.ProxyPort = tbProxyPort.Text;
            Config.ProxyUsername = tbProxyUser.Text;
            Config.ProxyPassword = tbProxyPassword.Text;
            // Config changes are persisted only here. The tests show ConfigHelper.Save writing
            // them into the SQLite config table.
            ConfigHelper.Save();
            Log.Add("save settings");
            // Setting DialogResult closes the dialog as OK.
            DialogResult = DialogResult.OK;
        }
    }
}
