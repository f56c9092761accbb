/*
 * Loads the repository's macro index file through an IRepositoryClient and exposes the revisions
 * it lists. The constructor reads the XML, requires version "1.0", and reads an optional
 * latest-release number. For each Macro element it asks the client for that folder's revisions,
 * attaches matching changelogs, and then removes revisions named by Hide rules. Every client call
 * is followed by a check of ErrorOccurred, and LastError is rethrown. Lookups go through
 * upper-cased names, and _toFolderName keeps the original folder spelling for later client calls.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using BridaDor.Clients;

namespace BridaDor
{
	public class ServerFile
	{
		public const string Filename = "Macros.xml";

		private IRepositoryClient _client;
		/// <summary>
		/// Keyed by the upper-cased folder name; a list may become empty once Hide rules are
		/// applied.
		/// </summary>
		private Dictionary<string, List<MacroInfo>> _macros;
		private Dictionary<string, string> _toFolderName;
		private Version _latestRelease;

		public IRepositoryClient Client
		{
			get { return this._client; }
		}

		public int Count
		{
			get { return this._macros.Count; }
		}

		public IEnumerable<KeyValuePair<string, List<MacroInfo>>> Macros
		{
			get { return this._macros; }
		}

		public Version LatestRelease
		{
			get { return this._latestRelease; }
		}

		public ServerFile( IRepositoryClient client )
		{
			if( client == null )
				throw new ArgumentNullException();

			this._client = client;
			this._macros = new Dictionary<string, List<MacroInfo>>();
			this._toFolderName = new Dictionary<string, string>();

			var content = this._client.LoadFile( Filename, long.MaxValue );
			if( this._client.ErrorOccurred )
				throw this._client.LastError;

			var doc = new XmlDocument();
			// With no resolver set, external entities and DTDs referenced by the document are not
			// fetched while parsing.
			doc.XmlResolver = null;
			doc.LoadXml( content );
			var root = doc.DocumentElement;
			if( root == null )
				throw new FormatException();
			var version = root.Attributes["Version"];
			// The attribute must be exactly the string "1.0"; "1.00" or a missing attribute is
			// rejected.
			if( version == null || version.Value != "1.0" )
				throw new FormatException();

			var latestReleaseNode = root["LatestRelease"];
			if( latestReleaseNode != null )
			{
				try
				{
					this._latestRelease = new Version( 
						int.Parse( latestReleaseNode.Attributes["Major"].Value ), int.Parse( latestReleaseNode.Attributes["Minor"].Value ), 
						int.Parse( latestReleaseNode.Attributes["Build"].Value ), int.Parse( latestReleaseNode.Attributes["Revision"].Value ) );
				}
				catch
				{
					this._latestRelease = new Version( 0, 0, 0, 0 );
				}
			}

			var macrosNode = root["Macros"];
			var hidesNode = root["Hides"];
			var changelogsNode = root["Changelogs"];
			// All three container elements must exist, even when they are empty.
			if( macrosNode == null || hidesNode == null || changelogsNode == null )
				throw new FormatException();

			var macroNodes = macrosNode.SelectNodes( "Macro" );
			var changelogNodes = changelogsNode.SelectNodes( "Changelog" );
			foreach( XmlNode macroNode in macroNodes )
			{
				var folder = macroNode.Attributes["Name"].Value;
				var revisions = client.GetRevisions( folder );
				if( client.ErrorOccurred )
					throw client.LastError;
				if( revisions == null )
					throw new Exception();

				foreach( XmlNode changelogNode in changelogNodes )
				{
					for( int i = 0; i != revisions.Count; i++ )
					{
						var macro = revisions[i];
						// This matches only when macro.Name equals the upper-cased Macro
						// attribute. A Revision attribute that is not a number throws, which
						// aborts the whole load.
						if( macro.Name == changelogNode.Attributes["Macro"].Value.ToUpper() && macro.Revision == long.Parse( changelogNode.Attributes["Revision"].Value ) )
							macro.Changelog = changelogNode.InnerText;
					}
				}

				var name = folder.ToUpper();
				// Two folders that differ only in case map to the same key, and Add throws on the
				// second one.
				this._macros.Add( name, revisions );
				this._toFolderName.Add( name, folder );
			}

			// A Hide element with no Macro attribute, or an empty one, applies to every macro.
			// Below="5" removes revisions 1 to 4 and keeps 5. Revision removes one exact number.
			// Both attributes may appear in the same element, and values that are not numbers are
			// ignored.
			foreach( XmlNode hideNode in hidesNode.SelectNodes( "Hide" ) )
			{
				string name = null;
				var nameNode = hideNode.Attributes["Macro"];
				if( nameNode != null && !string.IsNullOrEmpty( nameNode.Value ) )
					name = nameNode.Value.ToUpper();

				long below;
				var belowNode = hideNode.Attributes["Below"];
				if( belowNode != null && long.TryParse( belowNode.Value, out below ) )
				{
					if( name != null )
					{
						List<MacroInfo> macros;
						if( this._macros.TryGetValue( name, out macros ) )
							RemoveMacrosBelow( macros, below );
					}
					else
					{
						foreach( var macros in this._macros.Values )
							RemoveMacrosBelow( macros, below );
					}
				}

				long revision;
				var revisionNode = hideNode.Attributes["Revision"];
				if( revisionNode != null && long.TryParse( revisionNode.Value, out revision ) )
				{
					if( name != null )
					{
						List<MacroInfo> macros;
						if( this._macros.TryGetValue( name, out macros ) )
							RemoveMacroRevision( macros, revision );
					}
					else
					{
						foreach( var macros in this._macros.Values )
							RemoveMacroRevision( macros, revision );
					}
				}
			}
		}
		
		private static void RemoveMacrosBelow( List<MacroInfo> list, long below )
		{
			// The loop walks backwards so that RemoveAt does not shift entries that have not been
			// checked yet.
			for( int i = list.Count - 1; 0 <= i; i-- )
			{
				if( list[i].Revision < below )
					list.RemoveAt( i );
			}
		}

		private static void RemoveMacroRevision( List<MacroInfo> list, long revision )
		{
			for( int i = list.Count - 1; 0 <= i; i-- )
			{
				if( list[i].Revision == revision )
					list.RemoveAt( i );
			}
		}

		public bool Contains( string macroName )
		{
			if( macroName == null )
				return false;
			return this._macros.ContainsKey( macroName.ToUpper() );
		}

		/// <summary>
		/// A MacroInfo that is not fully specified matches by name alone. Its Name is used as the
		/// key without upper-casing.
		/// </summary>
		public bool Contains( MacroInfo macro )
		{
			if( macro == null )
				throw new ArgumentException();
			if( !macro.IsSpecified )
				return this._macros.ContainsKey( macro.Name );

			List<MacroInfo> revisions;
			return this._macros.TryGetValue( macro.Name, out revisions ) ? revisions.Exists( m => m.EqualContent( macro ) ) : false;
		}

		public MacroInfo GetNewestMacroRevision( string name )
		{
			if( string.IsNullOrEmpty( name ) )
				throw new ArgumentException();

			List<MacroInfo> revisions;
			// A name whose revisions are all hidden has an empty list and gets null.
			if( this._macros.TryGetValue( name.ToUpper(), out revisions ) && 0 < revisions.Count )
			{
				// This sorts the stored list in place, which reorders what Macros later returns.
				revisions.Sort( MacroInfo.Comparison );
				return revisions[0];
			}
			return null;
		}

		public void DownloadMacro( MacroInfo macro, string localPath )
		{
			// This passes for an unspecified macro whose name exists, and then macro.Revision is
			// sent to the client as given.
			if( !Contains( macro ) )
				throw new ArgumentException();
			this._client.DownloadMacro( this._toFolderName[macro.Name], localPath, macro.Revision );
			if( this._client.ErrorOccurred )
				throw this._client.LastError;
		}
	}
}
