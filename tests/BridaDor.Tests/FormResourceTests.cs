using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BridaDor.Tests
{
	public class FormResourceTests
	{
		[Fact]
		public void FormsFindTheirResources()
		{
			// MainForm itself needs the entry assembly, which a test host lacks; its designer code
			// reads the icon through this manager.
			Assert.IsType<Icon>( new ComponentResourceManager( typeof( MainForm ) ).GetObject( "$this.Icon" ) );

			var logFile = new LogFile( TempFolder.Create() );
			using( var form = new SelectMacroForm( logFile, () => { }, logFile.Macros, null ) )
			{
				var imageList = ( (TreeView)form.Controls.Find( "_treeViewMacros", true ).Single() ).ImageList;
				Assert.Equal( 4, imageList.Images.Count );
				Assert.Equal( new Size( 16, 16 ), imageList.ImageSize );
				Assert.Equal( "OldRemoteMacro.PNG", imageList.Images.Keys[3] );
			}
		}
	}
}
