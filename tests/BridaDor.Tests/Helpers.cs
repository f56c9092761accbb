using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// The clients read the shared proxy settings, which one test changes.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace BridaDor.Tests
{
	static class TempFolder
	{
		public static string Create()
		{
			var path = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName() );
			Directory.CreateDirectory( path );
			return path;
		}
	}

	/// <summary>
	/// A repository folder with QUOKKA revisions 10 to 13 and NIST revision 3; QUOKKA below 11 and
	/// revision 13 of every macro are hidden, and QUOKKA 12 has a changelog.
	/// </summary>
	static class TestRepository
	{
		const string MacrosXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Macros Version=""1.0"">
  <LatestRelease Major=""1"" Minor=""2"" Build=""3"" Revision=""4"" />
  <Macros><Macro Name=""QUOKKA"" /><Macro Name=""NIST"" /></Macros>
  <Hides><Hide Macro=""quokka"" Below=""11"" /><Hide Revision=""13"" /></Hides>
  <Changelogs><Changelog Macro=""Quokka"" Revision=""12"">Faster reduction.</Changelog></Changelogs>
</Macros>";

		public static string Create()
		{
			var path = TempFolder.Create();
			File.WriteAllText( Path.Combine( path, "Macros.xml" ), MacrosXml );
			for( int revision = 10; revision <= 13; revision++ )
				AddRevision( path, "QUOKKA", revision, "User Procedures/Quokka", "User Procedures/Quokka/Data" );
			AddRevision( path, "NIST", 3, "User Procedures/NIST" );
			return path;
		}

		/// <summary>
		/// Writes the revision folder with a MacroInfo.xml naming the given folders, each holding
		/// one procedure file.
		/// </summary>
		public static string AddRevision( string path, string name, long revision, params string[] folders )
		{
			var directory = Path.Combine( path, MacroInfo.GetDirectoryName( name, revision ) );
			var folderElements = string.Empty;
			foreach( var folder in folders )
			{
				Directory.CreateDirectory( Path.Combine( directory, folder ) );
				File.WriteAllText( Path.Combine( directory, folder, name + ".ipf" ), name + " " + revision );
				folderElements += string.Format( @"<Folder Path=""{0}"" />", folder );
			}
			File.WriteAllText( Path.Combine( directory, "MacroInfo.xml" ), string.Format(
				@"<MacroInfo Version=""1.0""><Name>{0}</Name><Folders>{1}</Folders></MacroInfo>", name, folderElements ) );
			return directory;
		}
	}

	/// <summary>
	/// A python3 server on 127.0.0.1 at a free port, stopped on Dispose.
	/// </summary>
	sealed class LocalServer : IDisposable
	{
		private readonly Process _process;

		public int Port { get; private set; }

		/// <param name="arguments">python3's arguments, with {0} for the port.</param>
		public LocalServer( string arguments )
		{
			var listener = new TcpListener( IPAddress.Loopback, 0 );
			listener.Start();
			this.Port = ( (IPEndPoint)listener.LocalEndpoint ).Port;
			listener.Stop();

			this._process = Process.Start( new ProcessStartInfo( "python3", string.Format( arguments, this.Port ) )
				{ UseShellExecute = false, RedirectStandardError = true } );
			for( int i = 0; i != 100; i++ )
			{
				try
				{
					using( new TcpClient( "127.0.0.1", this.Port ) )
						return;
				}
				catch( SocketException )
				{
					Thread.Sleep( 100 );
				}
			}
			throw new TimeoutException( "server did not start: python3 " + arguments );
		}

		public static string StubPath( string relativePath )
		{
			var folder = new DirectoryInfo( AppDomain.CurrentDomain.BaseDirectory );
			while( !File.Exists( Path.Combine( folder.FullName, relativePath ) ) )
				folder = folder.Parent;
			return Path.Combine( folder.FullName, relativePath );
		}

		public void Dispose()
		{
			this._process.Kill();
			this._process.WaitForExit();
		}
	}
}
