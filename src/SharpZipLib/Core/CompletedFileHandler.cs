using ICSharpCode.SharpZipLib.Core;

namespace SharpZipLib.Core
{
  /// <summary>
  /// Event handler to be notified when a file has completed processing.
  /// </summary>
  public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
}
