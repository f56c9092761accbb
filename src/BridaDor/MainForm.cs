/*
 * Runs a macro-set switch for the Brirera Pro user files in a window that shows a running log. A
 * named mutex allows only one instance. Once the form is shown, a worker thread checks the folders
 * and this program's own installation, loads the local log file and the repository's server file,
 * and resolves or asks for a macro set. It downloads the set if needed, replaces the installed
 * folders and records the use. The worker and the UI share the _cancelled, _closing and
 * _threadFinished flags, and every UI access from the worker goes through Invoke or BeginInvoke.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace BridaDor
{
	public class MainForm: Form
	{
		#region private fields

		/// <summary>
		/// File name of the copy kept in the switch-files folder; the same name is also requested
		/// from the repository when a new release is downloaded.
		/// </summary>
		private const string _exeName = "BridaDor.exe";

		/// <summary>
		/// Macro set to switch to. It comes from the command line or the selection dialog, and null
		/// means the dialog must ask. CheckForNewMacros may later replace it with the exact
		/// revision to install.
		/// </summary>
		private MacroInfo _startUpMacro;
		/// <summary>
		/// Cooperative cancel flag. It is set by the Cancel button, the closing handler and any
		/// failing step, and the worker checks it before each step and inside copy loops.
		/// </summary>
		private bool _cancelled;
		/// <summary>
		/// Set when the form is closing or when another copy of the program has been launched; at
		/// the end the worker then posts Close so the form goes away.
		/// </summary>
		private bool _closing;
		/// <summary>
		/// Set by the worker only after its final UI update has been posted or run; MainFormClosing
		/// polls it to decide whether the close may proceed.
		/// </summary>
		private bool _threadFinished;
		/// <summary>
		/// Created in the constructor but started in MainFormShown; it stays null when the
		/// constructor returns early, so nothing runs in that case.
		/// </summary>
		private Thread _thread;

		/// <summary>
		/// Static so that the launch code in CheckInstallation and CheckForNewRelease can close it
		/// before starting another copy, which then can create the mutex itself.
		/// </summary>
		private static Mutex _mutex;
		private bool _mutexCreatedNew;
		private const string _mutexName = "BridaDor";

		private TextBox _textBox;
		private Button _buttonContinue;
		private Button _buttonCancel;
		private CheckBox _checkBoxAutoClose;
		private OpenFileDialog _selectBrireraProPathDialog;
		private ProgressBar _progressBar;

		#endregion

		#region constructors

		/// <summary>
		/// Accepts either no arguments or exactly one of the form "-name". For example, "-Quokka"
		/// becomes MacroInfo.FromLocalName("Quokka"). Any other argument list prints an error and
		/// returns before the worker thread is created.
		/// </summary>
		public MainForm(string[] args)
		{
			InitializeComponent();

			_checkBoxAutoClose.Checked = Properties.Settings.Default.AutoClose;

			var version = Assembly.GetEntryAssembly().GetName().Version;
			// Overwrites only the first banner line set in InitializeComponent with the entry
			// assembly's four-part version.
			var lines = _textBox.Lines; lines[0] = string.Format("Brirera Pro User Files Switch [Version {0}.{1}.{2}.{3}]", version.Major, version.Minor, version.Build, version.Revision); _textBox.Lines = lines;

			_mutex = new Mutex(false, _mutexName, out _mutexCreatedNew);
			// Retry closes the handle and opens the mutex again, so a retry succeeds once the
			// other instance has exited; Cancel leaves _mutexCreatedNew false.
			while (!_mutexCreatedNew && DialogResult.Retry == MessageBox.Show("One instance of the Brirera Pro Files Switch is already running.", null, MessageBoxButtons.RetryCancel, MessageBoxIcon.Error)) { _mutex.Close(); _mutex = new Mutex(false, _mutexName, out _mutexCreatedNew); }
			if (!_mutexCreatedNew) { Close(); return; }

			if (!(args == null || args.Length == 0)) {
				if (args.Length == 1 && args[0].Length > 1 && args[0][0] == '-')
					_startUpMacro = MacroInfo.FromLocalName(args[0].Substring(1));
				else {
					AppendLine("invalid input variables");

					return;
				}
			} else _startUpMacro = null;

			_cancelled = false;
			_closing = false;
			_threadFinished = false;
			// The thread is not started here: Invoke calls from the worker need the window handle,
			// which exists once the form is shown.
			_thread = new Thread(ActionThread);
		}

		private void AutoCloseCheckedChanged(object sender, EventArgs e)
		{
			// Only the in-memory setting changes here; MainFormClosed persists it.
			Properties.Settings.Default.AutoClose = _checkBoxAutoClose.Checked;
		}

		#endregion

		private void ContinueClick(object sender, EventArgs e)
		{
			// A setting that starts with a backslash is taken as relative to Program Files, e.g.
			// "\Brirera\Brirera.exe" becomes ProgramFiles\Brirera\Brirera.exe. If that file is
			// missing, Brirera.exe next to this program is tried, and then the user is asked.
			var brireraPath = Properties.Settings.Default.BrireraProPath;
			if (brireraPath.StartsWith("\\")) brireraPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), brireraPath.Substring(1));
			if (!File.Exists(brireraPath)) brireraPath = Path.Combine(Application.StartupPath, "Brirera.exe");
			if (!File.Exists(brireraPath)) {
				if (DialogResult.OK != MessageBox.Show(this, "Brirera Pro could not be found. Would you like to find it now?", "Brirera Pro not found", MessageBoxButtons.OKCancel)) return;
				_selectBrireraProPathDialog.FileName = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Brirera.exe";
				if (DialogResult.OK != _selectBrireraProPathDialog.ShowDialog(this)) return;
				brireraPath = _selectBrireraProPathDialog.FileName;
				// The path the user picks is stored so the next run finds it without asking; it is
				// saved in MainFormClosed.
				Properties.Settings.Default.BrireraProPath = brireraPath;
			}

			AppendLine("started: \"{0}\"", brireraPath);
			// Also reached without a click, when the worker finishes successfully with AutoClose
			// enabled, so the external program starts and this window closes on its own.
			Process.Start(brireraPath);
			Close();
		}

		private void CancelClick(object sender, EventArgs e)
		{
			_cancelled = true;
			// The button reads "Exit" only after the worker has finished; before that a click just
			// sets the flag, which the worker sees at its next check.
			if (_buttonCancel.Text == "Exit") Close();
		}

		private void MainFormShown(object sender, EventArgs e)
		{
			if (_thread != null) _thread.Start();
		}

		private void MainFormClosing(object sender, FormClosingEventArgs e)
		{
			// Both flags are raised so the worker stops early and closes the form itself when it
			// ends.
			if (_thread != null) {
				_closing = true;
				_cancelled = true;
				if (!_threadFinished) {
					// Waits about half a second in ten rounds, pumping messages so the worker's
					// blocking Invoke calls can complete. If the worker still is not done, the
					// close is refused; the worker later posts Close because _closing is set.
					for (int i = 0; i != 10; ++i) {
						Thread.Sleep(50);
						Application.DoEvents();
						Thread.Sleep(0);
						if (_threadFinished) return;
					} e.Cancel = true;
				}
			}
		}

		private void MainFormClosed(object sender, FormClosedEventArgs e)
		{
			// Persists AutoClose and any Brirera Pro path chosen in ContinueClick.
			Properties.Settings.Default.Save();
		}

		#region helper methods

		/// <summary>
		/// Worker-thread variants: each one blocks until the UI thread has appended the text.
		/// </summary>
		private void InvokeAppendLine(string str)
		{
			Invoke(new Action(() => AppendLine(str)));
		}

		private void InvokeAppendLine(string format, params object[] args)
		{
			Invoke(new Action(() => AppendLine(format, args)));
		}

		private void AppendLine(string str)
		{
			// Continuation lines get the ">> " prompt, and a fresh prompt is appended at the end.
			// For example, "a\r\nb" is written as "a\r\n>> b\r\n>> ".
			str = str.Replace(Environment.NewLine, Environment.NewLine + ">> ");
			_textBox.AppendText(string.Format("{0}{1}>> ", str, Environment.NewLine));
			// Forces a repaint, because the UI thread may be busy between messages while lines are
			// appended.
			this.Update();
		}

		private void AppendLine(string format, params object[] args)
		{
			AppendLine(string.Format(format, args));
		}

		private bool IsBrireraRunning()
		{
			// Matches by process name only, so any process named Brirera counts as running.
			var processes = Process.GetProcessesByName("Brirera");
			return !(processes == null || processes.Length == 0);
		}

		private DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			// Cancel is the fallback if the lambda never assigns a result. The box is shown on the
			// UI thread, owned by this form, and the worker waits until it is dismissed.
			var result = DialogResult.Cancel;

			Invoke(new Action(() => result = MessageBox.Show(this, text, caption, buttons, icon)));

			return result;
		}

		private void CheckBrireraProUserFiles(string pathUserFiles)
		{
			// Missing user files stop the whole run, because every later step copies into or
			// checks this folder.
			if (!Directory.Exists(pathUserFiles)) {
				InvokeAppendLine("Brirera Pro User Files not found");
				_cancelled = true;
			}
		}

		private void CheckSwitchFiles(string pathSwitchFiles, ref bool noChanges)
		{
			if (!Directory.Exists(pathSwitchFiles)) {
				// Creating the folder counts as a change, so the final message will not claim that
				// nothing changed.
				Directory.CreateDirectory(pathSwitchFiles);
				noChanges = false;
				InvokeAppendLine("destination for Brirera Pro Switch Files created");
			}
		}

		private void CheckInstallation(string pathSwitchFiles, ref bool noChanges)
		{
			// The installed copy lives in the switch-files folder under _exeName; when this path
			// matches the running executable, the program is already installed.
			var dstExePath = Path.Combine(pathSwitchFiles, _exeName);
			// If the running executable is not the installed copy, then unless installation is
			// refused or an update fails, the code reaches the launch at the end. So even when the
			// user declines an update, the existing installed copy is started and this instance
			// shuts down.
			if (!Application.ExecutablePath.Equals(dstExePath, StringComparison.CurrentCultureIgnoreCase)) {
				if (File.Exists(dstExePath)) {
					bool tryToUpdate = false;
					// An unreadable version in the installed file raises an exception, which leads
					// to an offer to replace the file instead.
					try { if (AssemblyName.GetAssemblyName(dstExePath).Version < Assembly.GetEntryAssembly().GetName().Version) tryToUpdate = DialogResult.Yes == ShowMessageBox("Would you like to update now?", "Installation", MessageBoxButtons.YesNo, MessageBoxIcon.Question); }
					catch (Exception ex) { ShowException(ex); tryToUpdate = DialogResult.Yes == ShowMessageBox("There seems to be a problem with the installated software. Would you like to replace it now?", "Installation", MessageBoxButtons.YesNo, MessageBoxIcon.Question); }

					if (tryToUpdate) {
						try {
							noChanges = false;
							// The old copy goes to the recycle bin first; a failure in either call
							// cancels the run and skips the launch.
							FileSystem.DeleteFile(dstExePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
							FileSystem.CopyFile(Application.ExecutablePath, dstExePath, UIOption.AllDialogs, UICancelOption.ThrowException);
						}
						catch (Exception ex) { ShowException(ex); ShowMessageBox("The update was not successfully installed.", "Installation", MessageBoxButtons.OK, MessageBoxIcon.Error); _cancelled = true; return; }
					}
				}
				else {
					if (DialogResult.Yes != ShowMessageBox("Would you like to install this application now?", "Installation", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) { _cancelled = true; return; }

					noChanges = false;
					FileSystem.CopyFile(Application.ExecutablePath, dstExePath, UIOption.AllDialogs, UICancelOption.ThrowException);
				}

				// Releasing the mutex lets the launched copy become the single instance. Raising
				// the flags makes this worker skip its remaining steps and then close the form.
				if (_mutex != null) _mutex.Close();
				_cancelled = true;
				_closing = true;
				Process.Start(new ProcessStartInfo { FileName = dstExePath, UseShellExecute = true, WorkingDirectory = pathSwitchFiles, });
			}
			else CreateShortcut("Brirera Pro Macros Settings", "Launch Brirera Pro Macros Settings");
		}

		private ServerFile LoadServerFile(Clients.IRepositoryClient client)
		{
			// When construction fails, OK returns null so the run continues with only local
			// macros. Any other answer cancels the run.
			try { return new ServerFile(client); }
			catch (Exception e) {
				ShowException(e);
				if (DialogResult.OK != ShowMessageBox(
					string.Format("Connecting to repository failed" + Environment.NewLine + Environment.NewLine + "Would you like to continue?"),
					"Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) { InvokeAppendLine("connecting to repository failed."); _cancelled = true; }
				return null;
			}
		}

		private void CheckForNewRelease(ServerFile serverFile)
		{
			// Only a strictly newer release triggers the offer, and a failed download only warns
			// without cancelling.
			if (serverFile.LatestRelease > Assembly.GetEntryAssembly().GetName().Version)
				if (DialogResult.Yes == ShowMessageBox("A new version of this software is available. Would you like to download and install it now?", "Installation", MessageBoxButtons.YesNo, MessageBoxIcon.Question)) {
					try {
						// A random subfolder of the temp folder keeps the downloaded file from
						// colliding with an earlier download of the same name.
						var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), _exeName);
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						serverFile.Client.DownloadFile(_exeName, path, long.MaxValue);
						// Same hand-off as in CheckInstallation: this instance releases the mutex,
						// launches the downloaded copy and winds down.
						if (_mutex != null) _mutex.Close();
						_cancelled = true;
						_closing = true;
						Process.Start(new ProcessStartInfo { FileName = path, UseShellExecute = true, WorkingDirectory = Path.GetDirectoryName(path), });
					}
					catch (Exception ex) { ShowException(ex); ShowMessageBox("The update has failed.", "Installation", MessageBoxButtons.OK, MessageBoxIcon.Warning); }
				}
		}

		private LogFile LoadLogFile(string pathSwitchFiles)
		{
			return new LogFile(pathSwitchFiles);
		}

		private void SynchronizeChangelogs(LogFile logFile, ServerFile serverFile)
		{
			// For each macro key present both locally and remotely, remote changelog text is
			// copied onto local entries whose content matches. Local entries without a remote
			// counterpart keep their changelog.
			foreach (var localList in logFile.Macros) foreach (var remoteList in serverFile.Macros) if (localList.Key == remoteList.Key)
						foreach (var remoteMacro in remoteList.Value) {
							var localMacro = localList.Value.Find(item => remoteMacro.EqualContent(item));
							if (localMacro != null) localMacro.Changelog = remoteMacro.Changelog;
						}
		}

		private void MarkIncompleteInstallations(LogFile logFile, string pathUserFiles)
		{
			// An installation is marked incomplete (revision -1) as soon as one of its folders is
			// missing from the user files; the change stays in memory until a later save.
			foreach (var installation in logFile.Installations) {
				foreach (var folder in installation.FolderList) if (!Directory.Exists(Path.Combine(pathUserFiles, folder))) { installation.Revision = -1; break; }
			}
		}

		private void ReportIncompleteInstallations(LogFile logFile, string pathUserFiles)
		{
			bool isChanged = false;
			List<string> messedUpNames = null;
			// Entries already at -1 from MarkIncompleteInstallations are listed without being
			// checked again; only newly found gaps set isChanged.
			foreach (var installation in logFile.Installations) {
				bool isOK = installation.Revision != -1;
				if (isOK) foreach (var folder in installation.FolderList) if (!Directory.Exists(Path.Combine(pathUserFiles, folder))) { installation.Revision = -1; isChanged = true; isOK = false; break; }
				if (!isOK) (messedUpNames ?? (messedUpNames = new List<string>())).Add(installation.Macro);
			}

			if (!(messedUpNames == null || messedUpNames.Count == 0)) if (DialogResult.OK != ShowMessageBox(
					string.Format("The following macros are incompletely installed since the last macro switch:" + Environment.NewLine + Environment.NewLine +
						"\t{0}" + Environment.NewLine + Environment.NewLine + "Would you like to continue?", string.Join(Environment.NewLine + "\t", messedUpNames.ToArray())),
					"Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) { _cancelled = true; }

			// The log is written only if this pass marked a new entry, so a clean run causes no
			// extra write.
			if (isChanged) logFile.Save();
		}

		private ProgressAction SelectMacro(LogFile logFile, ServerFile serverFile, string pathSwitchFiles, string pathUserFiles, ref bool noChanges, bool isBrireraRunning)
		{
			var progressAction = ProgressAction.ContinueNormal;
			// A ref parameter cannot be captured by a lambda, so a local copy travels into the
			// dialog callback, and the finally block writes it back even if the dialog throws.
			var noChangesInner = noChanges;
			try {
				Invoke(new Action(delegate () {
					// The dialog receives UninstallAll as a callback, so removal can run on the UI
					// thread while the dialog is open.
					using (var frm = new SelectMacroForm(logFile, () => UninstallAll(logFile, pathSwitchFiles, pathUserFiles, ref noChangesInner, isBrireraRunning), logFile.Macros, serverFile == null ? null : serverFile.Macros)) {
						frm.ShowDialog(this);
						_startUpMacro = frm.SelectedMacro;
						progressAction = frm.ProgressAction;
					}
				}));
			}
			finally { noChanges = noChangesInner; }
			// Closing the dialog with ContinueNormal but no selection ends the run instead of
			// starting the switch without a macro.
			if (progressAction == ProgressAction.ContinueNormal && _startUpMacro == null) { InvokeAppendLine("no macro has been selected"); _cancelled = true; }
			return progressAction;
		}

		private void UninstallAll(LogFile logFile, string pathSwitchFiles, string pathUserFiles, ref bool noChanges, bool isBrireraRunning)
		{
			// Installed folders are removed first; if Brirera is running and any of them still
			// exists, RemoveDstMacroFolders cancels, and nothing in the switch folder is touched.
			foreach (var macroName in logFile.GetInstalledMacros()) {
				RemoveDstMacroFolders(logFile, macroName, pathUserFiles, ref noChanges, isBrireraRunning);
			} if (_cancelled) return;

			// Iterates a copy of the macro list because RemoveMacro changes logFile.Macros inside
			// the loop.
			foreach (var macroLog in new List<KeyValuePair<string, List<MacroInfo>>>(logFile.Macros)) {
				foreach (var macro in macroLog.Value) {
					var pathDst = Path.Combine(pathSwitchFiles, macro.DirectoryName);
					if (Directory.Exists(pathDst)) {
						InvokeAppendLine("removing: \"{0}\"", macro.DirectoryName);
						// Pumps messages before each deletion so a Cancel click can set the flag;
						// cancelling here leaves the log unsaved.
						Application.DoEvents(); if (_cancelled) return;
						FileSystem.DeleteDirectory(pathDst, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
					}
				}
				logFile.RemoveMacro(macroLog.Key);
			}

			logFile.Save();
			InvokeAppendLine("all macros have been removed");
		}

		private void CheckForNewMacros(string pathSwitchFiles, ServerFile serverFile, LogFile logFile, ref bool noChanges)
		{
			CheckForNewMacros(ref _startUpMacro, pathSwitchFiles, serverFile, logFile, ref noChanges);
		}

		/// <summary>
		/// Resolves the requested macro set to one concrete revision and downloads it if it is not
		/// local yet. A set found neither on the server nor in the log cancels. Any dialog answer
		/// of Cancel also cancels, leaving macro unchanged.
		/// </summary>
		private void CheckForNewMacros(ref MacroInfo macro, string pathSwitchFiles, ServerFile serverFile, LogFile logFile, ref bool noChanges)
		{
			if (serverFile == null || !serverFile.Contains(macro)) if (!logFile.Contains(macro)) {
						if (macro.IsSpecified) InvokeAppendLine("specified macros \"{0}\" with revision {1} could not be found.", macro.Name, macro.Revision);
						else InvokeAppendLine("specified macros \"{0}\" could not be found.", macro.Name);
						_cancelled = true; return;
					}

			// Without a given revision, an installed set is preferred, so a plain "-name" start
			// keeps the current installation unless a newer one is offered.
			if (!macro.IsSpecified && logFile.IsInstalled(macro.Name)) { var tmp = logFile.GetInstalledMacro(macro.Name); if (tmp != null) macro = tmp; }
			var logMacro = logFile.GetNewestMacroRevision(macro.Name);
			var remoteMacro = serverFile == null ? null : serverFile.GetNewestMacroRevision(macro.Name);
			// Picks the newest revision across local and remote, and a tie goes to the local copy.
			// For example, local 5 and remote 7 give remote 7; local 7 and remote 7 give local 7.
			var atLeastOne = logMacro == null ? remoteMacro : remoteMacro == null ? logMacro : logMacro.Revision >= remoteMacro.Revision ? logMacro : remoteMacro;

			if (macro.IsSpecified) {
				// With an explicit revision, Yes switches to the newest one and No keeps the
				// requested one; a revision that is not local must then be confirmed for download.
				if (atLeastOne.Revision > macro.Revision)
					switch (ShowMessageBox(
						string.IsNullOrEmpty(atLeastOne.Changelog) ? string.Format("A new version of {0} macros with revision {1} is available." + Environment.NewLine + Environment.NewLine + "Would you like to start with a newer version?", atLeastOne.Name, atLeastOne.Revision) :
						string.Format("A new version of {0} macros with revision {1} is available." + Environment.NewLine + Environment.NewLine + "Changelog:" + Environment.NewLine + atLeastOne.Changelog + Environment.NewLine + Environment.NewLine + "Would you like to start with a newer version?", atLeastOne.Name, atLeastOne.Revision),
						"Newer version available", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question)) { case DialogResult.Yes: macro = atLeastOne; break; case DialogResult.No: break; default: _cancelled = true; return; }

				if (!logFile.Contains(macro)) if (DialogResult.OK != ShowMessageBox(
							string.Format("In order to open Brirera Pro with {0} macros with revision {1}, they need to be downloaded from the repository to your computer." + Environment.NewLine + Environment.NewLine +
							"Would you like to continue?", macro.Name, macro.Revision),
							"Download required", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) { InvokeAppendLine("required {0} macros were not downloaded", macro.Name); _cancelled = true; return; }
			}
			else if (logFile.Contains(macro))
				if (atLeastOne.Revision > logMacro.Revision)
					switch (ShowMessageBox(
						string.IsNullOrEmpty(atLeastOne.Changelog) ? string.Format("A new version of {0} macros with revision {1} is available." + Environment.NewLine + Environment.NewLine + "Would you like to update now?", atLeastOne.Name, atLeastOne.Revision) :
						string.Format("A new version of {0} macros with revision {1} is available." + Environment.NewLine + Environment.NewLine + "Changelog:" + Environment.NewLine + atLeastOne.Changelog + Environment.NewLine + Environment.NewLine + "Would you like to update now?", atLeastOne.Name, atLeastOne.Revision),
						"Update available", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question)) { case DialogResult.Yes: macro = remoteMacro; break; case DialogResult.No: macro = logMacro; break; default: _cancelled = true; return; }
				else macro = logMacro;
			else { if (DialogResult.OK != ShowMessageBox(
						string.Format("In order to open Brirera Pro with {0} macros, they need to be downloaded from the repository to your computer." + Environment.NewLine + Environment.NewLine +
						"Would you like to continue?", macro.Name, remoteMacro.Revision),
						"Download required", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) { InvokeAppendLine("required {0} macros were not downloaded", macro.Name); _cancelled = true; return; } macro = remoteMacro; }

			// Every branch above ends with a macro carrying a revision; this guards the download
			// path, which needs one.
			if (!macro.IsSpecified) throw new Exception("internal error");
			if (!logFile.Contains(macro)) {
				noChanges = false;
				var pathDst = Path.Combine(pathSwitchFiles, macro.DirectoryName);
				// A leftover folder from an interrupted download is sent to the recycle bin so the
				// new download starts empty.
				if (Directory.Exists(pathDst)) FileSystem.DeleteDirectory(pathDst, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
				InvokeAppendLine("new {0} macros with revision {1} are beeing downloaded", macro.Name, macro.Revision);
				// The ref parameter cannot be used inside the lambda below, so its current value
				// is copied.
				var tmpMacro = macro;

				EventHandler<Clients.ClientNotifyEventArgs> eventHandler = (sender, e) => {
					var path = e.FullPath;
					var action = e.Action;
					if (path.StartsWith(pathDst)) InvokeAppendLine("{0}{1} ({2})", tmpMacro.Name, path.Substring(pathDst.Length), action);
					else InvokeAppendLine("{0} ({1})", path, action);
					// Progress of -1 leaves the bar alone. Other values are scaled by 100, so 0.37
					// shows as 37 on the default 0 to 100 bar.
					if (e.Progress != -1) Invoke(new Action(() => { _progressBar.Value = (int)Math.Round(100 * e.Progress); _progressBar.Visible = true; }));
					// Asks the client to stop the transfer when the user has cancelled.
					if (_cancelled) e.Cancel();
				};

				serverFile.Client.Notify += eventHandler;
				serverFile.DownloadMacro(macro, pathDst);
				serverFile.Client.Notify -= eventHandler;
				Invoke(new Action(() => _progressBar.Visible = false));
				InvokeAppendLine("new {0} macros with revision {1} are downloaded", macro.Name, macro.Revision);
				// Passed by ref so the log may hand back its own stored entry, which later steps
				// then use.
				logFile.AddMacro(ref macro);
				logFile.Save();
			}
		}

		private void CheckSrcMacroFolders(string pathSwitchFiles)
		{
			// Skipped after a cancel, because _startUpMacro may be unresolved at that point.
			if (!_cancelled) CheckSrcMacroFolders(_startUpMacro, pathSwitchFiles);
		}

		private void CheckSrcMacroFolders(MacroInfo macro, string pathSwitchFiles)
		{
			var pathDst = Path.Combine(pathSwitchFiles, macro.DirectoryName);
			// Checks the downloaded set's folder first, then every folder it lists; the first
			// missing one cancels, so nothing is copied from an incomplete source.
			if (!Directory.Exists(pathDst)) { InvokeAppendLine("source folder \"{0}\" not found", pathDst); _cancelled = true; return; }
			macro.ReadFolderList(pathSwitchFiles);
			foreach (var folder in macro.FolderList) {
				var srcFolderPath = Path.Combine(pathDst, folder);
				if (!Directory.Exists(srcFolderPath)) { InvokeAppendLine("source folder \"{0}\" not found", srcFolderPath); _cancelled = true; return; }
			}
		}

		private void CleanUpDstMacroFolders(LogFile logFile, string pathUserFiles, string pathSwitchFiles, ref bool noChanges, bool isBrireraRunning)
		{
			// The NIST and Quokka sets exclude each other: choosing one removes the other's
			// installed folders before anything is copied.
			if (_startUpMacro.Name.Equals("NIST", StringComparison.CurrentCultureIgnoreCase)) RemoveDstMacroFolders(logFile, "Quokka", pathUserFiles, ref noChanges, isBrireraRunning);
			if (_cancelled) return;
			if (_startUpMacro.Name.Equals("Quokka", StringComparison.CurrentCultureIgnoreCase)) RemoveDstMacroFolders(logFile, "NIST", pathUserFiles, ref noChanges, isBrireraRunning);
			if (_cancelled) return;
			CleanUpDstMacroFolders(logFile, _startUpMacro, pathUserFiles, pathSwitchFiles, ref noChanges, isBrireraRunning);
		}

		private void CleanUpDstMacroFolders(LogFile logFile, MacroInfo macro, string pathUserFiles, string pathSwitchFiles, ref bool noChanges, bool isBrireraRunning)
		{
			macro.ReadFolderList(pathSwitchFiles);
			// A set that is installed in exactly this revision is left in place; any other
			// installed revision of the same name is removed first.
			if (!logFile.IsInstalled(macro)) RemoveDstMacroFolders(logFile, macro.Name, pathUserFiles, ref noChanges, isBrireraRunning);
		}

		private void RemoveDstMacroFolders(LogFile logFile, string macroName, string pathUserFiles, ref bool noChanges, bool isBrireraRunning)
		{
			// A null list means nothing is installed under this name, and the log stays untouched.
			var folderList = logFile.GetInstalledFolderList(macroName);
			if (folderList != null) {
				foreach (var folder in folderList) {
					var path = Path.Combine(pathUserFiles, folder);
					if (Directory.Exists(path)) {
						// The refusal applies only when a folder actually has to be deleted, so a
						// running Brirera blocks no removal that would do nothing.
						if (isBrireraRunning) { InvokeAppendLine("cannot remove files while Igro Pro is running"); _cancelled = true; return; }
						InvokeAppendLine("removing: \"{0}\"", folder); if (_cancelled) return;
						noChanges = false;
						FileSystem.DeleteDirectory(path, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
					}
				} logFile.RemoveInstallation(macroName);
			}
		}

		private void TransferMacroFolders(LogFile logFile, string pathUserFiles, string pathSwitchFiles, ref bool noChanges)
		{
			TransferMacroFoldersSub(_startUpMacro, logFile, pathUserFiles, pathSwitchFiles, ref noChanges);
		}

		private void TransferMacroFoldersSub(MacroInfo macro, LogFile logFile, string pathUserFiles, string pathSwitchFiles, ref bool noChanges)
		{
			// The installation is recorded and saved before copying, so an interrupted copy leaves
			// an entry that MarkIncompleteInstallations and ReportIncompleteInstallations can flag
			// later.
			logFile.AddInstallation(macro);
			logFile.Save();
			var pathDst = Path.Combine(pathSwitchFiles, macro.DirectoryName);
			foreach (var folder in macro.FolderList) {
				var srcFolderPath = Path.Combine(pathDst, folder);
				var dstFolderPath = Path.Combine(pathUserFiles, folder);
				// A folder absent from the user files is copied whole; an existing one is merged
				// file by file in the overload below.
				if (!Directory.Exists(dstFolderPath)) {
					InvokeAppendLine("copying:  \"{0}\"", folder); if (_cancelled) return;
					noChanges = false;
					FileSystem.CopyDirectory(srcFolderPath, dstFolderPath, UIOption.AllDialogs, UICancelOption.ThrowException);
				}
				else TransferMacroFoldersSub(new DirectoryInfo(srcFolderPath), new DirectoryInfo(dstFolderPath), folder, ref noChanges);

				if (_cancelled) break;
			}
		}

		private static bool IsSameFile(FileInfo srcFile, FileInfo dstFile)
		{
			// A length mismatch rejects the pair without reading either file; otherwise both files
			// are read fully into memory and compared byte by byte.
			if (srcFile.Length != dstFile.Length) return false;
			var srcBytes = File.ReadAllBytes(srcFile.FullName);
			var dstBytes = File.ReadAllBytes(dstFile.FullName);
			if (srcBytes.Length != dstBytes.Length) return false;
			for (int octet = 0; octet != srcBytes.Length; ++octet) if (srcBytes[octet] != dstBytes[octet]) return false;
			return true;
		}

		private void TransferMacroFoldersSub(DirectoryInfo srcDirectoryInfo, DirectoryInfo dstDirectoryInfo, string subFolder, ref bool noChanges)
		{
			var dstFiles = dstDirectoryInfo.GetFiles();
			// A source file is copied unless the destination has a file with the same name
			// (case-insensitive) and identical bytes. A differing file is sent to the recycle bin
			// first, and destination files absent from the source are kept.
			foreach (var srcFile in srcDirectoryInfo.GetFiles()) if (!Array.Exists(dstFiles, dstFile => dstFile.Name.Equals(srcFile.Name, StringComparison.CurrentCultureIgnoreCase) && IsSameFile(srcFile, dstFile))) {
						var dstPath = Path.Combine(dstDirectoryInfo.FullName, srcFile.Name);
						if (File.Exists(dstPath)) {
							InvokeAppendLine("replacing:\"{0}\"", Path.Combine(subFolder, srcFile.Name)); if (_cancelled) return;
							FileSystem.DeleteFile(dstPath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin, UICancelOption.ThrowException);
						}
						else InvokeAppendLine("copying:  \"{0}\"", Path.Combine(subFolder, srcFile.Name));
						if (_cancelled) return;
						noChanges = false;
						FileSystem.CopyFile(srcFile.FullName, dstPath, UIOption.OnlyErrorDialogs, UICancelOption.ThrowException);
					} if (_cancelled) return;

			var srcDirectories = srcDirectoryInfo.GetDirectories();
			var dstDirectories = dstDirectoryInfo.GetDirectories();
			foreach (var srcDirectory in srcDirectories) {
				// Subfolders are matched by name ignoring case. A missing one is copied whole, and
				// an existing one is merged recursively with its relative path extended for the
				// log.
				var dstDirectoryIndex = Array.FindIndex(dstDirectories, dstDirectory => dstDirectory.Name.Equals(srcDirectory.Name, StringComparison.CurrentCultureIgnoreCase));
				if (dstDirectoryIndex == -1) {
					InvokeAppendLine("copying:  \"{0}\"", subFolder); if (_cancelled) return;
					noChanges = false;
					FileSystem.CopyDirectory(srcDirectory.FullName, Path.Combine(dstDirectoryInfo.FullName, srcDirectory.Name), UIOption.AllDialogs, UICancelOption.ThrowException);
				}
				else TransferMacroFoldersSub(srcDirectory, dstDirectories[dstDirectoryIndex], Path.Combine(subFolder, srcDirectory.Name), ref noChanges);

				if (_cancelled) return;
			}
		}

		private void UpdateMainPanelTitle(string pathUserFiles, ref bool noChanges, bool isBrireraRunning)
		{
			if (isBrireraRunning) { InvokeAppendLine("cannot update main panel while Brirera Pro is running"); return; }
			// Edits a fixed panel file under the user files; if it is absent, nothing happens and
			// no message is written.
			var path = Path.Combine(pathUserFiles, "User Procedures\\NCNR_User_Procedures\\Reduction\\SANS_Quokka\\MainPanel.ipf");
			if (File.Exists(path)) {
				try {
					var lineList = File.ReadAllLines(path);
					var key = " as \"SANS Reduction Controls";
					var index = -1;
					bool isChanged = false;
					// Each search starts one line past the previous hit, so every line containing
					// the key is visited exactly once.
					while (-1 != (index = Array.FindIndex(lineList, index + 1, line => line.Contains(key)))) {
						var before = lineList[index];
						// Keeps text up to the key and replaces the rest. For example, a line
						// ending in as "SANS Reduction Controls" becomes as "SANS Reduction
						// Controls (Revision: 12)" for revision 12. An already updated line stays
						// equal, so the file is not rewritten.
						var after = before.Substring(0, before.IndexOf(key) + key.Length) + string.Format(" (Revision: {0})\"", _startUpMacro.Revision);
						if (before != after) { lineList[index] = after; isChanged = true; }
					}
					if (isChanged) { noChanges = false; File.WriteAllLines(path, lineList); }
					InvokeAppendLine("main panel successfully updated");
				}
				catch (Exception ex) { InvokeAppendLine("main panel update failed:"); ShowException(ex); }
			}
		}

		private void LogMacroUse(LogFile logFile)
		{
			// Records the use of the chosen set and saves it right away, so the record survives
			// even if a later step fails.
			logFile.AddLog(_startUpMacro);
			logFile.Save();
		}

		private void ShowException(Exception e)
		{
			// Writes the full exception text and its inner exception into the log box; callers
			// decide on their own whether to cancel.
			InvokeAppendLine("an exception occured during execution");
			InvokeAppendLine(e.ToString());
			if (e.InnerException != null) { InvokeAppendLine("inner exception:"); InvokeAppendLine(e.InnerException.ToString()); }
		}

		private void ActionThread()
		{
			// Cleared after uninstall-all, which skips the whole switch and ends with an Exit
			// button instead of Continue.
			bool awaitUserInput = true;
			// Stays true until any step changes something on disk, and decides whether the final
			// message reads "no changes have been made".
			bool noChanges = true;
			// Sampled once at the start; a Brirera Pro that starts or stops later during the run
			// is not noticed.
			var isBrireraRunning = IsBrireraRunning();

			var pathMyDocument = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WaveMetrics");
			var pathUserFiles = Path.Combine(pathMyDocument, "Brirera Pro 6 User Files");
			var pathSwitchFiles = Path.Combine(pathMyDocument, "Brirera Pro 6 Switch Files");
			LogFile logFile = null;
			Clients.IRepositoryClient repoClient = null;
			ServerFile serverFile = null;

			try {
				if (!_cancelled) CheckBrireraProUserFiles(pathUserFiles);
				if (!_cancelled) CheckSwitchFiles(pathSwitchFiles, ref noChanges);
				if (!_cancelled) CheckInstallation(pathSwitchFiles, ref noChanges);

				ProgressAction progressAction;
				// Repeats while the dialog returns something other than ContinueNormal. Each round
				// reloads the log and reconnects with a fresh client, disposing the previous one,
				// so changes made from the dialog are picked up.
				do {
					progressAction = ProgressAction.ContinueNormal;
					if (!_cancelled) logFile = LoadLogFile(pathSwitchFiles);
					if (!_cancelled) MarkIncompleteInstallations(logFile, pathUserFiles);

					if (!_cancelled) { if (repoClient != null) { repoClient.Dispose(); repoClient = null; }
						InvokeAppendLine("connecting to server...");
						// A failed connection only logs the error; LoadServerFile then decides
						// whether to go on without a server.
						try { repoClient = Clients.RepositoryClient.CreateDefault(this); }
						catch (Exception e) { ShowException(e); repoClient = null; }
					}
					if (!_cancelled) serverFile = LoadServerFile(repoClient);
					if (!_cancelled) if (serverFile != null) CheckForNewRelease(serverFile);
					if (!_cancelled) if (serverFile != null) SynchronizeChangelogs(logFile, serverFile);

					// The dialog appears only when no macro came from the command line; with a
					// command-line macro the loop runs once.
					if (!_cancelled && _startUpMacro == null) {
						progressAction = SelectMacro(logFile, serverFile, pathSwitchFiles, pathUserFiles, ref noChanges, isBrireraRunning);
						if (progressAction == ProgressAction.UninstallAll) {
							UninstallAll(logFile, pathSwitchFiles, pathUserFiles, ref noChanges, isBrireraRunning);
							awaitUserInput = false;
						}
					}
				} while (!_cancelled && awaitUserInput && progressAction != ProgressAction.ContinueNormal);

				if (!_cancelled && awaitUserInput) CheckForNewMacros(pathSwitchFiles, serverFile, logFile, ref noChanges);

				if (!_cancelled && awaitUserInput) InvokeAppendLine("preparing for {0} macros with revision {1}", _startUpMacro.Name, _startUpMacro.Revision);
				if (!_cancelled && awaitUserInput) CheckSrcMacroFolders(pathSwitchFiles);
				if (!_cancelled && awaitUserInput) {
					// With Brirera running, the run stops after checks and downloads and changes
					// no user files, but it still offers Continue.
					if (isBrireraRunning) ShowMessageBox("Because Brirera Pro is currently running no modifications can be applied." + Environment.NewLine + Environment.NewLine + "If you still would like to modify the installed macros, please close Brirera Pro and run this program again.", "Igro Pro is running", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					else {
						if (!_cancelled) CleanUpDstMacroFolders(logFile, pathUserFiles, pathSwitchFiles, ref noChanges, isBrireraRunning);
						if (!_cancelled) TransferMacroFolders(logFile, pathUserFiles, pathSwitchFiles, ref noChanges);
						if (!_cancelled) LogMacroUse(logFile);
						if (!_cancelled) ReportIncompleteInstallations(logFile, pathUserFiles);
						if (!_cancelled) UpdateMainPanelTitle(pathUserFiles, ref noChanges, isBrireraRunning);
					}
				}
			}
			catch (Exception ex) { _cancelled = true; ShowException(ex); }
			finally { if (repoClient != null) repoClient.Dispose(); }

			// Three outcomes are possible. Cancel ends with an Exit button; success with a chosen
			// set enables Continue; uninstall-all only reports its result.
			if (_cancelled) BeginInvoke(new Action(() => { AppendLine("cancelled"); if (noChanges) AppendLine("no changes have been made"); _buttonCancel.Text = "Exit"; }));
			else if (awaitUserInput) Invoke(new Action(() => { if (noChanges) AppendLine("no changes have been made"); else AppendLine("completed"); AppendLine("click continue to start Brirera Pro"); _buttonContinue.Enabled = true; _buttonContinue.Focus(); _buttonCancel.Enabled = false; }));
			else Invoke(new Action(() => { if (noChanges) AppendLine("no changes have been made"); else AppendLine("completed"); _buttonCancel.Text = "Exit"; }));
			// Set only after the final UI update has been queued or run, so a close that waits on
			// it does not cut that update off.
			_threadFinished = true;
			// A pending close or launch hand-off is finished here. Otherwise a successful run
			// starts Brirera Pro automatically when AutoClose is on, checking the setting at that
			// moment.
			if (_closing) BeginInvoke(new Action(() => Close()));
			else if (!_cancelled & awaitUserInput) BeginInvoke(new Action(() => { if (Properties.Settings.Default.AutoClose) { ContinueClick(this, EventArgs.Empty); } }));
		}

		#endregion

		#region shortcut

		private static void TryCreateShortcut(string dstPath, string name, ShortcutCreator shortcut, ref bool failed)
		{
			// An existing shortcut is kept as it is and still counts as success; any exception
			// leaves failed set, which the caller uses to try the next location.
			var path = Path.Combine(dstPath, name + shortcut.FileExtension);
			if (!Directory.Exists(dstPath)) Directory.CreateDirectory(dstPath);
			if (!File.Exists(path)) { shortcut.LinkPath = path; shortcut.Save(); }
			failed = false;
		}

		private static void StaticShowException(Exception e)
		{
			// Static code has no form instance, so errors are written to every open MainForm.
			foreach (var form in Application.OpenForms.OfType<MainForm>()) form.ShowException(e);
		}

		public static void CreateShortcut(string name, string description, string arguments = null)
		{
			// Locations in order of preference: the common Start menu, the user Start menu, then
			// the desktop.
			string[] dstPath = { Path.Combine(SpecialFolder.CommonStartMenuPath, "Brirera Pro"), Path.Combine(SpecialFolder.UserStartMenuPath, "Brirera Pro"), SpecialFolder.DesktopPath };
			var shortcut = new ShortcutCreator { TargetPath = Application.ExecutablePath, Arguments = arguments, Description = description, };
			var failed = true;
			// When the common Start menu exists but fails, the user Start menu is tried; if both
			// fail, both exceptions are written. The desktop is tried only when every earlier
			// attempt failed.
			if (Directory.Exists(dstPath[0])) try { TryCreateShortcut(dstPath[0], name, shortcut, ref failed); }
				catch (Exception e0) { try { TryCreateShortcut(dstPath[1], name, shortcut, ref failed); } catch (Exception e1) { StaticShowException(e0); StaticShowException(e1); } }
			else if (Directory.Exists(dstPath[1])) try { TryCreateShortcut(dstPath[1], name, shortcut, ref failed); }
				catch (Exception e) { StaticShowException(e); }
			if (failed && Directory.Exists(dstPath[2])) try { TryCreateShortcut(dstPath[2], name, shortcut, ref failed); }
				catch (Exception e) { StaticShowException(e); }
			// A plain message box is used because this static method may run without an owner
			// form.
			if (failed) MessageBox.Show("Creating a shortcut with title \"" + name + "\" was not successful.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		#endregion

		#region designer

		/// <summary>
		/// Builds the controls. Continue stays disabled until the worker succeeds, and the progress
		/// bar stays hidden until a download reports progress.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(MainForm));
			_textBox = new TextBox();
			_buttonContinue = new Button();
			_buttonCancel = new Button();
			_checkBoxAutoClose = new CheckBox();
			_selectBrireraProPathDialog = new OpenFileDialog();
			_progressBar = new ProgressBar();
			SuspendLayout();

			_textBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_textBox.BackColor = SystemColors.Window;
			_textBox.Font = new Font("Consolas", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			_textBox.Location = new Point(12, 12);
			_textBox.Multiline = true;
			_textBox.Name = "_textBox";
			_textBox.ReadOnly = true;
			_textBox.ScrollBars = ScrollBars.Both;
			_textBox.Size = new Size(657, 253);
			_textBox.TabIndex = 2;
			_textBox.Text = "Brirera Pro User Files Switch [Version 1.00]\r\n© Example Lab 2013\r\n\r\n>> ";
			_textBox.WordWrap = false;

			_buttonContinue.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_buttonContinue.Enabled = false;
			_buttonContinue.Location = new Point(513, 271);
			_buttonContinue.Name = "_buttonContinue";
			_buttonContinue.Size = new Size(75, 23);
			_buttonContinue.TabIndex = 0;
			_buttonContinue.Text = "Continue";
			_buttonContinue.UseVisualStyleBackColor = true;
			_buttonContinue.Click += ContinueClick;

			_buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			_buttonCancel.Location = new Point(594, 271);
			_buttonCancel.Name = "_buttonCancel";
			_buttonCancel.Size = new Size(75, 23);
			_buttonCancel.TabIndex = 1;
			_buttonCancel.Text = "Cancel";
			_buttonCancel.UseVisualStyleBackColor = true;
			_buttonCancel.Click += CancelClick;

			_checkBoxAutoClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			_checkBoxAutoClose.AutoSize = true;
			_checkBoxAutoClose.Location = new Point(12, 275);
			_checkBoxAutoClose.Name = "_checkBoxAutoClose";
			_checkBoxAutoClose.Size = new Size(123, 17);
			_checkBoxAutoClose.TabIndex = 3;
			_checkBoxAutoClose.Text = "continue when done";
			_checkBoxAutoClose.UseVisualStyleBackColor = true;
			_checkBoxAutoClose.CheckedChanged += AutoCloseCheckedChanged;

			_selectBrireraProPathDialog.DefaultExt = "exe";
			_selectBrireraProPathDialog.Filter = "Applications|*.exe|All files|*.*";

			_progressBar.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_progressBar.Location = new Point(141, 275);
			_progressBar.Name = "_progressBar";
			_progressBar.Size = new Size(366, 17);
			_progressBar.TabIndex = 4;
			_progressBar.Visible = false;

			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(681, 306);
			Controls.Add(_progressBar);
			Controls.Add(_checkBoxAutoClose);
			Controls.Add(_buttonCancel);
			Controls.Add(_buttonContinue);
			Controls.Add(_textBox);
			Icon = (Icon)resources.GetObject("$this.Icon");
			MinimumSize = new Size(400, 150);
			Name = "MainForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Brirera Pro User Files Switch";
			FormClosing += MainFormClosing;
			FormClosed += MainFormClosed;
			Shown += MainFormShown;
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
