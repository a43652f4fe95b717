using System;
using System.Reflection;
using System.Text;

namespace CommonLib
{
  /// <summary>
  /// base class that simplifies the logger creation 
  /// allows the creation of different types of loggers with the same logging mechanism
  /// ex: file-transaction logger, network logger, events logger
  /// the minimum requirement is to override the WriteEvent function to write your specific event
  /// </summary>
  public abstract class SimpleLoggerBase : ISimpleLogger
  {
    /// <summary>
    /// define the minimum level that we want to log
    /// i.e will only log error when maxlevel==level.Error
    /// </summary>
    readonly LogLevel maxLogLevel;
    /// <summary>
    /// internal lock that assures that only one log can be done
    /// at any given time
    /// </summary>
    private readonly object cs =  new object ();

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleLoggerBase"/> class.
    /// </summary>
    /// <param name="maxLevel">The max level for creating logs.</param>
    protected SimpleLoggerBase(LogLevel maxLevel)
    {
      maxLogLevel = maxLevel;
    }

    /// <summary>
    /// log operation
    /// </summary>
    public void Log(string contents)
    {
      Log(contents, LogLevel.Information);
    }

    /// <summary>
    /// log operation
    /// </summary>
    public void Log(Exception contents)
    {
      Log(contents, LogLevel.Error);
    }

    /// <summary>
    /// log operation
    /// allows to specified the type of log event
    /// </summary>
    public virtual void Log(Exception contents, LogLevel level)
    {
      // The monitor is reentrant, so taking the lock here and again in the private Log on the same
      // thread does not deadlock.
      lock (cs)
      {
        Log(ExceptionContents(contents), level);
      }
    }

    public void Warning(string contents)
    {
      Log(contents, LogLevel.Warning);
    }

    public void Error(string contents)
    {
      Log(contents, LogLevel.Error);
    }

    public void Information(string contents)
    {
      Log(contents, LogLevel.Information);
    }

    public void Debug(string contents)
    {
      Log(contents, LogLevel.Debug);
    }

    /// <summary>
    /// log operation
    /// </summary>
    private void Log(string contents, LogLevel eventType)
    {
      lock (cs)
      {
        // Levels are ordered Error < Warning < Information < Debug, so an event passes when it is
        // at or below the threshold; with maxLogLevel Warning, Error and Warning are written and
        // Information and Debug are skipped.
        if (eventType <= maxLogLevel)
        {
          WriteEvent(contents, eventType);
        }
      }
    }

    /// <summary>
    /// Walks the InnerException chain, appending message and stack trace for each level; loader
    /// exceptions of a ReflectionTypeLoadException are expanded recursively and indented between
    /// numbered markers.
    /// </summary>
    private static string ExceptionContents(Exception contents)
    {
      Exception ex = contents;
      StringBuilder result = new StringBuilder();
      // A do/while, so the outer exception is always written even when it has no inner exception;
      // a null argument fails at the first Message access.
      do
      {
        result.AppendLine(ex.Message);
        result.AppendLine(ex.StackTrace);
        result.AppendLine("\tInnerException:");
        ReflectionTypeLoadException typeLoadException = ex as ReflectionTypeLoadException;
        if (typeLoadException != null && (typeLoadException.LoaderExceptions != null && typeLoadException.LoaderExceptions.Length > 0))
        {
          result.AppendLine("\tLoaderExceptions:");
          int i = 1;
          foreach (Exception le in typeLoadException.LoaderExceptions)
          {
            result.AppendLine($"\t\tLoaderException {i} ->");
            result.AppendLine($"\t\tSource: {le.Source}");
            result.AppendLine(ExceptionContents(le));
            result.AppendLine($"\t\tLoaderException {i} <-");
            i++;
          }
        }
        ex = ex.InnerException;
      }
      while (ex != null);

      return result.ToString();
    }

    /// <summary>
    /// Called only under the lock and only for events that passed the level filter.
    /// </summary>
    protected abstract void WriteEvent(string contents, LogLevel eventType);
  }
}
