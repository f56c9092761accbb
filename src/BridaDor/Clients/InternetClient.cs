/*
 * Downloads versioned macro archives from a web folder whose listing page links zip files, and
 * unpacks each archive straight from the response into a local folder. TestConnection or the first
 * GetRevisions call loads the listing into _rootContent, and revisions come from link text naming
 * each archive. DownloadMacro picks a revision and streams its zip through DownloadArchive. Every
 * request goes through AcquireResponse, which can fall back to an authenticated proxy. Methods
 * that catch errors store them in LastError, while DownloadFile and LoadFile throw instead.
 */
namespace BridaDor.Clients {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;
    using System.Text.RegularExpressions;
    using ICSharpCode.SharpZipLib.Zip;
    using BridaDor.Properties;

	public class InternetClient : IRepositoryClient {
		/// <summary>
		/// Base address, which ends in a separator after construction, so archive and file names
		/// are appended directly.
		/// </summary>
		private string _targetPath;
		/// <summary>
		/// Listing page text, loaded at most once per successful load.
		/// </summary>
		private string _rootContent;
		private Exception _lastError;
		/// <summary>
		/// Page text by full address from LoadPage. It is kept for the client's lifetime and never
		/// fetched again.
		/// </summary>
		private Dictionary<string, string> _cache;

		public event EventHandler<ClientNotifyEventArgs> Notify;

		public Exception LastError {
			get { return this._lastError; }
		}

