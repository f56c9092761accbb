using System.IO;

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
}
