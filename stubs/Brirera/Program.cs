using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace Brirera
{
	/// <summary>
	/// Stand-in for Brirera Pro: one window listing the macro folders installed in the user's
	/// User Procedures, open until it is closed.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			// BridaDor looks for a running process named Brirera; started through plain mono, the
			// stand-in restarts itself through the runtime link that the build puts beside it.
			if( File.ReadAllText( "/proc/self/comm" ).Trim() != "Brirera" )
			{
				Process.Start( Path.Combine( Path.GetDirectoryName( Application.ExecutablePath ), "Brirera" ),
					"\"" + Application.ExecutablePath + "\"" );
				return;
			}

			var path = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.Personal ),
				"WaveMetrics", "Brirera Pro 6 User Files", "User Procedures" );
			var list = new ListBox { Dock = DockStyle.Fill };
			if( Directory.Exists( path ) )
				foreach( var folder in Directory.GetDirectories( path ) )
					list.Items.Add( Path.GetFileName( folder ) );
			var form = new Form { Text = "Brirera Pro - " + path, Width = 500, Height = 300 };
			form.Controls.Add( list );
			Application.Run( form );
		}
	}
}
