/*
 * Asks for proxy address, port and credentials, and remembers the last accepted entry in static
 * fields that every instance shares for the life of the process. A new form shows the remembered
 * values, falling back to the stored settings for address and port. OK copies the fields into the
 * statics and sets DefaultIsSet, while Cancel leaves them unchanged. Callers read the entries
 * through the instance properties after the dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BridaDor.Clients
{
    public class ProxyAuthenticationForm : Form
    {
        #region public members

        static public bool DefaultIsSet
        {
            get { return _defaultIsSet; }
        }

        static public string DefaultProxyAddress
        {
            get { return _defaultProxyAddress; }
        }

        static public int DefaultProxyPort
        {
            get { return _defaultProxyPort; }
        }

        static public string DefaultUsername
        {
            get { return _defaultUsername; }
        }

        static public string DefaultPassword
        {
            get { return _defaultPassword; }
        }

        /// <summary>
        /// These read the controls directly, so they return whatever the controls hold when
        /// queried, including after Cancel.
        /// </summary>
        public string ProxyAddress
        {
            get { return _textBoxAddress.Text; }
        }

        public int ProxyPort
        {
            get { return (int) _upDownPort.Value; }
        }

        public string Username
        {
            get { return _textBoxUsername.Text; }
        }

        public string Password
        {
            get { return _textBoxPassword.Text; }
        }

        #endregion

        #region construction / destruction

        public ProxyAuthenticationForm()
        {
            InitializeComponent();

            this.MinimumSize = new Size(450, this.Size.Height);
            this.MaximumSize = new Size(SystemInformation.PrimaryMonitorMaximizedWindowSize.Width, this.Size.Height);
            // A null or empty remembered address falls back to the setting. For the port, -1 means
            // nothing is remembered yet, so before the first OK the form shows the stored proxy
            // port.
            _textBoxAddress.Text = (!String.IsNullOrEmpty(_defaultProxyAddress))
                                       ? _defaultProxyAddress
                                       : Properties.Settings.Default.ProxyAddress;
            _upDownPort.Value = (_defaultProxyPort != -1) ? _defaultProxyPort : Properties.Settings.Default.ProxyPort;
            // Username and password have no settings fallback, so they stay blank before the first
            // OK.
            _textBoxUsername.Text = _defaultUsername;
            _textBoxPassword.Text = _defaultPassword;
        }

        #endregion

        #region event handlers

        private void OkClick(object sender, EventArgs e)
        {
            string address = _textBoxAddress.Text;
            if (address.EndsWith("\\") || address.EndsWith("/"))
                _textBoxAddress.Text = address.Substring(0, address.Length - 1);
            _defaultProxyAddress = _textBoxAddress.Text;
            _defaultProxyPort = (int) _upDownPort.Value;
            _defaultUsername = _textBoxUsername.Text;
            _defaultPassword = _textBoxPassword.Text;
            // The OK button carries DialogResult.OK, which closes a modal dialog, so nothing here
            // calls Close.
            _defaultIsSet = true;
        }

        #endregion

        #region private members

        static private bool _defaultIsSet = false;
        static private string _defaultProxyAddress;
        /// <summary>
        /// -1 marks that no port has been accepted yet.
        /// </summary>
        static private int _defaultProxyPort = -1;
        static private string _defaultUsername;
        static private string _defaultPassword;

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
            _upDownPort = new NumericUpDown();
            _labelPort = new Label();
            _textBoxAddress = new TextBox();
            _labelAddress = new Label();
            _textBoxUsername = new TextBox();
            _labelUsername = new Label();
            _labelPassword = new Label();
            _textBoxPassword = new TextBox();
            _tableLayoutPanelButtons = new TableLayoutPanel();
            _buttonOk = new Button();
            _buttonCancel = new Button();
            ((ISupportInitialize) (_upDownPort)).BeginInit();
            _tableLayoutPanelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // _upDownPort
            // 
            _upDownPort.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _upDownPort.Location = new Point(264, 3);
            _upDownPort.Maximum = new Decimal(new[] {65535, 0, 0, 0});
            _upDownPort.Name = "_upDownPort";
            _upDownPort.Size = new Size(127, 20);
            _upDownPort.TabIndex = 5;
            _upDownPort.TextAlign = HorizontalAlignment.Right;
            // 
            // _labelPort
            // 
            _labelPort.AutoSize = true;
            _labelPort.Location = new Point(200, 5);
            _labelPort.Margin = new Padding(3, 5, 3, 0);
            _labelPort.Name = "_labelPort";
            _labelPort.Size = new Size(29, 13);
            _labelPort.TabIndex = 12;
            _labelPort.Text = "Port:";
            // 
            // _textBoxAddress
            // 
            _textBoxAddress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _textBoxAddress.Location = new Point(67, 3);
            _textBoxAddress.Name = "_textBoxAddress";
            _textBoxAddress.Size = new Size(127, 20);
            _textBoxAddress.TabIndex = 4;
            // 
            // _labelAddress
            // 
            _labelAddress.AutoSize = true;
            _labelAddress.Location = new Point(3, 5);
            _labelAddress.Margin = new Padding(3, 5, 3, 0);
            _labelAddress.Name = "_labelAddress";
            _labelAddress.Size = new Size(48, 13);
            _labelAddress.TabIndex = 10;
            _labelAddress.Text = "Address:";
            // 
            // _textBoxUsername
            // 
            _textBoxUsername.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _textBoxUsername.Location = new Point(67, 33);
            _textBoxUsername.Name = "_textBoxUsername";
            _textBoxUsername.Size = new Size(127, 20);
            _textBoxUsername.TabIndex = 0;
            // 
            // _labelUsername
            // 
            _labelUsername.AutoSize = true;
            _labelUsername.Location = new Point(3, 35);
            _labelUsername.Margin = new Padding(3, 5, 3, 0);
            _labelUsername.Name = "_labelUsername";
            _labelUsername.Size = new Size(58, 13);
            _labelUsername.TabIndex = 16;
            _labelUsername.Text = "Username:";
            // 
            // _labelPassword
            // 
            _labelPassword.AutoSize = true;
            _labelPassword.Location = new Point(200, 35);
            _labelPassword.Margin = new Padding(3, 5, 3, 0);
            _labelPassword.Name = "_labelPassword";
            _labelPassword.Size = new Size(56, 13);
            _labelPassword.TabIndex = 18;
            _labelPassword.Text = "Password:";
            // 
            // _textBoxPassword
            // 
            _textBoxPassword.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _textBoxPassword.Location = new Point(264, 33);
            _textBoxPassword.Name = "_textBoxPassword";
            _textBoxPassword.PasswordChar = '*';
            _textBoxPassword.Size = new Size(127, 20);
            _textBoxPassword.TabIndex = 1;
            // 
            // _tableLayoutPanelButtons
            // 
            _tableLayoutPanelButtons.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            _tableLayoutPanelButtons.ColumnCount = 4;
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 64F));
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 64F));
            _tableLayoutPanelButtons.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            _tableLayoutPanelButtons.Controls.Add(_buttonOk, 0, 2);
            _tableLayoutPanelButtons.Controls.Add(_upDownPort, 3, 0);
            _tableLayoutPanelButtons.Controls.Add(_buttonCancel, 2, 2);
            _tableLayoutPanelButtons.Controls.Add(_labelPort, 2, 0);
            _tableLayoutPanelButtons.Controls.Add(_labelUsername, 0, 1);
            _tableLayoutPanelButtons.Controls.Add(_textBoxUsername, 1, 1);
            _tableLayoutPanelButtons.Controls.Add(_labelAddress, 0, 0);
            _tableLayoutPanelButtons.Controls.Add(_labelPassword, 2, 1);
            _tableLayoutPanelButtons.Controls.Add(_textBoxPassword, 3, 1);
            _tableLayoutPanelButtons.Controls.Add(_textBoxAddress, 1, 0);
            _tableLayoutPanelButtons.Location = new Point(12, 12);
            _tableLayoutPanelButtons.Name = "_tableLayoutPanelButtons";
            _tableLayoutPanelButtons.RowCount = 3;
            _tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            _tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            _tableLayoutPanelButtons.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _tableLayoutPanelButtons.Size = new Size(394, 93);
            _tableLayoutPanelButtons.TabIndex = 19;
            // 
            // _buttonOk
            // 
            _buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _tableLayoutPanelButtons.SetColumnSpan(_buttonOk, 2);
            _buttonOk.DialogResult = DialogResult.OK;
            _buttonOk.Location = new Point(119, 63);
            _buttonOk.Name = "_buttonOk";
            _buttonOk.Size = new Size(75, 23);
            _buttonOk.TabIndex = 2;
            _buttonOk.Text = "OK";
            _buttonOk.UseVisualStyleBackColor = true;
            _buttonOk.Click += OkClick;
            // 
            // _buttonCancel
            // 
            _tableLayoutPanelButtons.SetColumnSpan(_buttonCancel, 2);
            _buttonCancel.DialogResult = DialogResult.Cancel;
            _buttonCancel.Location = new Point(200, 63);
            _buttonCancel.Name = "_buttonCancel";
            _buttonCancel.Size = new Size(75, 23);
            _buttonCancel.TabIndex = 3;
            _buttonCancel.Text = "Cancel";
            _buttonCancel.UseVisualStyleBackColor = true;
            // 
            // ProxyAuthenticationForm
            // 
            AcceptButton = _buttonOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = _buttonCancel;
            ClientSize = new Size(418, 114);
            Controls.Add(_tableLayoutPanelButtons);
            Name = "ProxyAuthenticationForm";
            StartPosition = FormStartPosition.Manual;
            Text = "Proxy Authentication";
            ((ISupportInitialize) (_upDownPort)).EndInit();
            _tableLayoutPanelButtons.ResumeLayout(false);
            _tableLayoutPanelButtons.PerformLayout();
            ResumeLayout(false);
        }

        private NumericUpDown _upDownPort;
        private Label _labelPort;
        private TextBox _textBoxAddress;
        private Label _labelAddress;
        private TextBox _textBoxUsername;
        private Label _labelUsername;
        private Label _labelPassword;
        private TextBox _textBoxPassword;
        private TableLayoutPanel _tableLayoutPanelButtons;
        private Button _buttonCancel;
        private Button _buttonOk;

        #endregion
    }
}
