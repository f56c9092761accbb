/*
 * Exercises MacroInfo and LogFile against folders built under the temp directory. SwitchFiles
 * writes a LogFile.xml beside revision folders made by TestRepository.AddRevision; other test
 * classes reuse it with LogXml to get a log whose NIST entry has no folder. The log test runs one
 * cycle of load, read folder lists, record installations and uses, save, reload and remove, each
 * step relying on the state the previous one left.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BridaDor.Tests
{
	public class LogTests
	{
		/// <summary>
		/// QUOKKA 11 and 12 and NIST 3 downloaded, QUOKKA 11 used once; NIST's folder is left out of
		/// the switch-files folder that <see cref="SwitchFiles"/> makes.
		/// </summary>
		internal const string LogXml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<LogFile Version=""1.0"">
  <Macros>
    <Macro Name=""QUOKKA"" Revision=""11"" DateTime=""2020-01-01 10:00:00"" />
    <Macro Name=""QUOKKA"" Revision=""12"" DateTime=""2020-02-01 10:00:00"" Changelog=""Faster reduction."" />
    <Macro Name=""NIST"" Revision=""3"" DateTime=""2020-01-01 10:00:00"" />
  </Macros>
  <Installation />
  <UseLogs>
    <UseLog User=""someone"" DateTime=""2020-03-01 10:00:00"" Macro=""QUOKKA"" Revision=""11"" />
  </UseLogs>
</LogFile>";

		/// <summary>
		/// Revision 11 gets one folder and revision 12 two, so the installed folder list shows
		/// which revision was installed last; the returned temp folder is the log folder.
		/// </summary>
		internal static string SwitchFiles( string logXml )
		{
			var path = TempFolder.Create();
			TestRepository.AddRevision( path, "QUOKKA", 11, "User Procedures/A" );
			TestRepository.AddRevision( path, "QUOKKA", 12, "User Procedures/A", "User Procedures/B" );
			File.WriteAllText( Path.Combine( path, "LogFile.xml" ), logXml );
			return path;
		}

		[Fact]
		public void MacroInfoReadsItsFolderListAndRefusesAnotherVersionOrName()
		{
			var path = TempFolder.Create();
			var file = Path.Combine( TestRepository.AddRevision( path, "QUOKKA", 12, "User Procedures/Quokka" ), "MacroInfo.xml" );
			// The lower-case name still matches the QUOKKA in MacroInfo.xml, so the name check
			// ignores case.
			var macro = new MacroInfo( "quokka", 12, DateTime.MinValue, true );
			macro.ReadFolderList( path );
			Assert.Equal( new[] { "User Procedures/Quokka" }, macro.FolderList );

			var text = File.ReadAllText( file );
			// Only version 1.0 is read; 1.1 raises FormatException.
			File.WriteAllText( file, text.Replace( "Version=\"1.0\"", "Version=\"1.1\"" ) );
			Assert.Throws<FormatException>( () => macro.ReadFolderList( path ) );
			// A name mismatch raises FileLoadException instead; the folder path is spelled Quokka,
			// so the replace leaves it alone.
			File.WriteAllText( file, text.Replace( "QUOKKA", "NIST" ) );
			Assert.Throws<FileLoadException>( () => macro.ReadFolderList( path ) );
		}

		[Fact]
		public void LogFileKeepsMacrosInstallationsAndUses()
		{
			var path = SwitchFiles( LogXml );
			var logFile = new LogFile( path );
			// NIST's folder is gone, so it is dropped.
			Assert.Equal( new[] { "QUOKKA" }, logFile.Macros.Select( pair => pair.Key ) );
			// Revision 11 is picked from the list, revision 12 through the newest-revision lookup
			// with a lower-case name.
			var revision11 = logFile.Macros.Single().Value.Single( macro => macro.Revision == 11 );
			var revision12 = logFile.GetNewestMacroRevision( "quokka" );
			Assert.Equal( 12, revision12.Revision );
			// Folder lists are read from the revision folders before installing, since the
			// installed folder list is checked afterwards.
			revision11.ReadFolderList( path );
			revision12.ReadFolderList( path );

			// Installing 12 after 11 replaces it: the macro counts as installed by name, only 12
			// as the installed revision, and the folder list is 12's two folders.
			logFile.AddInstallation( revision11 );
			logFile.AddInstallation( revision12 );
			Assert.True( logFile.IsInstalled( "quokka" ) );
			Assert.True( logFile.IsInstalled( revision12 ) );
			Assert.False( logFile.IsInstalled( revision11 ) );
			Assert.Equal( new[] { "User Procedures/A", "User Procedures/B" }, logFile.GetInstalledFolderList( "QUOKKA" ) );

			// The log's only use names QUOKKA 11; logging a use of 12 moves the last selection to
			// it.
			Assert.True( logFile.WasSelectedLastTime( revision11 ) );
			logFile.AddLog( revision12 );
			Assert.True( logFile.WasSelectedLastTime( revision12 ) );
			Assert.False( logFile.WasSelectedLastTime( revision11 ) );
			// Revision 13 is not in the log, so logging a use of it raises ArgumentException.
			Assert.Throws<ArgumentException>( () => logFile.AddLog( new MacroInfo( "QUOKKA", 13, DateTime.MinValue, false ) ) );
			logFile.Save();

			// Reloading from the same folder shows what Save wrote: the changelog, both uses in
			// order and the installation of 12.
			var reloaded = new LogFile( path );
			Assert.Equal( "Faster reduction.", reloaded.GetNewestMacroRevision( "QUOKKA" ).Changelog );
			Assert.Equal( new[] { 11L, 12L }, reloaded.UseLogs.Select( log => log.Revision ) );
			Assert.Equal( 12, reloaded.GetInstalledMacro( "QUOKKA" ).Revision );
			Assert.Equal( new[] { "User Procedures/A", "User Procedures/B" }, reloaded.GetInstalledFolderList( "QUOKKA" ) );
			// An installed macro whose revisions are gone has no installed revision to give.
			reloaded.RemoveMacro( "QUOKKA" );
			Assert.Null( reloaded.GetInstalledMacro( "QUOKKA" ) );
			// Removing the installation by a lower-case name clears the flag and the folder list.
			reloaded.RemoveInstallation( "quokka" );
			Assert.False( reloaded.IsInstalled( "QUOKKA" ) );
			Assert.Null( reloaded.GetInstalledFolderList( "QUOKKA" ) );
		}
	}
}
