/*
 * Edits the stored proxy settings. The constructor loads them into the controls, any edit enables
 * Save, and Save writes the values back, persists them and closes the form with Changed set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BridaDor.Clients
{
    public class InternetClientProxyForm : Form
    {
        /// <summary>
        /// True only after Save; closing through Cancel or the window leaves it false.
        /// </summary>
        public bool Changed
        {
            get { return _changed; }
        }

        #region construction / destruction

        public InternetClientProxyForm()
        {
            InitializeComponent();

            // Pinning the minimum and maximum height to the current height lets the window resize
            // only horizontally, between 450 pixels and the primary monitor's maximized width.
            this.MinimumSize = new Size(450, this.Size.Height);
            this.MaximumSize = new Size(SystemInformation.PrimaryMonitorMaximizedWindowSize.Width, this.Size.Height);
            // The change handlers are already attached at this point, so these assignments can
            // enable Save. Disabling Save last makes the form open with it disabled.
            _checkBoxUseProxy.Checked = Properties.Settings.Default.UseProxy;
            _textBoxAddress.Enabled = Properties.Settings.Default.UseProxy;
            _textBoxAddress.Text = Properties.Settings.Default.ProxyAddress;
            _upDownPort.Enabled = Properties.Settings.Default.UseProxy;
            _upDownPort.Value = Properties.Settings.Default.ProxyPort;
            _buttonSave.Enabled = false;
        }

        #endregion

        #region event handlers

        private void UseProxyCheckedChanged(object sender, EventArgs e)
        {
            _buttonSave.Enabled = true;
            // Address and port can be edited only while the proxy box is checked.
            _textBoxAddress.Enabled = _checkBoxUseProxy.Checked;
            _upDownPort.Enabled = _checkBoxUseProxy.Checked;
        }

        private void ValueChanged(object sender, EventArgs e)
        {
            _buttonSave.Enabled = true;
        }

        private void SaveClick(object sender, EventArgs e)
        {
            string address = _textBoxAddress.Text;
            // Drops one trailing slash or backslash, so proxy.local/ becomes proxy.local, while a
            // second trailing one would stay.
            if (address.EndsWith("\\") || address.EndsWith("/"))
                address = address.Substring(0, address.Length - 1);
            Properties.Settings.Default.UseProxy = _checkBoxUseProxy.Checked;
            Properties.Settings.Default.ProxyAddress = address;
            // The spin box allows 0 to 65535, so the cast loses nothing.
            Properties.Settings.Default.ProxyPort = (int)_upDownPort.Value;
            Properties.Settings.Default.Save();
            // Set before Close so a caller reading Changed after the dialog returns sees it.
            _changed = true;
            Close();
        }

        #endregion

        #region private members

        private bool _changed;

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            _checkBoxUseProxy = new CheckBox();
            _labelAddress = new Label();
            _textBoxAddress = new TextBox();
            _labelPort = new Label();
            _upDownPort = new NumericUpDown();
            _tableLayoutPanelButtons = new TableLayoutPanel();
            _buttonSave = new Button();
            _buttonCancel = new Button();
            ((ISupportInitialize) (_upDownPort)).BeginInit();
            _tableLayoutPanelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // _checkBoxUseProxy
            // 
            _checkBoxUseProxy.AutoSize = true;
            _checkBoxUseProxy.Location = new Point(12, 12);
            _checkBoxUseProxy.Name = "_checkBoxUseProxy";
            _checkBoxUseProxy.Size = new Size(108, 17);
            _checkBoxUseProxy.TabIndex = 0;
            _checkBoxUseProxy.Text = "Use Proxy Server";
            _checkBoxUseProxy.UseVisualStyleBackColor = true;
            _checkBoxUseProxy.CheckedChanged += UseProxyCheckedChanged;
            // 
            // _labelAddress
            // 
            _labelAddress.AutoSize = true;
            _labelAddress.Location = new Point(29, 38);
            _labelAddress.Name = "_labelAddress";
            _labelAddress.Size = new Size(48, 13);
            _labelAddress.TabIndex = 1;
            _labelAddress.Text = "Address:";
            // 
            // _textBoxAddress
            // 
            _textBoxAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _textBoxAddress.Location = new Point(83, 35);
            _textBoxAddress.Name = "_textBoxAddress";
            _textBoxAddress.Size = new Size(204, 20);
            _textBoxAddress.TabIndex = 2;
            _textBoxAddress.TextChanged += ValueChanged;
            // 
            // _labelPort
            // 
            _labelPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _labelPort.AutoSize = true;
            _labelPort.Location = new Point(293, 38);
            _labelPort.Name = "_labelPort";
            _labelPort.Size = new Size(29, 13);
            _labelPort.TabIndex = 3;
            _labelPort.Text = "Port:";
            // 
            // _upDownPort
            // 
            _upDownPort.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _upDownPort.Location = new Point(328, 35);
            _upDownPort.Maximum = new Decimal(new[] {65535, 0, 0, 0});
            _upDownPort.Name = "_upDownPort";
            _upDownPort.Size = new Size(78, 20);
            _upDownPort.TabIndex = 5;
            _upDownPort.TextAlign = HorizontalAlignment.Right;
            _upDownPort.ValueChanged += ValueChanged;
            // 
            // _tableLayoutPanelButtons
            // 
            _tableLayoutPanelButtons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tableLayoutPanelButtons.ColumnCount = 2;
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            _tableLayoutPanelButtons.Controls.Add(_buttonSave, 0, 0);
            _tableLayoutPanelButtons.Controls.Add(_buttonCancel, 1, 0);
            _tableLayoutPanelButtons.Location = new Point(12, 61);
            _tableLayoutPanelButtons.Name = "_tableLayoutPanelButtons";
            _tableLayoutPanelButtons.RowCount = 1;
            _tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _tableLayoutPanelButtons.Size = new Size(394, 30);
            _tableLayoutPanelButtons.TabIndex = 8;
            // 
            // _buttonSave
            // 
            _buttonSave.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _buttonSave.Location = new Point(119, 3);
            _buttonSave.Name = "_buttonSave";
            _buttonSave.Size = new Size(75, 23);
            _buttonSave.TabIndex = 0;
            _buttonSave.Text = "Save";
            _buttonSave.UseVisualStyleBackColor = true;
            _buttonSave.Click += SaveClick;
            // 
            // _buttonCancel
            // 
            _buttonCancel.DialogResult = DialogResult.Cancel;
            _buttonCancel.Location = new Point(200, 3);
            _buttonCancel.Name = "_buttonCancel";
            _buttonCancel.Size = new Size(75, 23);
            _buttonCancel.TabIndex = 2;
            _buttonCancel.Text = "Cancel";
            _buttonCancel.UseVisualStyleBackColor = true;
            // 
            // InternetClientProxyForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _buttonCancel;
            ClientSize = new Size(418, 93);
            Controls.Add(_tableLayoutPanelButtons);
            Controls.Add(_upDownPort);
            Controls.Add(_labelPort);
            Controls.Add(_textBoxAddress);
            Controls.Add(_labelAddress);
            Controls.Add(_checkBoxUseProxy);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Name = "InternetClientProxyForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Proxy Settings";
            ((ISupportInitialize) (_upDownPort)).EndInit();
            _tableLayoutPanelButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private CheckBox _checkBoxUseProxy;
        private Label _labelAddress;
        private TextBox _textBoxAddress;
        private Label _labelPort;
        private NumericUpDown _upDownPort;
        private TableLayoutPanel _tableLayoutPanelButtons;
        private Button _buttonSave;
        private Button _buttonCancel;

        #endregion
    }
}
