/*
 * Builds the three dialogs directly and checks their contents by looking up designer controls by
 * name. The macro dialog gets the switch-files log from LogTests, holding local QUOKKA 11 and 12,
 * and a filesystem repository from TestRepository, offering QUOKKA 11 and 12 and NIST 3. The proxy
 * test writes to the shared Settings.Default and puts the old values back afterwards, which is why
 * the assembly turns off test parallelization.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BridaDor.Clients;
using BridaDor.Properties;
using Xunit;

namespace BridaDor.Tests
{
	public class DialogTests
	{
		/// <summary>
		/// Searches the whole control tree for the name; Single throws if the name is missing or
		/// repeated, so a renamed designer field fails here rather than yielding null.
		/// </summary>
		private static T Find<T>( Control form, string name ) where T : Control
		{
			return (T)form.Controls.Find( name, true ).Single();
		}

		[Fact]
		public void SelectMacroDialogJoinsLocalAndRemoteRevisions()
		{
			// The log lists NIST 3 too, but SwitchFiles writes folders only for the QUOKKA
			// revisions.
			var logFile = new LogFile( LogTests.SwitchFiles( LogTests.LogXml ) );
			using( var form = new Form() )
			using( var client = RepositoryClient.Create( form, ClientType.Filesystem, TestRepository.Create() ) )
			{
				var serverFile = new ServerFile( client );
				// The local and remote macro maps are passed separately and the dialog joins them
				// per macro name.
				using( var dialog = new SelectMacroForm( logFile, () => { }, logFile.Macros, serverFile.Macros ) )
				{
					var tree = Find<TreeView>( dialog, "_treeViewMacros" );
					// NIST comes first even though both the log and Macros.xml list QUOKKA first.
					Assert.Equal( new[] { "NIST", "QUOKKA" }, tree.Nodes.Cast<TreeNode>().Select( node => node.Text ) );
					var quokka = tree.Nodes[1].Nodes.Cast<TreeNode>().Select( node => (MacroInfo)node.Tag ).ToArray();
					// Children run newest first, 12 then 11.
					Assert.Equal( new[] { 12L, 11L }, quokka.Select( macro => macro.Revision ) );
					// The downloaded copies stand for their remote twins.
					Assert.All( quokka, macro => Assert.False( macro.Remote ) );
					// Revision 12's changelog shows in its node's tooltip.
					Assert.Contains( "Faster reduction.", tree.Nodes[1].Nodes[0].ToolTipText );
					// QUOKKA 11 was used last.
					Assert.Same( tree.Nodes[1].Nodes[1], tree.SelectedNode );
					Assert.True( Find<Button>( dialog, "_buttonUninstallAll" ).Enabled );
				}

				// A fresh folder without LogFile.xml gives a log with no macros, so every node
				// comes from the server.
				var empty = new LogFile( TempFolder.Create() );
				using( var dialog = new SelectMacroForm( empty, () => { }, empty.Macros, serverFile.Macros ) )
				{
					Assert.True( ( (MacroInfo)Find<TreeView>( dialog, "_treeViewMacros" ).Nodes[1].Nodes[0].Tag ).Remote );
					Assert.False( Find<Button>( dialog, "_buttonUninstallAll" ).Enabled );
				}
				// A null local map is accepted and, like an empty one, leaves Uninstall All
				// disabled.
				using( var dialog = new SelectMacroForm( empty, () => { }, null, serverFile.Macros ) )
					Assert.False( Find<Button>( dialog, "_buttonUninstallAll" ).Enabled );
			}
		}

		[Fact]
		public void UseHistoryDialogShowsARowPerUse()
		{
			var logFile = new LogFile( LogTests.SwitchFiles( LogTests.LogXml ) );
			using( var dialog = new UseHistoryForm( logFile ) )
			{
				var row = Find<DataGridView>( dialog, "_dataGridView" ).Rows.Cast<DataGridViewRow>().Single();
				// Cells run user, time, macro, revision; the time is parsed from the log text and
				// the revision stays a long.
				Assert.Equal( new object[] { "someone", new DateTime( 2020, 3, 1, 10, 0, 0 ), "QUOKKA", 11L },
					row.Cells.Cast<DataGridViewCell>().Select( cell => cell.Value ) );
			}
		}

		[Fact]
		public void ProxyDialogStoresTheProxySettings()
		{
			// The current values are kept here and written back in finally, so later tests see the
			// originals.
			var settings = Settings.Default;
			var useProxy = settings.UseProxy;
			var address = settings.ProxyAddress;
			var port = settings.ProxyPort;
			try
			{
				using( var dialog = new InternetClientProxyForm() )
				{
					dialog.Show();
					Find<CheckBox>( dialog, "_checkBoxUseProxy" ).Checked = true;
					Find<TextBox>( dialog, "_textBoxAddress" ).Text = "http://proxy.test/";
					Find<NumericUpDown>( dialog, "_upDownPort" ).Value = 8080;
					Find<Button>( dialog, "_buttonSave" ).PerformClick();
					Assert.True( dialog.Changed );
				}
				Assert.True( settings.UseProxy );
				// The trailing slash typed into the address is dropped when saved.
				Assert.Equal( "http://proxy.test", settings.ProxyAddress );
				Assert.Equal( 8080, settings.ProxyPort );
			}
			finally
			{
				settings.UseProxy = useProxy;
				settings.ProxyAddress = address;
				settings.ProxyPort = port;
				settings.Save();
			}
		}
	}
}
