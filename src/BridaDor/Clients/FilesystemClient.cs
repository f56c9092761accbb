/*
 * Serves macro revisions from a folder, where each revision is a subdirectory named after the set,
 * a space, and a seven-digit number in parentheses. GetRevisions scans those names, DownloadMacro
 * copies one of them to a local path, and TestConnection checks that the folder is reachable and
 * not empty. GetRevisions, DownloadMacro and TestConnection store failures in _lastError instead
 * of throwing, so callers check ErrorOccurred afterwards. DownloadFile and LoadFile let exceptions
 * reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BridaDor.Clients
{
    public class FilesystemClient : IRepositoryClient
    {
        #region public members

        public Exception LastError
        {
            get { return _lastError; }
        }

        public bool ErrorOccurred
        {
            get { return _lastError != null; }
        }

        /// <summary>
        /// Handlers are discarded, so subscribing has no effect and this client raises no
        /// notifications.
        /// </summary>
        event EventHandler<ClientNotifyEventArgs> IRepositoryClient.Notify
        {
            add { }
            remove { }
        }

        #endregion

        #region construction / destruction

        public FilesystemClient(Form parentWindow, string remotePath, string userName = null, string password = null)
        {
            if (parentWindow == null)
                throw new ArgumentNullException();
            if (String.IsNullOrEmpty(remotePath))
                throw new ArgumentException();

            // A backslash is added only when neither separator ends the path, so D:\Macros becomes
            // D:\Macros\ and a path ending in / is kept as it is.
            if (!remotePath.EndsWith("\\") && !remotePath.EndsWith("/"))
                remotePath += "\\";
            _targetPath = remotePath;
        }

        #endregion

        #region public methods

        public void ResetLastError()
        {
            _lastError = null;
        }

        public void Dispose()
        {
        }

        #endregion

        #region IRepositoryClient

        public List<MacroInfo> GetRevisions(string sub)
        {
            var result = new List<MacroInfo>();

            ResetLastError();
            try
            {
                if (!Directory.Exists(_targetPath))
                    throw new DriveNotFoundException();

                // All subdirectory paths are joined with newlines so one regex pass covers them.
                // The lookbehind needs a separator right before the set name, so XTools (0000012)
                // is not taken for the set Tools.
                string all_paths = String.Join(Environment.NewLine, Directory.GetDirectories(_targetPath));
                MatchCollection mc = Regex.Matches(all_paths, "(?<=[\\\\/])" + Regex.Escape(sub) + "\\s\\(\\d\\d\\d\\d\\d\\d\\d\\)",
                    RegexOptions.IgnoreCase | RegexOptions.Singleline);
                foreach (Match m in mc)
                {
                    // For a folder named Tools (0000012), the parentheses are at 6 and 14, and the
                    // seven characters between them parse to revision 12.
                    int openi = m.Value.LastIndexOf('(');
                    int closei = m.Value.LastIndexOf(')');
                    long rev;
                    if (openi != -1 && openi < closei &&
                        Int64.TryParse(m.Value.Substring(openi + 1, closei - openi - 1), out rev))
                    {
                        var di = new DirectoryInfo(Path.Combine(_targetPath, m.Value));
                        // Matching ignores case, but each entry records sub as passed in.
                        result.Add(new MacroInfo(sub, rev, di.LastWriteTime, true, null));
                    }
                }
            }
            catch (Exception ex)
            {
                _lastError = ex;
            }
            return result;
        }

        public void DownloadMacro(string sub, string localPath, long revision = Int64.MaxValue)
        {
            // This check runs before ResetLastError, so its error stands. Returning here also
            // skips the cleanup below, which leaves the existing item untouched.
            if (Directory.Exists(localPath) || File.Exists(localPath))
            {
                _lastError = new Exception(String.Format("'{0}' already exists", localPath));
                return;
            }

            ResetLastError();
            try
            {
                // Int64.MaxValue means no revision was given, so the first entry after sorting
                // with MacroInfo.Comparison is used. A GetRevisions failure is already stored, so
                // the method returns before copying.
                if (revision == Int64.MaxValue)
                {
                    List<MacroInfo> revisions = GetRevisions(sub);
                    if (ErrorOccurred)
                        return;
                    if (revisions.Count == 0)
                        throw new Exception(String.Format("no revisions for {0} macros found", sub));

                    revisions.Sort(MacroInfo.Comparison);
                    revision = revisions[0].Revision;
                }

                string macro_path = Path.Combine(_targetPath, MacroInfo.GetDirectoryName(sub, revision));
                if (!Directory.Exists(macro_path))
                    throw new DirectoryNotFoundException();
                // AllDialogs shows the shell's progress and error dialogs. ThrowException turns a
                // user cancel into an exception, so a cancelled copy goes through the catch and
                // the cleanup like any other failure.
                Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(macro_path, localPath,
                    Microsoft.VisualBasic.FileIO.UIOption.AllDialogs,
                    Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
            }
            catch (Exception ex)
            {
                _lastError = ex;
            }

            // localPath did not exist on entry, so this removes only what this call created.
            if (ErrorOccurred)
            {
                if (Directory.Exists(localPath))
                    Directory.Delete(localPath, true);
                else if (File.Exists(localPath))
                    File.Delete(localPath);
            }
        }

        public void DownloadFile(string subFile, string localPath, long revision = Int64.MaxValue)
        {
            // Forward slashes become backslashes before combining, and _lastError is left
            // unchanged.
            string remotePath = Path.Combine(_targetPath, subFile.Replace('/', '\\'));
            File.Copy(remotePath, localPath, true);
        }

        public string LoadFile(string subFile, long revision = Int64.MaxValue)
        {
            string remotePath = Path.Combine(_targetPath, subFile.Replace('/', '\\'));
            return File.ReadAllText(remotePath);
        }

        public bool TestConnection()
        {
            ResetLastError();
            try
            {
                if (!Directory.Exists(_targetPath))
                    throw new DriveNotFoundException();
                // A folder that lists no subdirectories and no files counts as a failure.
                if (Directory.GetDirectories(_targetPath).Length == 0 && Directory.GetFiles(_targetPath).Length == 0)
                    throw new Exception(
                        "The selected folder seems to be empty. You might don't have sufficient privileges to access it.");
            }
            catch (Exception ex)
            {
                _lastError = ex;
                return false;
            }
            return true;
        }

        #endregion

        #region private members

        private string _targetPath;
        private Exception _lastError;

        #endregion
    }
}