		public bool ErrorOccurred {
			get { return (this._lastError != null); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="InternetClient"/> class.
		/// </summary>
		/// <param name="parentWindow">
		/// The parent window.
		/// </param>
		/// <param name="remotePath">
		/// The remote path.
		/// </param>
		/// <param name="userName">
		/// The user name.
		/// </param>
		/// <param name="password">
		/// The password.
		/// </param>
		public InternetClient(Form parentWindow, string remotePath, string userName = null, string password = null) {
			if (parentWindow == null) {
				throw new ArgumentNullException();
			}
			if (string.IsNullOrEmpty(remotePath)) {
				throw new ArgumentException();
			}
			if (!remotePath.EndsWith("\\") && !remotePath.EndsWith("/")) {
				remotePath += "/";
			}
			this._targetPath = remotePath;
			this._cache = new Dictionary<string, string>();
		}

		public void ResetLastError() {
			this._lastError = null;
		}
		
		public void Dispose() {
		}

		public List<MacroInfo> GetRevisions(string sub) {
			List<MacroInfo> result = new List<MacroInfo>();
			this.ResetLastError();
			try {
				if (string.IsNullOrEmpty(this._rootContent)) {
					this.LoadRootPage();
				}
				// Matches link text such as >SUB (0001234).zip< with any whitespace before the
				// name.
				foreach (Match match in Regex.Matches(this._rootContent, ">\\s*" + Regex.Escape(sub) + "\\s\\(\\d\\d\\d\\d\\d\\d\\d\\).zip<", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
					string line = match.Value;
					// Trims the surrounding >, <, /, spaces and tabs. > ABC (0001234).zip< becomes
					// ABC (0001234).zip, and the digits inside the last parentheses parse to 1234.
					line = line.Trim(new char[]{' ', '\t', '/', '>', '<'});
					int begin = line.LastIndexOf('(');
					int end = line.LastIndexOf(')');
					long rev;
					if (begin != -1 && begin < end && long.TryParse(line.Substring(begin + 1, end - begin - 1), out rev)) {
						result.Add(new MacroInfo(sub, rev, DateTime.MinValue, true));
					}
				}
			} catch (Exception e) {
				this._lastError = e;
			}
			return result;
		}

		public void DownloadMacro(string sub, string localPath, long revision = long.MaxValue) {
			this.ResetLastError();
			try {
				if (revision == long.MaxValue) {
					List<MacroInfo> revisions = this.GetRevisions(sub);
					// An error from GetRevisions returns before the cleanup below, leaving
					// localPath as it was.
					if (this.ErrorOccurred) {
						return;
					}
					if (revisions.Count == 0) {
						throw new Exception(string.Format("no revisions for {0} macros found", sub));
					}
					revisions.Sort(MacroInfo.Comparison);
					revision = revisions[0].Revision;
				}
				// The archive address is the base, plus the directory name for the upper-cased sub
				// and revision, plus .zip.
				this.DownloadArchive(this._targetPath + MacroInfo.GetDirectoryName(sub.ToUpper(), revision) + ".zip", localPath, 0.0f, 1.0f);
			} catch (Exception e) {
				this._lastError = e;
			}
			// On any failure, including cancellation raised from a notify handler, localPath is
			// removed recursively together with anything it held before.
			if (this.ErrorOccurred) {
				if (Directory.Exists(localPath)) {
					Directory.Delete(localPath, true);
				} else if (File.Exists(localPath)) {
					File.Delete(localPath);
				}
			}
		}

		public void DownloadFile(string subFile, string localPath, long revision = long.MaxValue) {
			if (string.IsNullOrEmpty(subFile)) {
				throw new FileNotFoundException();
			}
			// Drops one leading separator, because _targetPath already ends with one.
			if (subFile[0] == '\\' || subFile[0] == '/') {
				subFile = subFile.Substring(1);
			}

			string target = this._targetPath + subFile;
			HttpWebResponse response = this.AcquireResponse(target);
			int bytesRead;
			byte[] buffer = new byte[ 4096 ];
			using (Stream responseStream = response.GetResponseStream()) {
				using (Stream fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None)) {
					while ((bytesRead = responseStream.Read(buffer, 0, buffer.Length)) != 0) {
						fileStream.Write(buffer, 0, bytesRead);
					}
				}
			}
		}

		public string LoadFile(string subFile, long revision = long.MaxValue) {
			if (string.IsNullOrEmpty(subFile)) {
				throw new FileNotFoundException();
			}
			if (subFile[0] == '\\' || subFile[0] == '/') {
				subFile = subFile.Substring(1);
			}
			// LoadPage caches the result under the full address, so later calls skip the request.
			return this.LoadPage(this._targetPath + subFile);
		}

		public bool TestConnection() {
			this.ResetLastError();
			try {
				string content;
				using (StreamReader reader = new StreamReader(this.AcquireResponse(this._targetPath).GetResponseStream(), Encoding.ASCII)) {
					content = reader.ReadToEnd();
				}
				// A root is valid only if it contains the quoted text "Macros.xml". The stored
				// text spares GetRevisions a second fetch.
				if (string.IsNullOrEmpty(content) || !content.Contains("\"Macros.xml\"")) {
					throw new Exception("The selected page does not contain macro information.");
				}
				this._rootContent = content;
			} catch (Exception e) {
				this._lastError = e;
				return false;
			}
			return true;
		}


		private void OnNotify(object sender, string fullPath, string action, float progress) {
			this.Raise(this.Notify, new ClientNotifyEventArgs(fullPath, action, progress));
		}
		/// <summary>
		/// Calls subscribers one by one and marshals to any ISynchronizeInvoke target, such as a
		/// form, with a blocking Invoke. A handler that sets Canceled stops the remaining handlers
		/// and aborts the download with OperationCanceledException.
		/// </summary>
		private void Raise(EventHandler<ClientNotifyEventArgs> handler, ClientNotifyEventArgs args) {
			if (handler == null) {
				return;
			}
			
			foreach(Delegate del in handler.GetInvocationList()) {
				ISynchronizeInvoke target = del.Target as ISynchronizeInvoke;
				if(target != null) {
					target.Invoke(del, new object[]{this, args});
				}
				else {
					((EventHandler<ClientNotifyEventArgs>)del)(this, args);
				}
				if(args.Canceled) {
					throw new OperationCanceledException();
				}
			}
		}

		/// <summary>
		/// Throwing twin of the TestConnection check, used when GetRevisions finds no root text.
		/// </summary>
		private void LoadRootPage() {
			string content;
			using (StreamReader reader = new StreamReader(this.AcquireResponse(this._targetPath).GetResponseStream(), Encoding.ASCII)) {
				content = reader.ReadToEnd();
			}
			if (string.IsNullOrEmpty(content) || !content.Contains("\"Macros.xml\"")) {
				throw new Exception("The selected page does not contain macro information.");
			}
			this._rootContent = content;
		}

		private string LoadPage(string target) {
			if (this._cache.ContainsKey(target)) {
				return this._cache[target];
			}
			string content;
			using (StreamReader reader = new StreamReader(this.AcquireResponse(target).GetResponseStream(), Encoding.UTF8)) {
				content = reader.ReadToEnd();
			}
			// Empty text throws FileNotFoundException and is not cached, so a later call retries.
			if (string.IsNullOrEmpty(content)) {
				throw new FileNotFoundException();
			}
			this._cache.Add(target, content);
			return content;
		}

		/// <summary>
		/// Requests go out in this order: the saved proxy settings without credentials, then the
		/// stored ProxyAuthenticationForm defaults after a proxy-authentication WebException, then
		/// the dialog. Cancelling the dialog, or any other WebException, rethrows the original
		/// error. A success with the dialog's values turns UseProxy on and saves the address and
		/// port, not the credentials.
		/// </summary>
		private HttpWebResponse AcquireResponse(string target) {
			HttpWebRequest request;
			try {
				request = (HttpWebRequest)WebRequest.Create(target);
				if (Settings.Default.UseProxy) {
					IWebProxy proxy = new WebProxy(Settings.Default.ProxyAddress + ":" + Settings.Default.ProxyPort);
					request.Proxy = proxy;
				}
				return (HttpWebResponse)request.GetResponse();
			} catch (WebException e) {
				if (-1 != e.ToString().IndexOf("Proxy Authentication Required", StringComparison.CurrentCultureIgnoreCase)) {
					if (ProxyAuthenticationForm.DefaultIsSet) { 
						IWebProxy proxy = new WebProxy(ProxyAuthenticationForm.DefaultProxyAddress + ":" + ProxyAuthenticationForm.DefaultProxyPort);
						proxy.Credentials = new NetworkCredential(ProxyAuthenticationForm.DefaultUsername, ProxyAuthenticationForm.DefaultPassword);
						HttpWebRequest request2 = (HttpWebRequest)WebRequest.Create(target);
						request2.Proxy = proxy;
						// A failed attempt with the defaults falls through to the dialog.
						try {
							return (HttpWebResponse)request2.GetResponse();
						}
						catch {
						}
					}
					using(ProxyAuthenticationForm proxyDialog = new ProxyAuthenticationForm()) {
						if (Form.ActiveForm != null) {
							proxyDialog.Location = Form.ActiveForm.Location;
						}
				
						if (proxyDialog.ShowDialog() == DialogResult.OK) {
								IWebProxy proxy = new WebProxy(proxyDialog.ProxyAddress + ":" + proxyDialog.ProxyPort);
								proxy.Credentials = new NetworkCredential(proxyDialog.Username, proxyDialog.Password);
								HttpWebRequest request2 = (HttpWebRequest)WebRequest.Create(target);
								request2.Proxy = proxy;
								HttpWebResponse response = (HttpWebResponse)request2.GetResponse();
								Settings.Default.UseProxy = true;
								Settings.Default.ProxyAddress = proxyDialog.ProxyAddress;
								Settings.Default.ProxyPort = proxyDialog.ProxyPort;
								Settings.Default.Save();
								return response;
						}
					}
				}
				throw;
			}
		}

		/// <summary>
		/// Progress reports left for dst and for each entry, then right once with Completed after
		/// the last entry; the range is not split any finer.
		/// </summary>
		private void DownloadArchive(string src, string dst, float left, float right) {
			if (!Directory.Exists(dst)) {
				Directory.CreateDirectory(dst);
			}
			this.OnNotify(this, dst, "UpdateAdd", left);

			// open zip for stream reading
			byte[] buffer = new byte[ 4096 ];
			using (ZipInputStream inflater = new ZipInputStream(this.AcquireResponse(src).GetResponseStream())) {
				ZipEntry entry;
				while ((entry = inflater.GetNextEntry()) != null) {
					// Entry names come from the archive itself. A name like ../x resolves outside
					// dst and aborts the whole download, which DownloadMacro then cleans up.
					string current = Path.Combine(dst, entry.Name);
					if (!IsInsideDirectory(dst, current)) {
						throw new InvalidDataException(string.Format("archive entry {0} lies outside the target folder", entry.Name));
					}
					this.OnNotify(this, current, "UpdateAdd", left);
					// Parent folders are created for every entry, so archives without explicit
					// folder entries still extract.
					string currentDir = Path.GetDirectoryName(current);
					string currentFile = Path.GetFileName(entry.Name);
					if (!Directory.Exists(currentDir)) {
						Directory.CreateDirectory(currentDir);
					}
					// Folder entries have names ending in a separator, which gives an empty file
					// name, so only their directory is created.
					if(currentFile != string.Empty) {
						using (FileStream file = File.Create(current)) {
							int read;
							// Read returns only this entry's data and 0 at its end; GetNextEntry
							// then moves to the next entry. Existing files are overwritten.
							while((read = inflater.Read(buffer, 0, buffer.Length)) > 0){
								file.Write(buffer, 0, read);
							}
						}
					}
				}
			}
			this.OnNotify(this, dst, "Completed", right);
		}

		private static bool IsInsideDirectory(string baseDir, string path) {
			// Appending the separator stops a sibling such as C:\mx from matching root C:\m. The
			// comparison ignores case.
			string root = Path.GetFullPath(baseDir);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}
	}
}
