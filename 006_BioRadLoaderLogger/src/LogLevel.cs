namespace CommonLib
{
  /// <summary>
  /// define the level of events that are going to be log
  /// </summary>
  public enum LogLevel
  {
    /// <summary>
    /// Order sets the filter: a lower value is more severe and is kept at stricter thresholds.
    /// </summary>
    Error,
    Warning,
    Information,
    Debug
  }
}
