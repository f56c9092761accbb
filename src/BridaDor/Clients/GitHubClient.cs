/*
 * Downloads versioned macro folders from a GitHub-hosted page tree by scraping its HTML and
 * copying the listed files to a local folder. TestConnection or the first GetRevisions call loads
 * the root page into _rootContent, and revisions are read from title attributes there.
 * DownloadMacro picks a revision and walks that folder's page, recursing into subfolders and
 * fetching files in parallel through raw-file addresses. Every request goes through
 * AcquireResponse, which can fall back to an authenticated proxy and save proxy details entered in
 * its dialog. Methods that catch errors store them in LastError, while DownloadFile and LoadFile
 * throw instead.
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
    using System.Threading;
    using System.Text.RegularExpressions;
    
	using BridaDor.Properties;

	public class GitHubClient : IRepositoryClient {
		/// <summary>
		/// Remote base address. The constructor makes sure it ends with '/' or '\', so relative
		/// names are appended directly.
		/// </summary>
		private string _targetPath;
		/// <summary>
		/// Root page HTML, kept after a successful load. GetRevisions fetches it only while this is
		/// null or empty.
		/// </summary>
		private string _rootContent;
		/// <summary>
		/// Error from the latest call that catches exceptions. Each such call clears it first, so
		/// it reflects only that call.
		/// </summary>
		private Exception _lastError;
		/// <summary>
		/// Page text keyed by full address and filled by LoadPage. Pages stay here for the client's
		/// lifetime and are never fetched again.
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
		/// Initializes a new instance of the <see cref="GitHubClient"/> class.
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
		public GitHubClient(Form parentWindow, string remotePath, string userName = null, string password = null) {
			if (parentWindow == null) {
				throw new ArgumentNullException();
			}
			if (string.IsNullOrEmpty(remotePath)) {
				throw new ArgumentException();
			}
			// Appends a separator, so '.../macros' becomes '.../macros/' before names are
			// concatenated.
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
				// Matches title attributes such as title="SUB (0001234)": exactly seven digits in
				// parentheses.
				foreach (Match match in Regex.Matches(this._rootContent, "title=\"" + Regex.Escape(sub) + "\\s\\(\\d\\d\\d\\d\\d\\d\\d\\)\"", RegexOptions.Singleline | RegexOptions.IgnoreCase)) {
					string line = match.Value;
					// Strips the 7-character prefix title=" and the closing quote. title="ABC
					// (0001234)" becomes ABC (0001234), and the digits between the last
					// parentheses parse to 1234.
					line = line.Substring(7, line.Length - 8);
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
				// long.MaxValue means no revision was given, so the one that MacroInfo.Comparison
				// sorts first is used.
				if (revision == long.MaxValue) {
					List<MacroInfo> revisions = this.GetRevisions(sub);
					// GetRevisions clears and sets LastError itself. This return leaves the try
					// before the cleanup below, so nothing at localPath is deleted in that case.
					if (this.ErrorOccurred) {
						return;
					}
					if (revisions.Count == 0) {
						throw new Exception(string.Format("no revisions for {0} macros found", sub));
					}
					revisions.Sort(MacroInfo.Comparison);
					revision = revisions[0].Revision;
				}
				// The folder address is the base plus the directory name for the upper-cased sub
				// and revision. Progress spans 0 to 1.
				this.DownloadDirectory(this._targetPath + MacroInfo.GetDirectoryName(sub.ToUpper(), revision) + "/", localPath, 0.0f, 1.0f);
			} catch (Exception e) {
				this._lastError = e;
			}
			// Any failure, including OperationCanceledException from a notify handler, removes
			// localPath recursively, along with anything it held before the call.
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
				// Unlike DownloadMacro, this method and LoadFile throw to the caller instead of
				// setting LastError.
				throw new FileNotFoundException();
			}
			// Only one leading separator is removed, because _targetPath already ends with one.
			if (subFile[0] == '\\' || subFile[0] == '/') {
				subFile = subFile.Substring(1);
			}

			string target = GetRawFileAddress(this._targetPath + subFile);
			HttpWebResponse response = this.AcquireResponse(target);
			int bytesRead;
			byte[] buffer = new byte[ 4096 ];
			using (Stream responseStream = response.GetResponseStream()) {
				using (Stream fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write, FileShare.None)) {
					// Copies in 4096-byte chunks until Read returns 0 at end of stream.
					// FileMode.Create replaces any existing file at localPath.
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
			// Goes through LoadPage, so repeated calls for the same file return the cached text
			// without a new request.
			return this.LoadPage(GetRawFileAddress(this._targetPath + subFile));
		}

		public bool TestConnection() {
			this.ResetLastError();
			try {
				string content;
				// The page is read as ASCII. The marker and digit patterns searched later use only
				// ASCII characters.
				using (StreamReader reader = new StreamReader(this.AcquireResponse(this._targetPath).GetResponseStream(), Encoding.ASCII)) {
					content = reader.ReadToEnd();
				}
				// The page counts as a macro root only if it contains the quoted name
				// "Macros.xml". On success the text is stored so GetRevisions need not fetch it
				// again.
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
		/// Invokes each subscriber separately. A target implementing ISynchronizeInvoke, such as a
		/// form, runs its handler on its own thread through the blocking Invoke; this matters
		/// because file downloads raise notifications from worker threads. If a handler sets
		/// Canceled, later handlers are skipped and OperationCanceledException is thrown into the
		/// download.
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
		
		private static string GetRawFileAddress(string address) {
			return address.Replace("/github.com", "/raw.github.com").Replace("/tree/gh-pages", "/gh-pages");
		}

		/// <summary>
		/// Same check as TestConnection, but it throws, so GetRevisions can record the error.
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
			// Empty responses throw before they are cached, so the next call retries them.
			if (this._cache.ContainsKey(target)) {
				return this._cache[target];
			}
			string content;
			using (StreamReader reader = new StreamReader(this.AcquireResponse(target).GetResponseStream(), Encoding.UTF8)) {
				content = reader.ReadToEnd();
			}
			if (string.IsNullOrEmpty(content)) {
				throw new FileNotFoundException();
			}
			this._cache.Add(target, content);
			return content;
		}

		/// <summary>
		/// First tries the request directly, or through the saved proxy without credentials. On a
		/// WebException whose text mentions Proxy Authentication Required, it retries with the
		/// ProxyAuthenticationForm defaults and then asks the user through that dialog. Other
		/// errors, or cancelling the dialog, rethrow the original exception. A request that fails
		/// with the dialog's values throws its own exception.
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
						// A failure with the stored defaults is ignored so that the dialog is
						// shown next.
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
								// Only the address and port are persisted; the user name and
								// password are not saved in Settings.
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

		private void DownloadDirectory(string src, string dst, float left, float right) {
			if (!Directory.Exists(dst)) {
				Directory.CreateDirectory(dst);
			}
			this.OnNotify(this, dst, "UpdateAdd", left);

			// search page marked as root for child directories and files
			string rootContent = this.LoadPage(src);
			// Only the first <tbody ... </tbody> block is scanned. Without one, dst stays empty
			// and the method returns without error.
			int begin = rootContent.IndexOf("<tbody");
			int end = rootContent.IndexOf("</tbody>");
			if (begin == -1 || end == -1) {
				return;
			}
			rootContent = rootContent.Substring(begin, end - begin + "</tbody>".Length);
			List<string> directories = new List<string>();
			List<string> files = new List<string>();
			int pos = 0;
			while (true) {
				// Rows are found by the literal <tr> and </tr> tags. pos moves past each </tr>, so
				// the next search starts after it.
				int begRow = rootContent.IndexOf("<tr>", pos);
				int endRow = rootContent.IndexOf("</tr>", pos);
				if (begRow == -1 || endRow == -1) {
					break;
				}
				string row = rootContent.Substring(begRow, endRow - begRow);
				// A row counts as a folder when it contains icon-directory; otherwise its title
				// names a file.
				bool rowIsDirectory = row.IndexOf("icon-directory") != -1;
				// Names may contain only letters, digits, %, ., _, +, - and whitespace, and rows
				// without such a title are skipped. Percent escapes stay in both the address and
				// the local name.
				Match anchorMatch = Regex.Match(row, "title=\"[A-Za-z0-9%._\\+\\-\\s]+\"", RegexOptions.Singleline | RegexOptions.IgnoreCase);
				if (anchorMatch.Success) {
					string entry = row.Substring(anchorMatch.Index, anchorMatch.Length);
					entry = entry.Substring("title=\"".Length);
					// title="run.ipf" yields run.ipf after the prefix and closing quote are
					// dropped.
					entry = entry.Substring(0, entry.Length - 1);
					if (rowIsDirectory) {
						directories.Add(entry);
					} else {
						files.Add(entry);
					}
				}
				pos = endRow + 1;
			}

			// recursively download child directories and files
			float dirStep = (right - left) / directories.Count;
			for (int i = 0; i < directories.Count; ++i) {
				string name = directories[i];
				// The title pattern allows names such as ..; this check rejects any name that
				// resolves outside dst.
				if (!IsInsideDirectory(dst, Path.Combine(dst, name))) {
					throw new InvalidDataException(string.Format("directory {0} lies outside the target folder", name));
				}
				// Subfolders are handled one at a time, depth first, before this folder's files.
				this.DownloadDirectory(src + name + "/", Path.Combine(dst, name), left + dirStep * i, left + dirStep * (i + 1));
			}

			// Parallel download all files
			List<IAsyncResult> downloads = new List<IAsyncResult>();
			this.ParallelFileDownload(downloads, files, delegate(string filename) {
				string target = GetRawFileAddress(src + filename);
				string savePath = Path.Combine(dst, filename);
				if (!IsInsideDirectory(dst, savePath)) {
					throw new InvalidDataException(string.Format("file {0} lies outside the target folder", filename));
				}

				// Each file reports the end of this folder's range as its progress.
				this.OnNotify(this, savePath, "UpdateAdd", right);

				HttpWebResponse response = this.AcquireResponse(target);
				int bytesRead;
				byte[] buffer = new byte[ 4096 ];
				using (Stream responseStream = response.GetResponseStream()) {
					using (Stream fileStream = new FileStream(savePath, FileMode.Create, FileAccess.Write, FileShare.None)) {
						while (0 < (bytesRead = responseStream.Read(buffer, 0, buffer.Length))) {
							fileStream.Write(buffer, 0, bytesRead);
						}
					}
				}
			});
		}

		private static bool IsInsideDirectory(string baseDir, string path) {
			// The trailing separator keeps a sibling such as C:\mx from passing for root C:\m. A
			// path that resolves to C:\m itself fails the prefix test, so a . entry is refused
			// too.
			string root = Path.GetFullPath(baseDir);
			if (!root.EndsWith(Path.DirectorySeparatorChar.ToString())) {
				root += Path.DirectorySeparatorChar;
			}
			return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Runs the action for each name through delegate BeginInvoke, which uses pool threads.
		/// container is cleared and refilled with the pending calls. With no files nothing happens.
		/// </summary>
		private void ParallelFileDownload(List<IAsyncResult> container, List<string> files, Action<string> action) {
			if (files.Count > 0) {
				container.Clear();
				foreach (string file in files) {
					container.Add(action.BeginInvoke(file, null, null));
				}
				// EndInvoke waits for each call in turn; once all have ended, the first exception
				// thrown inside a call is passed on.
				Exception error = null;
				// Every call is awaited before throwing, so no download is still writing when
				// DownloadMacro deletes localPath. The error passed on is the first in file-list
				// order, not the first in time.
				foreach (IAsyncResult result in container) {
					try {
						action.EndInvoke(result);
					} catch (Exception e) {
						if (error == null) {
							error = e;
						}
					}
				}
				if (error != null) {
					throw error;
				}
			}
		}
	}
}
