namespace SharpZipLib.Zip
{
  /// <summary>
  /// The way in which an archive is updated.
  /// </summary>
  public enum FileUpdateMode
  {
    /// <summary>
    /// Changes are written to a temporary copy first, which then replaces the archive.
    /// </summary>
    Safe,

    /// <summary>
    /// Changes are written to the archive directly.
    /// </summary>
    Direct,
  }
}
