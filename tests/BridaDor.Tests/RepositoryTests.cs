/*
 * Runs one repository layout through three client types, a local folder, a plain HTTP site of zip
 * files and a GitHub-style server, and checks that ServerFile lists the visible revisions and that
 * DownloadMacro rebuilds the revision folder. Each test starts from TestRepository.Create, so
 * QUOKKA 10 and 13 are hidden and 11 and 12 visible. The HTTP servers are python3 processes
 * started by LocalServer and killed on Dispose. The last test switches the stored client choice in
 * Settings.Default and restores it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using BridaDor.Clients;
using BridaDor.Properties;
using Xunit;

namespace BridaDor.Tests
{
	public class RepositoryTests
	{
		/// <summary>
		/// Picks the macro by exact key and sorts ascending, so assertions don't depend on the
		/// order ServerFile returns.
		/// </summary>
		private static long[] Revisions( ServerFile serverFile, string name )
		{
			return serverFile.Macros.Single( pair => pair.Key == name ).Value.Select( macro => macro.Revision ).OrderBy( r => r ).ToArray();
		}

		/// <summary>
		/// AddRevision writes each procedure file as name, space, revision, so the text proves
		/// which revision arrived; the Data subfolder and MacroInfo.xml must come along too.
		/// </summary>
		private static void AssertDownloaded( string target, long revision )
		{
			Assert.Equal( "QUOKKA " + revision, File.ReadAllText( Path.Combine( target, "User Procedures", "Quokka", "QUOKKA.ipf" ) ) );
			Assert.True( File.Exists( Path.Combine( target, "User Procedures", "Quokka", "Data", "QUOKKA.ipf" ) ) );
			Assert.True( File.Exists( Path.Combine( target, "MacroInfo.xml" ) ) );
		}

		[Fact]
		public void FilesystemRepositoryListsAndCopiesRevisions()
		{
			var repository = TestRepository.Create();
			// Another folder whose name merely ends like a revision folder is no revision.
			Directory.CreateDirectory( Path.Combine( repository, "OLD QUOKKA (0000020)" ) );
			using( var form = new Form() )
			using( var client = RepositoryClient.Create( form, ClientType.Filesystem, repository ) )
			{
				var serverFile = new ServerFile( client );

				// Built from the Major, Minor, Build and Revision attributes of LatestRelease in
				// Macros.xml.
				Assert.Equal( new Version( 1, 2, 3, 4 ), serverFile.LatestRelease );
				// 10 falls under Below 11, matched despite the lower-case macro name, and 13 under
				// the Hide without a macro; the OLD QUOKKA folder adds nothing.
				Assert.Equal( new long[] { 11, 12 }, Revisions( serverFile, "QUOKKA" ) );
				Assert.Equal( new long[] { 3 }, Revisions( serverFile, "NIST" ) );
				var quokka = serverFile.Macros.Single( pair => pair.Key == "QUOKKA" ).Value;
				// The changelog matches QUOKKA although Macros.xml spells it Quokka; a revision
				// without one gets null.
				Assert.Equal( "Faster reduction.", quokka.Single( macro => macro.Revision == 12 ).Changelog );
				Assert.Null( quokka.Single( macro => macro.Revision == 11 ).Changelog );

				var target = Path.Combine( TempFolder.Create(), "copy" );
				// The target does not exist yet and is created with the revision's whole tree.
				serverFile.DownloadMacro( new MacroInfo( "quokka", 11, DateTime.MinValue, true ), target );
				AssertDownloaded( target, 11 );
				// An existing target is refused and left as it is.
				Assert.Throws<Exception>( () => serverFile.DownloadMacro( new MacroInfo( "QUOKKA", 12, DateTime.MinValue, true ), target ) );
				AssertDownloaded( target, 11 );
				// A hidden revision is not offered for download.
				Assert.Throws<ArgumentException>( () => serverFile.DownloadMacro( new MacroInfo( "QUOKKA", 13, DateTime.MinValue, true ), target + "13" ) );

				// A release downloaded again onto the same path replaces the earlier file.
				File.WriteAllText( Path.Combine( repository, "BridaDor.exe" ), "release 1.2.3.4" );
				var release = Path.Combine( TempFolder.Create(), "BridaDor.exe" );
				client.DownloadFile( "BridaDor.exe", release );
				client.DownloadFile( "BridaDor.exe", release );
				Assert.Equal( "release 1.2.3.4", File.ReadAllText( release ) );

				// With every revision hidden, no newest revision is offered.
				var macrosXml = Path.Combine( repository, "Macros.xml" );
				// Raising Below to 14 hides 11 and 12 while 13 stays hidden by the general rule,
				// so no QUOKKA revision is left.
				File.WriteAllText( macrosXml, File.ReadAllText( macrosXml ).Replace( "Below=\"11\"", "Below=\"14\"" ) );
				// A new ServerFile is needed because construction is when Macros.xml is read, as
				// the FormatException in the next test shows.
				Assert.Null( new ServerFile( RepositoryClient.Create( form, ClientType.Filesystem, repository ) ).GetNewestMacroRevision( "QUOKKA" ) );
			}
		}

		[Fact]
		public void RepositoryWithoutMacroFileOrWithAnotherVersionIsRefused()
		{
			var repository = TestRepository.Create();
			using( var form = new Form() )
			{
				// Version 2.0 is refused with FormatException even though every expected element
				// is present.
				File.WriteAllText( Path.Combine( repository, "Macros.xml" ), "<Macros Version=\"2.0\"><Macros /><Hides /><Changelogs /></Macros>" );
				Assert.Throws<FormatException>( () => new ServerFile( RepositoryClient.Create( form, ClientType.Filesystem, repository ) ) );

				// A missing path still yields a client; failures show as a false connection test,
				// an empty revision list and ErrorOccurred rather than exceptions.
				var missing = RepositoryClient.Create( form, ClientType.Filesystem, Path.Combine( repository, "missing" ) );
				Assert.False( missing.TestConnection() );
				Assert.Empty( missing.GetRevisions( "QUOKKA" ) );
				Assert.True( missing.ErrorOccurred );
			}
		}

		[Fact]
		public void InternetRepositoryUnpacksArchivesAndRefusesEntriesOutsideTheTarget()
		{
			var repository = TestRepository.Create();
			var site = TempFolder.Create();
			// The site holds a copy of Macros.xml and each revision folder packed as a zip of the
			// same name.
			File.Copy( Path.Combine( repository, "Macros.xml" ), Path.Combine( site, "Macros.xml" ) );
			foreach( var folder in Directory.GetDirectories( repository ) )
				ZipFile.CreateFromDirectory( folder, Path.Combine( site, Path.GetFileName( folder ) + ".zip" ) );
			// Revision 14 holds an entry that climbs out of the folder it is unpacked into.
			using( var archive = ZipFile.Open( Path.Combine( site, "QUOKKA (0000014).zip" ), ZipArchiveMode.Create ) )
			{
				// A bare MacroInfo.xml beside the escaping entry is enough for revision 14 to be
				// listed.
				using( var writer = new StreamWriter( archive.CreateEntry( "MacroInfo.xml" ).Open() ) )
					writer.Write( "<MacroInfo />" );
				using( var writer = new StreamWriter( archive.CreateEntry( "../x" ).Open() ) )
					writer.Write( "outside" );
			}

			// python3's http.server serves the site folder on the free port LocalServer found.
			using( var server = new LocalServer( "-m http.server {0} --bind 127.0.0.1 --directory \"" + site + "\"" ) )
			using( var form = new Form() )
			using( var client = RepositoryClient.Create( form, ClientType.Internet, "http://127.0.0.1:" + server.Port ) )
			{
				Assert.True( client.TestConnection() );
				var serverFile = new ServerFile( client );
				// 14 is listed because the hides cover only revisions below 11 and revision 13.
				Assert.Equal( new long[] { 11, 12, 14 }, Revisions( serverFile, "QUOKKA" ) );

				// Notes are collected from here on, so they cover only the revision 12 download.
				var notes = new List<ClientNotifyEventArgs>();
				client.Notify += ( sender, e ) => notes.Add( e );
				var parent = TempFolder.Create();
				var target = Path.Combine( parent, "copy" );
				serverFile.DownloadMacro( new MacroInfo( "QUOKKA", 12, DateTime.MinValue, true ), target );
				AssertDownloaded( target, 12 );
				// Progress runs from 0 at the first note to 1 with the Completed action at the
				// last.
				Assert.Equal( 0f, notes.First().Progress );
				Assert.Equal( "Completed", notes.Last().Action );
				Assert.Equal( 1f, notes.Last().Progress );

				var unsafeTarget = Path.Combine( parent, "unsafe" );
				// The entry ../x would land in parent; instead the download throws
				// InvalidDataException and leaves neither the target folder nor the escaped file.
				Assert.Throws<InvalidDataException>( () => serverFile.DownloadMacro( new MacroInfo( "QUOKKA", 14, DateTime.MinValue, true ), unsafeTarget ) );
				Assert.False( Directory.Exists( unsafeTarget ) );
				Assert.False( File.Exists( Path.Combine( parent, "x" ) ) );
			}
		}

		[Fact]
		public void GitHubRepositoryDownloadsTheRevisionTree()
		{
			var repository = TestRepository.Create();
			// More files in one folder than WaitHandle.WaitAll can wait for.
			var data = Path.Combine( repository, MacroInfo.GetDirectoryName( "QUOKKA", 12 ), "User Procedures", "Quokka", "Data" );
			// These 65 files plus the QUOKKA.ipf already in Data make the 66 counted after
			// download.
			for( int i = 0; i != 65; i++ )
				File.WriteAllText( Path.Combine( data, "Table " + i + ".txt" ), i.ToString() );
			// The server script is found by walking up from the test's base folder and is given
			// the port and the repository folder to serve.
			var arguments = "\"" + LocalServer.StubPath( "stubs/github/server.py" ) + "\" {0} \"" + repository + "\"";
			using( var server = new LocalServer( arguments ) )
			using( var form = new Form() )
			using( var client = RepositoryClient.Create( form, ClientType.GitHub, "http://127.0.0.1:" + server.Port + "/github.com/owner/macros/tree/gh-pages" ) )
			{
				var serverFile = new ServerFile( client );
				Assert.Equal( new long[] { 11, 12 }, Revisions( serverFile, "QUOKKA" ) );

				var target = Path.Combine( TempFolder.Create(), "copy" );
				serverFile.DownloadMacro( new MacroInfo( "QUOKKA", 12, DateTime.MinValue, true ), target );
				AssertDownloaded( target, 12 );
				// Every file in the large folder arrives, not just the first batch.
				Assert.Equal( 66, Directory.GetFiles( Path.Combine( target, "User Procedures", "Quokka", "Data" ) ).Length );

				// A cancel while files download fails the download and removes what was written.
				client.Notify += ( sender, e ) => { if( e.FullPath.EndsWith( ".ipf" ) ) e.Cancel(); };
				var canceled = Path.Combine( TempFolder.Create(), "canceled" );
				// The handler stays attached, so the first .ipf file of revision 11 cancels the
				// run.
				Assert.Throws<OperationCanceledException>( () => serverFile.DownloadMacro( new MacroInfo( "QUOKKA", 11, DateTime.MinValue, true ), canceled ) );
				Assert.False( Directory.Exists( canceled ) );
			}
		}

		[Fact]
		public void StoredChoiceUsesTheFirstPathOfItsType()
		{
			var repository = TestRepository.Create();
			// Only ClientType and RemotePathFilesystem are changed, and finally restores them
			// without calling Save.
			var settings = Settings.Default;
			var clientType = settings.ClientType;
			var remotePath = settings.RemotePathFilesystem;
			try
			{
				using( var form = new Form() )
				{
					settings.ClientType = (int)ClientType.Filesystem;
					// Of the two ';'-separated paths only the first exists, so a passing
					// connection test shows CreateDefault took the first.
					settings.RemotePathFilesystem = repository + ";" + Path.Combine( repository, "missing" );
					using( var client = RepositoryClient.CreateDefault( form ) )
						Assert.True( client.TestConnection() );

					// A stored ClientType of 2 makes CreateDefault throw
					// InvalidOperationException.
					settings.ClientType = 2;
					Assert.Throws<InvalidOperationException>( () => RepositoryClient.CreateDefault( form ) );
				}
			}
			finally
			{
				settings.ClientType = clientType;
				settings.RemotePathFilesystem = remotePath;
			}
		}
	}
}
