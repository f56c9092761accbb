/*
 * Describes one revision of a named macro: name, revision, time, remote flag and changelog, plus a
 * folder list loaded from the MacroInfo.xml file in that revision's directory. A revision of -1,
 * as set by FromLocalName, marks the macro as unspecified, and DirectoryName throws for it, so
 * ReadFolderList works only on instances that have a real revision. The Comparison delegate orders
 * instances newest revision first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace BridaDor
{
    public class MacroInfo
    {
        const string Filename = "MacroInfo.xml";

        string _name;
        long _revision;
        DateTime _time;
        bool _remote;
        string _changelog;
        string[] _folderList;

        public string Name
        {
            get { return _name; }
        }
        public long Revision
        {
            get { return _revision; }
        }
        public DateTime Time
        {
            get { return _time; }
        }
        public bool Remote
        {
            get { return _remote; }
        }
        public string Changelog
        {
            get { return _changelog; }
            set { _changelog = value; }
        }
        public bool IsSpecified
        {
            // An instance from FromLocalName, with revision -1, reports false here.
            get { return _revision > -1; }
        }
        public string DirectoryName
        {
            get
            {
                if (_revision == -1)
                {
                    throw new InvalidOperationException();
                }
                return GetDirectoryName(_name, _revision);
            }
        }
        public string[] FolderList
        {
            get { return _folderList; }
        }

        public MacroInfo(string name, long revision, DateTime time, bool remote,
            string changelog = null)
        {
            if(string.IsNullOrEmpty(name))
            {
                throw new ArgumentException();
            }

            // The name is stored upper-cased, so the plain == in EqualContent matches names that
            // differ only in case.
            _name = name.ToUpper();
            _revision = revision;
            _time = time;
            _remote = remote;
            _changelog = changelog;
        }

        public bool EqualContent(MacroInfo other)
        {
            // Time, the remote flag and the changelog are ignored, so a remote instance and its
            // ToLocal copy compare as equal.
            return (other != null
                && _name == other._name
                && _revision == other._revision);
        }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(_changelog))
            {
                return string.Format(
                    "{{Name:{0}; Revision:{1}; Time:{2}; Remote:{3}}}",
                    _name, _revision, _time, _remote);
            }
            else
            {
                return string.Format(
                    "{{Name:{0}; Revision:{1}; Time:{2}; Remote:{3}; Changelog:{4}}}",
                    _name, _revision, _time, _remote, _changelog);
            }
        }

        /// <summary>
        /// A local instance is returned as is; callers may therefore get back the same object
        /// rather than a copy.
        /// </summary>
        public MacroInfo ToLocal()
        {
            if (!_remote)
            {
                return this;
            }
            return new MacroInfo(_name, _revision, _time, false, _changelog);
        }

        public void ReadFolderList(string path)
        {
            // The path is built as path, then DirectoryName, then MacroInfo.xml, for example
            // path/FOO (0000042)/MacroInfo.xml.
            string filename = Path.Combine(Path.Combine(path, this.DirectoryName), MacroInfo.Filename);
            if (!File.Exists(filename))
            {
                throw new ArgumentException();
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(filename);

            XmlNode root = doc.DocumentElement;
            if (root == null)
            {
                throw new FormatException();
            }

            XmlNode versionNode = root.Attributes["Version"];
            // Only Version "1.0" is accepted; a missing Version attribute is rejected the same
            // way.
            if (versionNode == null || versionNode.Value != "1.0")
            {
                throw new FormatException();
            }

            // The file must name this macro, compared ignoring case, or a FileLoadException is
            // thrown.
            if (!_name.Equals(root["Name"].InnerText, StringComparison.CurrentCultureIgnoreCase))
            {
                throw new FileLoadException();
            }

            XmlElement foldersNode = root["Folders"];
            if (foldersNode == null)
            {
                throw new FormatException();
            }

            // Only direct Folder children count, and each one's Path attribute is taken. An empty
            // Folders element gives an empty array.
            XmlNodeList folderNodes = foldersNode.SelectNodes("Folder");

            List<string> folderList = new List<string>(folderNodes.Count);
            foreach (XmlNode folderNode in folderNodes)
            {
                folderList.Add(folderNode.Attributes["Path"].Value);
            }

            // The field is replaced only once every check has passed.
            _folderList = folderList.ToArray();
        }

        public static MacroInfo FromLocalName(string name)
        {
            return new MacroInfo(name, -1, DateTime.MinValue, false);
        }

        public static string GetDirectoryName(string macro, long revision)
        {
            // The revision is zero-padded to seven digits: GetDirectoryName("FOO", 42) gives "FOO
            // (0000042)".
            return string.Format("{0} ({1:0000000})", macro, revision);
        }

        public static Comparison<MacroInfo> Comparison = (left, right) => {
            // Sorts by descending revision: left 3 and right 5 give 2, which is positive, so
            // revision 5 comes first.
            return (int)(right.Revision - left.Revision);
        };
    }
}
