using System;

namespace CommonLib
{
  /// <summary>
  /// Implementations decide the level for the Log overloads; SimpleLoggerBase uses Information for
  /// strings and Error for exceptions.
  /// </summary>
  public interface ISimpleLogger
  {
    /// <summary>
    /// log operation
    /// </summary>
    void Log(string contents);

    /// <summary>
    /// log operation
    /// </summary>
    void Log(Exception contents);

    /// <summary>
    /// log operation
    /// </summary>
    void Log(Exception contents, LogLevel level);

    void Warning(string contents);
    void Error(string contents);
    void Information(string contents);
    void Debug(string contents);
  }
}
