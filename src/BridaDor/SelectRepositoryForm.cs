/*
 * Lets the user pick how the macro repository is reached (a filesystem folder, HTTP or GitHub) and
 * which path to use. For each connection type, a semicolon-separated history is kept in Settings,
 * with the most recently saved path first. The constructor loads the saved type and its history.
 * Switching radio buttons reshapes the settings button and swaps in that type's history through
 * UpdateComboBoxRemotePath. TestClick tries a temporary client and lists the macros it finds.
 * SaveClick runs the uninstall callback before writing the new type and history, sets
 * ProgressAction to NewRepository and closes, so callers read ProgressAction afterwards.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using BridaDor.Clients;
using BridaDor.Properties;

namespace BridaDor
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Test code")]
    class SelectRepositoryForm : Form
    {
        /// <summary>
        /// First entry of the current type's stored history. While the combo text still equals it,
        /// the text counts as unedited and is replaced on a type switch.
        /// </summary>
        private string _defaultRemotePath;
        /// <summary>
        /// Supplied by the caller and invoked by SaveClick before any setting is overwritten.
        /// </summary>
        private Action _uninstallAll;
        /// <summary>
        /// Stays ContinueNormal unless SaveClick completes, which sets NewRepository; cancelling
        /// leaves it unchanged.
        /// </summary>
        private ProgressAction _progressAction;

        public ProgressAction ProgressAction { get { return _progressAction; } }

        /// <summary>
        /// Throws ArgumentNullException when the uninstall callback is null, so SaveClick can call
        /// it without a check.
        /// </summary>
        public SelectRepositoryForm(Action uninstallAll)
        {
            if (uninstallAll == null)
                throw new ArgumentNullException();
            _uninstallAll = uninstallAll;
            _progressAction = ProgressAction.ContinueNormal;
            InitializeComponent();

            // Fixes the height at the designer height and lets only the width vary, from 450
            // pixels up to the maximized-window width of the primary monitor.
            MinimumSize = new System.Drawing.Size(450, Size.Height);
            MaximumSize = new System.Drawing.Size(SystemInformation.PrimaryMonitorMaximizedWindowSize.Width, Size.Height);

            string remotePath;
            // The saved ClientType is stored as an int. A value that matches no case checks no
            // radio button and leaves the path list empty.
            switch ((ClientType)Settings.Default.ClientType)
            {
                case ClientType.Filesystem:
                    _radioButtonFilesystem.Checked = true;
                    remotePath = Settings.Default.RemotePathFilesystem;
                    break;
                case ClientType.Internet:
                    _radioButtonInternet.Checked = true;
                    remotePath = Settings.Default.RemotePathInternet;
                    break;
                case ClientType.GitHub:
                    _radioButtonGitHub.Checked = true;
                    remotePath = Settings.Default.RemotePathGitHub;
                    break;
                default:
                    remotePath = string.Empty;
                    break;
            }
            // Empty entries are dropped, so a history such as C:\a\;;D:\b\ yields two paths, and
            // C:\a\ becomes both the default and the shown text.
            string[] remotePaths = remotePath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (remotePaths != null && remotePath.Length != 0)
            {
                _defaultRemotePath = remotePaths[0];
                _comboBoxRemotePath.Text = _defaultRemotePath;
                _comboBoxRemotePath.Items.Clear();
                // Because the combo box is Sorted, the drop-down lists these paths alphabetically;
                // the most-recent-first order lives only in the settings string.
                _comboBoxRemotePath.Items.AddRange(remotePaths);
            }
            // Checking a radio button above raises ConnectionTypeChanged, which enables Save, so
            // Save is switched off again here because nothing has changed yet.
            _buttonSave.Enabled = false;
            _buttonTest.Enabled = !string.IsNullOrEmpty(_comboBoxRemotePath.Text);
        }

        /// <summary>
        /// Handles CheckedChanged for all three radio buttons. The settings button keeps its right
        /// edge while its width changes, and the combo box ends where the button begins. For
        /// example, with the right edge at 643 and a width of 50, the button's left is 593 and the
        /// combo box, starting at 12, gets width 581.
        /// </summary>
        private void ConnectionTypeChanged(object sender, EventArgs e)
        {
            // Layout is suspended so that the button and combo box resizing is applied in one
            // pass.
            SuspendLayout();
            _buttonSave.Enabled = true;
            if (_radioButtonFilesystem.Checked)
            {
                _buttonSettings.Text = "...";
                int right = _buttonSettings.Right;
                _buttonSettings.Width = 25;
                _buttonSettings.Left = right - _buttonSettings.Width;
                _comboBoxRemotePath.Width = _buttonSettings.Left - _comboBoxRemotePath.Left;
                _buttonSettings.Visible = true;
                UpdateComboBoxRemotePath(ClientType.Filesystem);
            }
            else if (_radioButtonInternet.Checked || _radioButtonGitHub.Checked)
            {
                _buttonSettings.Text = "Proxy";
                int right = _buttonSettings.Right;
                _buttonSettings.Width = 50;
                _buttonSettings.Left = right - _buttonSettings.Width;
                _comboBoxRemotePath.Width = _buttonSettings.Left - _comboBoxRemotePath.Left;
                _buttonSettings.Visible = true;
                UpdateComboBoxRemotePath(_radioButtonInternet.Checked ? ClientType.Internet : ClientType.GitHub);
            }
            _buttonSave.Enabled = true;
            ResumeLayout(false);
        }

        /// <summary>
        /// For a filesystem connection, the chosen folder replaces the combo text, which enables
        /// Save through RemotePathTextChanged. For HTTP and GitHub, the proxy dialog is shown and
        /// Save is enabled if it reports a change; the |= never turns an already enabled Save off.
        /// </summary>
        private void SettingsClick(object sender, EventArgs e)
        {
            if (_radioButtonFilesystem.Checked)
            {
                if (_folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                    _comboBoxRemotePath.Text = _folderBrowserDialog.SelectedPath;
                return;
            }
            else if (_radioButtonInternet.Checked || _radioButtonGitHub.Checked)
            {
                using (Clients.InternetClientProxyForm proxyForm = new Clients.InternetClientProxyForm())
                {
                    proxyForm.ShowDialog(this);
                    _buttonSave.Enabled |= proxyForm.Changed;
                }
            }
        }

        /// <summary>
        /// Any edit makes the dialog savable, and Test stays enabled only while there is some text
        /// to try.
        /// </summary>
        private void RemotePathTextChanged(object sender, EventArgs e)
        {
            _buttonSave.Enabled = true;
            _buttonTest.Enabled = !string.IsNullOrEmpty(_comboBoxRemotePath.Text);
        }

        /// <summary>
        /// Trims surrounding whitespace whenever focus leaves the combo box.
        /// </summary>
        private void RemotePath_Leave(object sender, EventArgs e)
        {
            _comboBoxRemotePath.Text = _comboBoxRemotePath.Text.Trim();
        }

        /// <summary>
        /// Does nothing unless the user confirms the warning, because saving uninstalls the local
        /// copies from the previous repository.
        /// </summary>
        private void SaveClick(object sender, EventArgs e)
        {
            if (DialogResult.OK != MessageBox.Show(this,
                    "If you change the repository all local copies from the previous repository will be unistalled first!" + Environment.NewLine + Environment.NewLine +
                    "Would you like to continue?", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning))
                return;

            ClientType type;
            string remotePaths;
            if (_radioButtonFilesystem.Checked)
            {
                type = ClientType.Filesystem;
                remotePaths = Settings.Default.RemotePathFilesystem;
            }
            else if (_radioButtonInternet.Checked)
            {
                type = ClientType.Internet;
                remotePaths = Settings.Default.RemotePathInternet;
            }
            else if (_radioButtonGitHub.Checked)
            {
                type = ClientType.GitHub;
                remotePaths = Settings.Default.RemotePathGitHub;
            }
            else
            {
                MessageBox.Show("Please specify the connection type first.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Split without dropping empty entries, so an empty setting gives a single empty item.
            // That item ends up after the new path as a trailing separator, which later reads drop
            // again.
            List<string> remotePathsList = new List<string>(remotePaths.Split(new char[] { ';' }));
            string remotePath = _comboBoxRemotePath.Text;
            // The path is normalized before lookup so that it matches entries stored with their
            // trailing separator.
            PathNameCheck(ref remotePath);
            // Moves the path to the front of the history. With A\;B\ stored, saving B\ gives B\;A\
            // and saving C\ gives C\;A\;B\, while a path already first leaves the list as it is.
            int index = remotePathsList.IndexOf(remotePath);
            if (index != 0)
            {
                if (index != -1)
                    remotePathsList.RemoveAt(index);
                remotePathsList.Insert(0, remotePath);
            }
            remotePaths = string.Join(";", remotePathsList.ToArray());
            // Local copies are uninstalled while the settings still describe the old repository.
            _uninstallAll();
            switch (type)
            {
                case ClientType.Filesystem:
                    Settings.Default.RemotePathFilesystem = remotePaths;
                    break;
                case ClientType.Internet:
                    Settings.Default.RemotePathInternet = remotePaths;
                    break;
                case ClientType.GitHub:
                    Settings.Default.RemotePathGitHub = remotePaths;
                    break;
                default:
                    throw new Exception();
            }
            
            // The type is persisted as an int that the constructor's cast reads back, and Save
            // persists all settings.
            Settings.Default.ClientType = (int)type;
            Settings.Default.Save();
            // Tells the caller that a new repository is in place. Save is disabled because nothing
            // is pending.
            _progressAction = ProgressAction.NewRepository;
            _defaultRemotePath = remotePath;
            _buttonSave.Enabled = false;
            Close();
        }

        /// <summary>
        /// Checks the path currently in the combo box with a temporary client, in two stages that
        /// each have their own message: connecting, then reading the macro list. The text is used
        /// as typed, without the trailing separator that PathNameCheck adds on save.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Test code")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Test code")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Test code")]
        private void TestClick(object sender, EventArgs e)
        {
            string remotePath = _comboBoxRemotePath.Text;
            // Empty text cannot be tested, so Test stays disabled until RemotePathTextChanged sees
            // text again.
            if (string.IsNullOrEmpty(remotePath))
            {
                _buttonTest.Enabled = false;
                return;
            }
            IRepositoryClient repository = null;
            try
            {
                try
                {
                    ClientType type;
                    if (_radioButtonFilesystem.Checked)
                        type = ClientType.Filesystem;
                    else if (_radioButtonInternet.Checked)
                        type = ClientType.Internet;
                    else if (_radioButtonGitHub.Checked)
                        type = ClientType.GitHub;
                    else
                    {
                        MessageBox.Show("You need to specify the connection type.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                    repository = RepositoryClient.Create(this, type, remotePath);
                    // A failed test rethrows the client's LastError when it recorded one,
                    // otherwise a generic exception, so the catch below shows one message either
                    // way.
                    if (!repository.TestConnection())
                    {
                        if (repository.ErrorOccurred)
                            throw repository.LastError;
                        throw new Exception("unknown exception");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Connecting to the specified repository was not successful. Following exception was thrown:" + Environment.NewLine + Environment.NewLine +
                                    GetErrorMessage(ex), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returning here still runs the outer finally, which disposes the client.
                    return;
                }
                try
                {
                    ServerFile serverFile = new ServerFile(repository);
                    List<string> userFileSelectionNames = new List<string>();
                    // Only keys whose macro lists are not empty are named. If none remain, the
                    // second catch reports that no macro information was found.
                    foreach (KeyValuePair<string, List<MacroInfo>> pair in serverFile.Macros)
                        if (pair.Value.Count != 0)
                            userFileSelectionNames.Add(pair.Key);
                    if (userFileSelectionNames.Count == 0)
                        throw new Exception("empty macro list");
                    MessageBox.Show("Connecting to the specified repository was successful. The following list shows the available macros:" + Environment.NewLine + Environment.NewLine +
                                    "\t" + string.Join(Environment.NewLine + "\t", userFileSelectionNames.ToArray()),
                                    "Successful Connected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Connecting to the specified repository was successful but no macro information was found. Following exception was thrown:" + Environment.NewLine + Environment.NewLine +
                                    GetErrorMessage(ex), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // The client is disposed on every exit, including the early returns. It is still
                // null when no connection type was checked.
                if (repository != null)
                    repository.Dispose();
            }
        }

        /// <summary>
        /// Builds the text for the warning boxes from the exception message plus, when present, the
        /// message of its direct inner exception. Deeper nested exceptions are not included.
        /// </summary>
        private string GetErrorMessage(Exception exception)
        {
            string message = exception.Message;
            if (exception.InnerException != null)
                message += Environment.NewLine + "inner exception:" + Environment.NewLine + exception.InnerException.Message;
            return message;
        }

        /// <summary>
        /// Adds a slash at the end of path, if there is none.
        /// </summary>
        private void PathNameCheck(ref string path)
        {
            if (path.Contains("\\"))
            {
                if (!path.EndsWith("\\") && !path.EndsWith("/"))
                    path += "\\";
            }
            else if (path.Contains("/"))
            {
                if (!path.EndsWith("/"))
                    path += "/";
            }
        }

        /// <summary>
        /// Replaces the combo box items in place with the stored history for the given type: shared
        /// slots are overwritten, missing ones appended and surplus ones removed from the end. The
        /// text is replaced only if it is empty or still equals the previous default, so text the
        /// user typed survives a type switch. With no stored history, the items are cleared and
        /// unedited text is emptied.
        /// </summary>
        private void UpdateComboBoxRemotePath(ClientType type)
        {
            string remotePath;
            switch (type)
            {
                case ClientType.Filesystem:
                    remotePath = Settings.Default.RemotePathFilesystem;
                    break;
                case ClientType.Internet:
                    remotePath = Settings.Default.RemotePathInternet;
                    break;
                case ClientType.GitHub:
                    remotePath = Settings.Default.RemotePathGitHub;
                    break;
                default:
                    remotePath = string.Empty;
                    break;
            }
            string[] remotePaths = remotePath.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (remotePaths != null && remotePath.Length != 0)
            {
                if (string.IsNullOrEmpty(_comboBoxRemotePath.Text) || _comboBoxRemotePath.Text == _defaultRemotePath)
                    _comboBoxRemotePath.Text = remotePaths[0];
                _defaultRemotePath = remotePaths[0];
                int min = Math.Min(_comboBoxRemotePath.Items.Count, remotePaths.Length);
                for (int i = 0; i < min; ++i)
                    _comboBoxRemotePath.Items[i] = remotePaths[i];
                while (remotePaths.Length > _comboBoxRemotePath.Items.Count)
                    _comboBoxRemotePath.Items.Add(remotePaths[_comboBoxRemotePath.Items.Count]);
                while (remotePaths.Length < _comboBoxRemotePath.Items.Count)
                    _comboBoxRemotePath.Items.RemoveAt(_comboBoxRemotePath.Items.Count - 1);
            }
            else
            {
                if (string.IsNullOrEmpty(_comboBoxRemotePath.Text) || _comboBoxRemotePath.Text == _defaultRemotePath)
                    _comboBoxRemotePath.Text = string.Empty;
                _defaultRemotePath = string.Empty;
                while (_comboBoxRemotePath.Items.Count != 0)
                    _comboBoxRemotePath.Items.RemoveAt(_comboBoxRemotePath.Items.Count - 1);
            }
        }

        /// <summary>
        /// Builds and wires the controls. All three radio buttons share ConnectionTypeChanged, and
        /// the settings button starts hidden until a connection type is checked. Cancel is the
        /// form's CancelButton, so Escape closes the dialog without touching ProgressAction.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", Justification = "Hardcoded strings for settings values in the debug mode are used. In the real world the settings values are just used, i.e. there are no hardcoded strings.")]
        private void InitializeComponent()
        {
            this._buttonTest = new System.Windows.Forms.Button();
            this._buttonCancel = new System.Windows.Forms.Button();
            this._comboBoxRemotePath = new System.Windows.Forms.ComboBox();
            this._tableLayoutPanelButtons = new System.Windows.Forms.TableLayoutPanel();
            this._buttonSave = new System.Windows.Forms.Button();
            this._groupBoxTypeSelection = new System.Windows.Forms.GroupBox();
            this._tableLayoutPanelTypeSelection = new System.Windows.Forms.TableLayoutPanel();
            this._radioButtonFilesystem = new System.Windows.Forms.RadioButton();
            this._radioButtonInternet = new System.Windows.Forms.RadioButton();
            this._radioButtonGitHub = new System.Windows.Forms.RadioButton();
            this._folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this._buttonSettings = new System.Windows.Forms.Button();
            this._tableLayoutPanelButtons.SuspendLayout();
            this._groupBoxTypeSelection.SuspendLayout();
            this._tableLayoutPanelTypeSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // _buttonTest
            // 
            this._buttonTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this._buttonTest.Location = new System.Drawing.Point(278, 3);
            this._buttonTest.Name = "_buttonTest";
            this._buttonTest.Size = new System.Drawing.Size(75, 23);
            this._buttonTest.TabIndex = 1;
            this._buttonTest.Text = "Test";
            this._buttonTest.UseVisualStyleBackColor = true;
            this._buttonTest.Click += new System.EventHandler(this.TestClick);
            // 
            // _buttonCancel
            // 
            this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonCancel.Location = new System.Drawing.Point(359, 3);
            this._buttonCancel.Name = "_buttonCancel";
            this._buttonCancel.Size = new System.Drawing.Size(75, 23);
            this._buttonCancel.TabIndex = 2;
            this._buttonCancel.Text = "Cancel";
            this._buttonCancel.UseVisualStyleBackColor = true;
            // 
            // _comboBoxRemotePath
            // 
            this._comboBoxRemotePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._comboBoxRemotePath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this._comboBoxRemotePath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this._comboBoxRemotePath.FormattingEnabled = true;
            this._comboBoxRemotePath.Location = new System.Drawing.Point(12, 69);
            this._comboBoxRemotePath.Name = "_comboBoxRemotePath";
            this._comboBoxRemotePath.Size = new System.Drawing.Size(631, 21);
            this._comboBoxRemotePath.Sorted = true;
            this._comboBoxRemotePath.TabIndex = 1;
            this._comboBoxRemotePath.TextChanged += new System.EventHandler(this.RemotePathTextChanged);
            this._comboBoxRemotePath.Leave += new System.EventHandler(this.RemotePath_Leave);
            // 
            // _tableLayoutPanelButtons
            // 
            this._tableLayoutPanelButtons.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._tableLayoutPanelButtons.ColumnCount = 3;
            this._tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 81F));
            this._tableLayoutPanelButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this._tableLayoutPanelButtons.Controls.Add(this._buttonSave, 0, 0);
            this._tableLayoutPanelButtons.Controls.Add(this._buttonCancel, 2, 0);
            this._tableLayoutPanelButtons.Controls.Add(this._buttonTest, 1, 0);
            this._tableLayoutPanelButtons.Location = new System.Drawing.Point(12, 96);
            this._tableLayoutPanelButtons.Name = "_tableLayoutPanelButtons";
            this._tableLayoutPanelButtons.RowCount = 1;
            this._tableLayoutPanelButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanelButtons.Size = new System.Drawing.Size(631, 30);
            this._tableLayoutPanelButtons.TabIndex = 3;
            // 
            // _buttonSave
            // 
            this._buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonSave.Location = new System.Drawing.Point(197, 3);
            this._buttonSave.Name = "_buttonSave";
            this._buttonSave.Size = new System.Drawing.Size(75, 23);
            this._buttonSave.TabIndex = 0;
            this._buttonSave.Text = "Save";
            this._buttonSave.UseVisualStyleBackColor = true;
            this._buttonSave.Click += new System.EventHandler(this.SaveClick);
            // 
            // _groupBoxTypeSelection
            // 
            this._groupBoxTypeSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._groupBoxTypeSelection.Controls.Add(this._tableLayoutPanelTypeSelection);
            this._groupBoxTypeSelection.Location = new System.Drawing.Point(12, 12);
            this._groupBoxTypeSelection.Name = "_groupBoxTypeSelection";
            this._groupBoxTypeSelection.Size = new System.Drawing.Size(631, 51);
            this._groupBoxTypeSelection.TabIndex = 0;
            this._groupBoxTypeSelection.TabStop = false;
            this._groupBoxTypeSelection.Text = "Connection via";
            // 
            // _tableLayoutPanelTypeSelection
            // 
            this._tableLayoutPanelTypeSelection.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this._tableLayoutPanelTypeSelection.ColumnCount = 3;
            this._tableLayoutPanelTypeSelection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this._tableLayoutPanelTypeSelection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this._tableLayoutPanelTypeSelection.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this._tableLayoutPanelTypeSelection.Controls.Add(this._radioButtonInternet, 0, 0);
            this._tableLayoutPanelTypeSelection.Controls.Add(this._radioButtonFilesystem, 1, 0);
            this._tableLayoutPanelTypeSelection.Controls.Add(this._radioButtonGitHub, 2, 0);
            this._tableLayoutPanelTypeSelection.Location = new System.Drawing.Point(6, 19);
            this._tableLayoutPanelTypeSelection.Name = "_tableLayoutPanelTypeSelection";
            this._tableLayoutPanelTypeSelection.RowCount = 1;
            this._tableLayoutPanelTypeSelection.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanelTypeSelection.Size = new System.Drawing.Size(619, 24);
            this._tableLayoutPanelTypeSelection.TabIndex = 0;
            // 
            // _radioButtonFilesystem
            // 
            this._radioButtonFilesystem.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._radioButtonFilesystem.AutoSize = true;
            this._radioButtonFilesystem.Location = new System.Drawing.Point(272, 3);
            this._radioButtonFilesystem.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this._radioButtonFilesystem.Name = "_radioButtonFilesystem";
            this._radioButtonFilesystem.Size = new System.Drawing.Size(73, 17);
            this._radioButtonFilesystem.TabIndex = 2;
            this._radioButtonFilesystem.TabStop = true;
            this._radioButtonFilesystem.Text = "Filesystem";
            this._radioButtonFilesystem.UseVisualStyleBackColor = true;
            this._radioButtonFilesystem.CheckedChanged += new System.EventHandler(this.ConnectionTypeChanged);
            // 
            // _radioButtonInternet
            // 
            this._radioButtonInternet.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._radioButtonInternet.AutoSize = true;
            this._radioButtonInternet.Location = new System.Drawing.Point(53, 3);
            this._radioButtonInternet.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this._radioButtonInternet.Name = "_radioButtonInternet";
            this._radioButtonInternet.Size = new System.Drawing.Size(99, 17);
            this._radioButtonInternet.TabIndex = 0;
            this._radioButtonInternet.TabStop = true;
            this._radioButtonInternet.Text = "Internet (HTTP)";
            this._radioButtonInternet.UseVisualStyleBackColor = true;
            this._radioButtonInternet.CheckedChanged += new System.EventHandler(this.ConnectionTypeChanged);
            // 
            // _radioButtonGitHub
            // 
            this._radioButtonGitHub.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this._radioButtonGitHub.AutoSize = true;
            this._radioButtonGitHub.Location = new System.Drawing.Point(486, 3);
            this._radioButtonGitHub.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this._radioButtonGitHub.Name = "_radioButtonGitHub";
            this._radioButtonGitHub.Size = new System.Drawing.Size(58, 17);
            this._radioButtonGitHub.TabIndex = 3;
            this._radioButtonGitHub.TabStop = true;
            this._radioButtonGitHub.Text = "GitHub";
            this._radioButtonGitHub.UseVisualStyleBackColor = true;
            this._radioButtonGitHub.CheckedChanged += new System.EventHandler(this.ConnectionTypeChanged);
            // 
            // _folderBrowserDialog
            // 
            this._folderBrowserDialog.Description = "Please select the repository which contains the newest macros for Brirera.";
            this._folderBrowserDialog.ShowNewFolderButton = false;
            // 
            // _buttonSettings
            // 
            this._buttonSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonSettings.Location = new System.Drawing.Point(618, 69);
            this._buttonSettings.Name = "_buttonSettings";
            this._buttonSettings.Size = new System.Drawing.Size(25, 21);
            this._buttonSettings.TabIndex = 2;
            this._buttonSettings.Text = "...";
            this._buttonSettings.UseVisualStyleBackColor = true;
            this._buttonSettings.Click += new System.EventHandler(SettingsClick);
            this._buttonSettings.Visible = false;
            // 
            // SelectRepositoryForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._buttonCancel;
            this.ClientSize = new System.Drawing.Size(655, 128);
            this.Controls.Add(this._buttonSettings);
            this.Controls.Add(this._groupBoxTypeSelection);
            this.Controls.Add(this._tableLayoutPanelButtons);
            this.Controls.Add(this._comboBoxRemotePath);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MinimumSize = new System.Drawing.Size(166, 34);
            this.Name = "SelectRepositoryForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Repository";
            this._tableLayoutPanelButtons.ResumeLayout(false);
            this._groupBoxTypeSelection.ResumeLayout(false);
            this._tableLayoutPanelTypeSelection.ResumeLayout(false);
            this._tableLayoutPanelTypeSelection.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button _buttonTest;
        private System.Windows.Forms.Button _buttonCancel;
        private System.Windows.Forms.ComboBox _comboBoxRemotePath;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanelButtons;
        private System.Windows.Forms.Button _buttonSave;
        private System.Windows.Forms.GroupBox _groupBoxTypeSelection;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanelTypeSelection;
        private System.Windows.Forms.RadioButton _radioButtonInternet;
        private System.Windows.Forms.RadioButton _radioButtonFilesystem;
        private System.Windows.Forms.FolderBrowserDialog _folderBrowserDialog;
        private System.Windows.Forms.Button _buttonSettings;
        private System.Windows.Forms.RadioButton _radioButtonGitHub;
    }
}
