using System;
using System.Security.Principal;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace BridaDor
{
    /// <summary>
    /// Represents LogFile.xml and provides methods for managing.
    /// </summary>
    public class LogFile
    {
        private const string Filename = "LogFile.xml";
        /// <summary>
        /// The placeholder receives a timestamp with one-second resolution from GetTempFilename, so
        /// two saves within the same second would produce the same name.
        /// </summary>
        private const string FilenameTmp = "LogFile ({0}).~xml";

        /// <summary>
        /// The path where the LogFile.xml is.
        /// </summary>
        private string _switchFilesPath;

        /// <summary>
        /// Represents a dictionary where key and value are macro's name and macro's list of revisions, respectively.
        /// </summary>
        private Dictionary<string, List<MacroInfo>> _macros;

        /// <summary>
        /// Represents a dictionary where key and value are installation's name and installation info, respectively.
        /// </summary>
        private Dictionary<string, InstallationInfo> _installations;

        /// <summary>
        /// Represents a list of log items.
        /// </summary>
        private List<UseLogItem> _useLogs;


        /// <summary>
        /// Cached wrapper over the live list, so later AddLog calls and in-place sorts show through
        /// it.
        /// </summary>
        private ReadOnlyCollection<UseLogItem> _useLogsReadOnly;
        public IEnumerable<KeyValuePair<string, List<MacroInfo>>> Macros
        { get { return _macros; } }
        public ReadOnlyCollection<UseLogItem> UseLogs
        { get { if (_useLogsReadOnly == null) _useLogsReadOnly = _useLogs.AsReadOnly(); return _useLogsReadOnly; } }
        public ICollection<InstallationInfo> Installations
        { get { return _installations.Values; } }


        /// <summary>
        /// Constructor. Loads data from the given path.
        /// </summary>
        /// <param name="switchFilesPath">Path where the LogFile.xml is.</param>
        public LogFile(string switchFilesPath)
        {
            // The given path should exist.
            if (!Directory.Exists(switchFilesPath))
                throw new ArgumentException();

            _switchFilesPath = switchFilesPath;

            string filename = Path.Combine(switchFilesPath, Filename);
            // If the file LogFile.xml doesn't exist, initialization.
            if (!File.Exists(filename))
            {
                _macros = new Dictionary<string, List<MacroInfo>>();
                _installations = new Dictionary<string, InstallationInfo>();
                _useLogs = new List<UseLogItem>();
                return;
            }

            var document = new XmlDocument();
            // Load document from the file LogFile.xml
            document.Load(filename);
            var root = document.DocumentElement;
            // Version checking.
            if (root == null)
                throw new FormatException();
            var version = root.Attributes["Version"];
            // Only the exact string "1.0" is accepted, which is the only version Save writes.
            if (version == null || version.Value != "1.0")
                throw new FormatException();
            // <Macros>
            var macros = root["Macros"];
            // <Installation>
            var installation = root["Installation"];
            // <UseLogs>
            var logs = root["UseLogs"];
            // If any of the three nodes is absent, we do have a problem here
            if (macros == null || installation == null || logs == null)
                throw new FormatException();
            // Selects all child nodes named "Macro"
            var macrosNodeList = macros.SelectNodes("Macro");
            // Count of macros
            _macros = new Dictionary<string, List<MacroInfo>>(macrosNodeList.Count);
            // Temporary list which stores the installed folder paths
            List<string> tmpList;
            foreach (XmlNode macroNode in macrosNodeList)
            {
                XmlAttribute macroChangelog = macroNode.Attributes["Changelog"];
                // Names are upper-cased on load so they match the ToUpper lookups used by the
                // name-based methods. A missing Name, Revision or DateTime attribute makes .Value
                // throw.
                var macroInfo = new MacroInfo(
                    macroNode.Attributes["Name"].Value.ToUpper(),
                    Int64.Parse(macroNode.Attributes["Revision"].Value),
                    DateTime.Parse(macroNode.Attributes["DateTime"].Value),
                    false,
                    (macroChangelog != null) ? macroChangelog.Value : null);
                // If the folder doesn't exist, then we discard the macro.
                if (Directory.Exists(Path.Combine(switchFilesPath, macroInfo.DirectoryName)))
                {
                    List<MacroInfo> list;
                    if (!_macros.TryGetValue(macroInfo.Name, out list))
                    {
                        list = new List<MacroInfo>();
                        _macros.Add(macroInfo.Name, list);
                    }
                    list.Add(macroInfo);
                }
            }
            // Gets all the installed macros' information.
            macrosNodeList = installation.SelectNodes("Macro");
            _installations = new Dictionary<string, InstallationInfo>(macrosNodeList.Count);
            tmpList = new List<string>();
            foreach (XmlNode macroNode in macrosNodeList)
            {
                // The list is reused for every installation, so it must be cleared each time.
                // ToArray gives each InstallationInfo its own array.
                tmpList.Clear();
                foreach (XmlNode folder in macroNode.SelectNodes("Folder"))
                    tmpList.Add(folder.Attributes["Path"].Value);
                string name = macroNode.Attributes["Name"].Value.ToUpper();
                // Add throws if the file holds two installations whose names are equal after
                // upper-casing. An installation with no Folder children makes the InstallationInfo
                // constructor throw, and loading fails.
                _installations.Add(name,
                    new InstallationInfo(
                        name,
                        Int64.Parse(macroNode.Attributes["Revision"].Value),
                        tmpList.ToArray()));
            }
            // Gets all the log items.
            var logsNodeList = logs.SelectNodes("UseLog");
            _useLogs = new List<UseLogItem>(logsNodeList.Count);
            // Use-log names are kept in their stored case, not upper-cased. An empty User or Macro
            // attribute makes loading fail.
            foreach (XmlNode logNode in logsNodeList)
                _useLogs.Add(
                    new UseLogItem(
                        logNode.Attributes["User"].Value,
                        DateTime.Parse(logNode.Attributes["DateTime"].Value),
                        logNode.Attributes["Macro"].Value,
                        Int64.Parse(logNode.Attributes["Revision"].Value)
                        ));
        }

        public void AddMacro(ref MacroInfo macro)
        {
            if (macro == null)
                throw new ArgumentException();

            // The caller's reference is replaced by the result of ToLocal, and that result is what
            // gets stored.
            macro = macro.ToLocal();
            List<MacroInfo> list;
            // Add a macro to the list only if it's a new version.
            if (!_macros.TryGetValue(macro.Name, out list))
            {
                list = new List<MacroInfo>();
                _macros.Add(macro.Name, list);
                // A shortcut is created only the first time a name enters the dictionary. Names
                // loaded from the file never trigger one, but a name re-added after RemoveMacro
                // does.
                MainForm.CreateShortcut(
                    String.Format("Brirera with {0} macros", macro.Name),
                    String.Format("Launch Brirera Pro with {0} macros", macro.Name),
                    "-" + macro.Name);
            }
            else
            {
                MacroInfo tmp = macro;
                // The same macro already exists, then skip.
                if (list.Exists(item => item.EqualContent(tmp)))
                    return;
            }
            list.Add(macro);
        }


        /// <summary>
        /// Removes a macro from the log.
        /// </summary>
        /// <param name="macroName">The name of a macro to remove.</param>
        public void RemoveMacro(string macroName)
        {
            // Installation and use-log entries for the macro are left in place.
            _macros.Remove(macroName.ToUpper());
        }

        /// <summary>
        /// Adds an installation item with folders. If the same macro was already installed, overwritten the changes.
        /// </summary>
        /// <param name="macro">The macro info of a macro. The macro revision shouldn't be -1.</param>
        public void AddInstallation(MacroInfo macro)
        {
            if (macro == null)
                throw new ArgumentNullException();

            if (!macro.IsSpecified)
                throw new ArgumentException();

            InstallationInfo install;
            // For an existing installation the revision is overwritten and new folders are merged
            // in. Folders already recorded are never removed here.
            if (_installations.TryGetValue(macro.Name, out install))
            {
                install.Revision = macro.Revision;
                foreach (string item in macro.FolderList)
                    if (!install.FolderList.Contains(item))
                        install.FolderList.Add(item);
            }
            else _installations.Add(macro.Name, new InstallationInfo(macro));
        }

        /// <summary>
        /// Adds the macro which the user uses.
        /// </summary>
        /// <param name="macro">The macro which the user uses. The macro revision shouldn't be -1.</param>
        public void AddLog(MacroInfo macro)
        {
            if (macro == null || !macro.IsSpecified)
                throw new ArgumentException();

            List<MacroInfo> values;
            // A use can be logged only for a revision already recorded through AddMacro or loaded
            // from the file.
            if (!_macros.TryGetValue(macro.Name, out values) || !values.Exists(item => item.EqualContent(macro)))
                throw new ArgumentException();
            _useLogs.Add(new UseLogItem(macro));
        }

        /// <summary>
        /// Checks if there is the macro.
        /// </summary>
        /// <param name="macroName">The name of the macro.</param>
        /// <returns>True if there is the macro, false otherwise.</returns>
        public bool Contains(string macroName)
        {
            if (String.IsNullOrEmpty(macroName))
                throw new ArgumentException();

            return macroName != null && _macros.ContainsKey(macroName.ToUpper());
        }

        /// <summary>
        /// Checks if there is the macro.
        /// </summary>
        /// <param name="macro">The macro info of a macro. The macro revision can be -1.</param>
        /// <returns>True if there is the exact same macro, false otherwise.</returns>
        public bool Contains(MacroInfo macro)
        {
            if (macro == null)
                throw new ArgumentException();

            // With no specific revision, any stored revision of that name counts as a match.
            if (!macro.IsSpecified)
                return _macros.ContainsKey(macro.Name);

            List<MacroInfo> values;
            return _macros.TryGetValue(macro.Name, out values)
              && values.Exists(m => m.EqualContent(macro));
        }

        /// <summary>
        /// Checks if the macro is installed.
        /// </summary>
        /// <param name="macroName">The name of the macro.</param>
        /// <returns>True if the macro is installed, false otherwise.</returns>
        public bool IsInstalled(string macroName)
        {
            if (String.IsNullOrEmpty(macroName))
                throw new ArgumentException();

            return _installations.ContainsKey(macroName.ToUpper());
        }

        /// <summary>
        /// Checks if exactly the same revision is installed.
        /// </summary>
        /// <param name="macro">The macro info of a macro. The macro revision shouldn't be -1.</param>
        /// <returns>True if there is the exact macro's revision, false otherwise.</returns>
        public bool IsInstalled(MacroInfo macro)
        {
            if (macro == null)
                throw new ArgumentNullException();

            if (!macro.IsSpecified)
                throw new ArgumentException();

            InstallationInfo info;
            // Only the revision is compared; the installed folders are not.
            return _installations.TryGetValue(macro.Name, out info)
                && info.Revision == macro.Revision;
        }

        /// <summary>
        /// Returns the macro info which is installed.
        /// </summary>
        /// <param name="macroName">The name of the macro.</param>
        /// <returns>The installed macro.</returns>
        public MacroInfo GetInstalledMacro(string macroName)
        {
            InstallationInfo value;
            List<MacroInfo> list;
            // Returns null when the installed name has no stored revisions or none matches the
            // installed one.
            if (_installations.TryGetValue(macroName.ToUpper(), out value) && _macros.TryGetValue(macroName.ToUpper(), out list))
                return list.Find(m => m.Name == value.Macro && m.Revision == value.Revision);
            return null;
        }


        /// <summary>
        /// Returns the installation list.
        /// </summary>
        /// <returns>The array of each installed macro.</returns>
        public string[] GetInstalledMacros()
        {
            string[] installed = new string[_installations.Count];
            // Returns a copy of the keys, so callers cannot change the dictionary through it.
            _installations.Keys.CopyTo(installed, 0);
            return installed;
        }

        /// <summary>
        /// Returns the folder list of the installed macro.
        /// </summary>
        /// <param name="macroName">The name of the macro.</param>
        /// <returns>The installed folder list.</returns>
        public string[] GetInstalledFolderList(string macroName)
        {
            if (String.IsNullOrEmpty(macroName))
                throw new ArgumentException();

            InstallationInfo value;
            if (_installations.TryGetValue(macroName.ToUpper(), out value))
                return value.FolderList.ToArray();
            return null;
        }

        /// <summary>
        /// Remove a macro which has been installed.
        /// </summary>
        /// <param name="macroName">The name of the macro.</param>
        public void RemoveInstallation(string macroName)
        {
            if (String.IsNullOrEmpty(macroName))
                throw new ArgumentException();

            _installations.Remove(macroName.ToUpper());
        }

        /// <summary>
        /// Checks if the macro was selected in the last log.
        /// </summary>
        /// <param name="macro">MacroInfo instance to check.</param>
        /// <returns>True if the macro's name and revision were selected in the last log, false otherwise.</returns>
        public bool WasSelectedLastTime(MacroInfo macro)
        {
            if (_useLogs.Count != 0)
            {
                // Sorts the stored list in place by time. This reorders what UseLogs shows and the
                // order Save writes. List.Sort is not stable, so among entries with equal times
                // the one picked as last is not fixed.
                _useLogs.Sort((left, right) => left.DateTime.CompareTo(right.DateTime));
                UseLogItem log = _useLogs[_useLogs.Count - 1];
                return macro.Name == log.Macro && macro.Revision == log.Revision;
            }
            return false;
        }
		
		/// <summary>
        /// Gets the macro with the highest revision.
        /// </summary>
        /// <param name="name">Macro name.</param>
        /// <returns>MacroInfo instance of the newest revision.</returns>
        public MacroInfo GetNewestMacroRevision(string name)
        {
            if (String.IsNullOrEmpty(name))
                throw new ArgumentException();

            List<MacroInfo> values;
            if (_macros.TryGetValue(name.ToUpper(), out values))
            {
                // Sorts the stored list in place and takes the first element. This returns the
                // highest revision only if MacroInfo.Comparison orders newest first.
                values.Sort(MacroInfo.Comparison);
                return values[0];
            }
            return null;
        }	

        /// <summary>
        /// Save the files.
        /// </summary>
        public void Save()
        {
            // The folder may have been removed since construction.
            if (!Directory.Exists(_switchFilesPath))
                throw new ArgumentException();

            // Create an instance
            var document = new XmlDocument();
            // Insert a declaration as the first node.
            document.AppendChild(document.CreateXmlDeclaration("1.0", "UTF-8", null));
            // <LogFile>
            var root = document.AppendChild(document.CreateElement("LogFile"));
            // <LogFile Version="1.0">
            root.Attributes.Append(document.CreateAttribute("Version")).Value = "1.0";
            // <LogFile><Macros>
            var macros = root.AppendChild(document.CreateElement("Macros"));
            // <LogFile><Macros><Macro></Macro>...</Macros>
            foreach (var list in _macros.Values)
                foreach (var macroInstance in list)
                {
                    // <LogFile><Macros><Macro></Macro></Macros>
                    XmlNode macro = macros.AppendChild(document.CreateElement("Macro"));
                    // <LogFile><Macros><Macro Name="">...
                    macro.Attributes.Append(document.CreateAttribute("Name")).Value = macroInstance.Name;
                    // <LogFile><Macros><Macro Name="" Revision="">...
                    macro.Attributes.Append(document.CreateAttribute("Revision")).Value = macroInstance.Revision.ToString();
                    // <LogFile><Macros><Macro Name="" Revision="" DateTime="">...
                    macro.Attributes.Append(document.CreateAttribute("DateTime")).Value = DateTimeToString(macroInstance.Time);
                    // An empty changelog is not written, so it loads back as null.
                    if (!String.IsNullOrEmpty(macroInstance.Changelog))
                        // <LogFile><Macros><Macro Name="" Revision="" DateTime="" Changelog=""></Macro>
                        macro.Attributes.Append(document.CreateAttribute("Changelog")).Value = macroInstance.Changelog;
                }

            // <LogFile><Installation>
            XmlNode installation = root.AppendChild(document.CreateElement("Installation"));
            foreach (InstallationInfo item in _installations.Values)
            {
                // <LogFile><Installation><Macro></Macro>...</Installation>
                XmlNode macro = installation.AppendChild(document.CreateElement("Macro"));
                // <LogFile><Installation><Macro Name="">...
                macro.Attributes.Append(document.CreateAttribute("Name")).Value = item.Macro;
                // <LogFile><Installation><Macro Name="" Revision="">...
                macro.Attributes.Append(document.CreateAttribute("Revision")).Value = item.Revision.ToString();
                foreach (string path in item.FolderList)
                    // <LogFile><Installation><Macro><Folder></Folder>...</Macro></Installation>
                    macro.AppendChild(document.CreateElement("Folder")).Attributes.Append(
                        document.CreateAttribute("Path")).Value = path;
            }

            // <LogFile><UseLogs>
            XmlNode logs = root.AppendChild(document.CreateElement("UseLogs"));
            foreach (UseLogItem item in _useLogs)
            {
                // <LogFile><UseLogs><UseLog></UseLog></UseLogs>
                XmlNode log = logs.AppendChild(document.CreateElement("UseLog"));
                // <LogFile><UseLogs><UseLog User="">...
                log.Attributes.Append(document.CreateAttribute("User")).Value = item.User;
                // <LogFile><UseLogs><UseLog User="" DateTime="">...
                log.Attributes.Append(document.CreateAttribute("DateTime")).Value = DateTimeToString(item.DateTime);
                // <LogFile><UseLogs><UseLog User="" DateTime="" Macro="">...
                log.Attributes.Append(document.CreateAttribute("Macro")).Value = item.Macro;
                // <LogFile><UseLogs><UseLog User="" DateTime="" Macro="" Revision="">
                log.Attributes.Append(document.CreateAttribute("Revision")).Value = item.Revision.ToString();
            }

            // The complete document is written to a temporary file before LogFile.xml is
            // overwritten. If the second save throws, the delete is skipped and that copy stays
            // beside the log.
            string filenameTmp = GetTempFilename();
            document.Save(filenameTmp);
            document.Save(Path.Combine(_switchFilesPath, Filename));
            File.Delete(filenameTmp);
        }

        /// <summary>
        /// Loops while a file with the current timestamp name exists, sleeping so the
        /// second-resolution timestamp can move on. Each temporary file left behind by a failed
        /// save makes a save in that same second wait.
        /// </summary>
        private string GetTempFilename()
        {
            string filename = Path.Combine(
                    _switchFilesPath,
                    String.Format(FilenameTmp, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
            while (File.Exists(filename))
            {
                // It's ok to sleep the current process
                Thread.Sleep(500);
                filename = Path.Combine(
                        _switchFilesPath,
                        String.Format(FilenameTmp, DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss")));
            }
            return filename;
        }

        /// <summary>
        /// Formats the time expression to yyyy-MM-dd HH:mm:ss.
        /// </summary>
        /// <param name="dateTime">The DateTime instance to format.</param>
        /// <returns>The formatted expression.</returns>
        private static string DateTimeToString(DateTime dateTime)
        {
            // No time zone or fraction is stored, so times reload at whole seconds. In a custom
            // format, ':' becomes the current culture's time separator, and DateTime.Parse on load
            // uses the current culture too.
            return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }


    /// <summary>
    /// Contains installation information of a macro.
    /// </summary>
    public class InstallationInfo
    {
        private string _macro;
        private long _revision;
        private List<string> _folderList;

        /// <summary>
        /// Macro name which has been installed.
        /// </summary>
        public string Macro
        {
            get { return _macro; }
        }

        /// <summary>
        /// Macro revision number which has been installed.
        /// </summary>
        public long Revision
        {
            get { return _revision; }
            // Set by AddInstallation when a different revision of an already installed macro is
            // recorded.
            set { _revision = value; }
        }

        /// <summary>
        /// Folder list of the macro in "Brirera Procedures".
        /// </summary>
        public List<string> FolderList
        {
            // Returns the live list; AddInstallation appends to it directly.
            get { return _folderList; }
        }

        /// <summary>
        /// Constructor using a MacroInfo instance.
        /// </summary>
        /// <param name="macro">The MacroInfo instance. The revision should not be -1.</param>
        public InstallationInfo(MacroInfo macro)
        {
            if (macro == null)
                throw new ArgumentNullException();
            // Unlike the explicit constructor, this one rejects revision -1.
            if (macro.Revision == -1)
                throw new ArgumentException();
            if (macro.FolderList == null || macro.FolderList.Length == 0)
                throw new ArgumentException();
            _macro = macro.Name;
            _revision = macro.Revision;
            // Make it a copy since it will be modified while adding/deleting
            _folderList = new List<string>(macro.FolderList);
        }

        /// <summary>
        /// Constructor using explicit names.
        /// </summary>
        /// <param name="macro">Macro name.</param>
        /// <param name="revision">Macro revision number.</param>
        /// <param name="folderList">Installed folder list.</param>
        public InstallationInfo(string macro, long revision, string[] folderList)
        {
            // Any revision is accepted here, including -1.
            if (String.IsNullOrEmpty(macro))
                throw new ArgumentNullException();
            if (folderList == null || folderList.Length == 0)
                throw new ArgumentException();
            _macro = macro;
            _revision = revision;
            // Make it a copy since it will be modified while adding/deleting
            _folderList = new List<string>(folderList);
        }
    }


    /// <summary>
    /// Contains user's use log item.
    /// </summary>
    public class UseLogItem
    {
        private string _user;
        private DateTime _dateTime;
        private string _macro;
        private long _revision;

        /// <summary>
        /// The time when the macro information is logged.
        /// </summary>
        public DateTime DateTime
        { get { return _dateTime; } }
        /// <summary>
        /// The name of the macro.
        /// </summary>
        public string Macro
        { get { return _macro; } }
        /// <summary>
        /// The revision number of the macro.
        /// </summary>
        public long Revision
        { get { return _revision; } }
        /// <summary>
        /// The username.
        /// </summary>
        public string User
        { get { return _user; } }

        /// <summary>
        /// Constructor. Creates log item using the given macro info.
        /// </summary>
        /// <param name="macro">A macro info of the macro throwing the log.</param>
        public UseLogItem(MacroInfo macro)
        {
            if (String.IsNullOrEmpty(macro.Name))
                throw new ArgumentException();

            _user = WindowsIdentity.GetCurrent().Name;
            _dateTime = DateTime.Now;
            _macro = macro.Name;
            _revision = macro.Revision;
        }

        /// <summary>
        /// Constructor. Creates log item using arguments given in order.
        /// </summary>
        /// <param name="user">The username.</param>
        /// <param name="dateTime">The time when the log is created.</param>
        /// <param name="macro">The macro name.</param>
        /// <param name="revision">The revision number.</param>
        public UseLogItem(string user, DateTime dateTime, string macro, long revision)
        {
            if (String.IsNullOrEmpty(user))
                throw new ArgumentException();
            if (String.IsNullOrEmpty(macro))
                throw new ArgumentException();

            _user = user;
            _dateTime = dateTime;
            _macro = macro;
            _revision = revision;
        }
    }

}
