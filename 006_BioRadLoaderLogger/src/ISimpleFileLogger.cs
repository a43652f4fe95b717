namespace CommonLib
{
  /// <summary>
  /// simplifies the creation of different type of file loggers
  /// i.e. text files, xml files, events logger
  /// </summary>
  public interface ISimpleFileLogger : ISimpleLogger
  {
    /// <summary>
    /// Gets the filename.
    /// </summary>
    /// <value>
    /// The filename.
    /// </value>
    string Filename { get; }
  }
}
