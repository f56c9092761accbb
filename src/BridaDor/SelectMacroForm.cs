/*
 * Shows the available macros as a tree so the user can pick one to start, or ask for a new
 * repository or a full uninstall. The constructor merges the local and remote lists by name with
 * FillPool. It then adds one root node per name, and one child node per revision under it.
 * SetUpTreeNode tags each node with its MacroInfo and picks its icon and tooltip. The button
 * handlers write _selectedMacro or _progressAction and then close the form, so the caller reads
 * SelectedMacro and ProgressAction only after the form is closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BridaDor
{
	partial class SelectMacroForm : Form
	{
		#region Fields

		private LogFile _logFile;
		private Action _uninstallAll;
		/// <summary>
		/// Stays null unless OK is clicked while a node is selected. The NewRepository and
		/// UninstallAll paths set it back to null explicitly.
		/// </summary>
		private MacroInfo _selectedMacro = null;
		private TreeNode _lastToolTipNode = null;
		/// <summary>
		/// Changed only by SelectRepositoryClick (to NewRepository) or UninstallAllClick (to
		/// UninstallAll); otherwise the caller sees ContinueNormal.
		/// </summary>
		private ProgressAction _progressAction = ProgressAction.ContinueNormal;

		#endregion Fields
		#region Properties

		public MacroInfo SelectedMacro
		{
			get { return _selectedMacro; }
		}

		public ProgressAction ProgressAction
		{
			get { return _progressAction; }
		}

		#endregion Properties
		#region Construction

		/// <summary>
		/// logFile and uninstallAll are required. Either macro source may be null and then
		/// contributes nothing.
		/// </summary>
		public SelectMacroForm(LogFile logFile, Action uninstallAll,
			IEnumerable<KeyValuePair<string, List<MacroInfo>>> localMacros, 
			IEnumerable<KeyValuePair<string, List<MacroInfo>>> remoteMacros )
		{
			if( logFile == null )
				throw new ArgumentNullException();
			if( uninstallAll == null )
				throw new ArgumentNullException();

			this._logFile = logFile;
			this._uninstallAll = uninstallAll;

			this.InitializeComponent();

			if( localMacros != null )
			{
				// Uninstall All is enabled if localMacros yields at least one pair; the loop
				// breaks after the first one.
				foreach( var pair in localMacros )
				{
					this._buttonUninstallAll.Enabled = true;
					break;
				}
			}

			// Local macros go in first, so for a name in both sources the local entries are kept
			// and equal-content remote ones are skipped. The keys use the default case-sensitive
			// comparer.
			var pool = new Dictionary<string, List<MacroInfo>>();
			FillPool( pool, localMacros );
			FillPool( pool, remoteMacros );

			var macroNames = new string[pool.Count];
			pool.Keys.CopyTo( macroNames, 0 );
			// Display order ignores case, for example "abc" before "Bcd" before "cde", even though
			// the pool keys themselves are case-sensitive.
			Array.Sort( macroNames, ( a, b ) => { return string.Compare( a, b, true ); } );
			foreach( string macroName in macroNames )
			{
				var macroList = pool[macroName];
				// Names whose list ended up empty get no node at all.
				if( 0 < macroList.Count )
				{
					macroList.Sort( MacroInfo.Comparison );
					var macroRootNode = this._treeViewMacros.Nodes.Add( macroName );
					// The root node stands for the first entry after sorting, so selecting the
					// root starts that same revision.
					SetUpTreeNode( logFile, macroRootNode, macroList[0] );
					foreach( var macro in macroList )
					{
						TreeNode macroNode;
						// DateTime.MinValue is treated as "no time known", and the label then
						// shows only the revision.
						if( macro.Time != DateTime.MinValue )
							macroNode = macroRootNode.Nodes.Add( string.Format( "Revision: {0} ({1})", macro.Revision, macro.Time ) );
						else
							macroNode = macroRootNode.Nodes.Add( string.Format( "Revision: {0}", macro.Revision ) );
						SetUpTreeNode( logFile, macroNode, macro );

						if( logFile.WasSelectedLastTime( macro ) )
						{
							// When the last-used macro is the first child, its root is selected
							// instead and kept collapsed, since both carry the same entry.
							if( macroNode.PrevNode == null )
							{
								this._treeViewMacros.SelectedNode = macroNode.Parent;
								this._treeViewMacros.SelectedNode.Collapse();
							}
							else
								this._treeViewMacros.SelectedNode = macroNode;
						}
					}
				}
			}
		}

		#endregion Construction
		#region Event Handlers

		private void SelectedMacroChanged( object sender, TreeViewEventArgs e )
		{
			this._buttonOk.Enabled = ( this._treeViewMacros.SelectedNode != null );
		}

		private void OkClick( object sender, EventArgs e )
		{
			if( this._treeViewMacros.SelectedNode != null )
			{
				// Every node gets a MacroInfo tag from SetUpTreeNode, so a root node yields its
				// first revision here.
				this._selectedMacro = this._treeViewMacros.SelectedNode.Tag as MacroInfo;
				this.Close();
			}
		}

		private void ShowHistoryClick( object sender, EventArgs e )
		{
			using( var form = new UseHistoryForm( this._logFile ) )
				form.ShowDialog( this );
		}

		/// <summary>
		/// The repository dialog receives the uninstall callback. This form closes only when that
		/// dialog reports NewRepository; any other result leaves it open.
		/// </summary>
		private void SelectRepositoryClick( object sender, EventArgs e )
		{
			using( var form = new SelectRepositoryForm( this._uninstallAll ) )
			{
				form.ShowDialog( this );
				if( form.ProgressAction == ProgressAction.NewRepository )
				{
					this._selectedMacro = null;
					this._progressAction = ProgressAction.NewRepository;
					this.Close();
				}
			}
		}

		private void UninstallAllClick( object sender, EventArgs e )
		{
			// Only OK confirms. This handler does not invoke _uninstallAll itself; it just records
			// UninstallAll for the caller to act on.
			if( DialogResult.OK == MessageBox.Show( 
				"Are you sure you want to remove all Brirera Pro macros on this computer? Available macros in the repository can be downloaded again." + 
				Environment.NewLine + Environment.NewLine + "Would you like to continue?", "Warning", 
				MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation ) )
			{
				this._selectedMacro = null;
				this._progressAction = ProgressAction.UninstallAll;
				this.Close();
			}
		}

		private void TreeViewMouseMove( object sender, MouseEventArgs e )
		{
			var node = this._treeViewMacros.GetNodeAt( e.X, e.Y );
			// The tooltip is re-shown only when the hovered node changes, not on every mouse move
			// over the same node.
			if( !ReferenceEquals( node, _lastToolTipNode ) )
			{
				this._lastToolTipNode = node;
				if( node != null )
				{
					// Node bounds are in tree-view coordinates, but the tooltip is shown relative
					// to the form. A node at (0, 16) gets its tooltip at (40, 96) on the form.
					var point = node.Bounds.Location;
					point.X += 40;
					point.Y += 80;
					this._toolTip.Show( node.ToolTipText, this, point );
				}
				else
					this._toolTip.Hide( this );
			}
		}

		private void TreeViewMouseLeave( object sender, EventArgs e )
		{
			_toolTip.Hide( this );
		}

		#endregion Event Handlers
		#region Helpers

		/// <summary>
		/// Must be called after the node is added to the tree, because Level and Index depend on
		/// where the node sits. An installed macro always gets the installed icon. A remote root or
		/// a remote first child gets the new-remote icon, later remote children get the old-remote
		/// icon, and any Remote value other than true counts as local. For example, an uninstalled
		/// remote macro at child index 1 gets OldRemoteMacro.
		/// </summary>
		private static void SetUpTreeNode( LogFile logFile, TreeNode node, MacroInfo macro )
		{
			if( node == null )
				throw new ArgumentNullException();
			if( macro == null )
				throw new ArgumentNullException();
			if( !macro.IsSpecified )
				throw new ArgumentException();

			node.Tag = macro;

			if( logFile.IsInstalled( macro ) )
				node.ImageIndex = ImageIndex.InstalledMacro;
			else if( node.Level == 0 )
			{
				if( macro.Remote == true )
					node.ImageIndex = ImageIndex.NewRemoteMacro;
				else
					node.ImageIndex = ImageIndex.LocalMacro;
			}
			else
			{
				if( macro.Remote == true )
				{
					if( node.Index == 0 )
						node.ImageIndex = ImageIndex.NewRemoteMacro;
					else
						node.ImageIndex = ImageIndex.OldRemoteMacro;
				}
				else
					node.ImageIndex = ImageIndex.LocalMacro;
			}
			node.SelectedImageIndex = node.ImageIndex;

			switch( node.ImageIndex )
			{
			case ImageIndex.LocalMacro:
				// A root node or the first child is described as the newest version; any later
				// child is described as older.
				if( node.Level == 0 || node.Index == 0 )
					node.ToolTipText = string.Format( "This is the newest version of the {0} macros and is already downloaded from the repository.", macro.Name );
				else
					node.ToolTipText = string.Format( "This is an older version of the {0} macros and is already downloaded from the repository.", macro.Name );
				break;

			case ImageIndex.InstalledMacro:
				if( node.Level == 0 || node.Index == 0 )
					node.ToolTipText = string.Format( "This is the newest version of the {0} macros and is installed on your computer.", macro.Name );
				else
					node.ToolTipText = string.Format( "This is an older version of the {0} macros and is installed on your computer.", macro.Name );
				break;

			case ImageIndex.NewRemoteMacro:
				node.ToolTipText = string.Format( "This is the newest version of the {0} macros. If you start with this version it will be downloaded from the repository and installed automatically.", macro.Name );
				break;

			case ImageIndex.OldRemoteMacro:
				node.ToolTipText = string.Format( "This is an older version of the {0} macros. If you start with this version it will be downloaded from the repository and installed automatically.", macro.Name );
				break;
			}
			// The changelog is appended after a blank line whenever tooltip text already exists.
			if( !string.IsNullOrEmpty( macro.Changelog ) )
				node.ToolTipText += ( node.ToolTipText != null ? Environment.NewLine + Environment.NewLine : string.Empty ) + 
					"Changelog:" + Environment.NewLine + macro.Changelog;
		}

		/// <summary>
		/// The first list seen for a key is copied into a new list, so appending later entries
		/// leaves the caller's list untouched. Later lists add only entries with no EqualContent
		/// match already in that key's list.
		/// </summary>
		private static void FillPool( Dictionary<string, List<MacroInfo>> pool, 
			IEnumerable<KeyValuePair<string, List<MacroInfo>>> macros )
		{
			if( macros != null )
			{
				foreach( var pair in macros )
				{
					List<MacroInfo> subpool;
					if( !pool.TryGetValue( pair.Key, out subpool ) )
						pool.Add( pair.Key, new List<MacroInfo>( pair.Value ) );
					else
					{
						foreach( var macro in pair.Value )
							if( !subpool.Exists( item => { return item.EqualContent( macro ); } ) )
								subpool.Add( macro );
					}
				}
			}
		}

		#endregion Helpers
	}
}
