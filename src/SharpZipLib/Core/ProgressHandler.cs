using ICSharpCode.SharpZipLib.Core;

namespace SharpZipLib.Core
{
  /// <summary>
  /// The handler invoked during processing.
  /// </summary>
  public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
