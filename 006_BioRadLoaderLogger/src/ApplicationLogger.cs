using System;
using System.IO;

namespace CommonLib
{
  /// <summary>
  /// static class to be used with a default logger
  /// </summary>
  public static class ApplicationLogger
  {
    /// <summary>
    /// holds a reference to the shared logger instance.
    /// </summary>
    private static ISimpleLogger instance;

    /// <summary>
    /// Null until an Initialize overload succeeds, and set back to null when the default
    /// initialization fails.
    /// </summary>
    public static ISimpleLogger Logger
    {
      get
      {
        return instance;
      }
    }

    /// <summary>
    /// Replaces the shared logger without disposing or flushing the previous one.
    /// </summary>
    public static void Initialize(ISimpleLogger loggerInstance)
    {
        instance = loggerInstance;
    }

    /// <summary>
    /// Initializes the default log file in the Logs folder of the application.
    /// </summary>
    /// <param name="maxlevel">The maxlevel.</param>
    public static ISimpleFileLogger Initialize(LogLevel maxlevel)
    {
      try
      {
        // BaseDirectory is the application folder, so logs go to a Logs folder beside the
        // executable, which must be writable.
        string path = AppDomain.CurrentDomain.BaseDirectory;
        string logspath = Path.Combine(path, "Logs");
        if (!Directory.Exists(logspath))
        {
          Directory.CreateDirectory(logspath);
        }
        // The default file ends in .txt, while rolled files end in .log; the cleanup pattern
        // therefore never matches the live file.
        return Initialize(maxlevel, Path.Combine(logspath, "Applogs.txt"));
      }
      catch (Exception ex)
      {
        instance = null;
        // Throwing the caught variable resets its stack trace to this method.
        throw ex;
      }
    }

    /// <summary>
    /// Initializes the log file at the specified path.
    /// </summary>
    /// <param name="maxlevel">The maxlevel.</param>
    /// <param name="path">The path.</param>
    public static ISimpleFileLogger Initialize(LogLevel maxlevel, string path)
    {
      // Always creates a TextFileLogger, which keeps the cast in the return valid; the first write
      // to the file happens at this point.
      instance = new TextFileLogger(path, maxlevel);
      // Written at Information level, so it is filtered out when maxlevel is Error or Warning.
      instance.Log("log created");
      return (TextFileLogger) instance;
    }

    /// <summary>
    /// logs the contents as information
    /// </summary>
    /// <param name="contents"></param>
    public static void Log(string contents)
    {
      // Every static entry point checks for null, so logging before initialization is silently
      // dropped.
      if (instance != null)
      {
        instance.Log(contents);
      }
    }

    /// <summary>
    /// implements a function similar to printf
    /// instead of just having a plain log for every argument just implements
    /// printf again to order it
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="args"></param>
    public static void Log(string contents, params object[] args)
    {
      if (instance != null)
      {
        // string.Format throws FormatException when the placeholders don't match args; the
        // exception reaches the caller and is not logged.
        instance.Log(string.Format(contents, args));
      }
    }

    /// <summary>
    /// logs the exception as an error
    /// </summary>
    /// <param name="contents"></param>
    public static void Log(Exception contents)
    {
      if (instance != null)
      {
        instance.Log(contents);
      }
    }

    /// <summary>
    /// logs the contents as a warning
    /// </summary>
    /// <param name="contents"></param>
    public static void Warning(string contents)
    {
      if (instance != null)
      {
        instance.Warning(contents);
      }
    }

    /// <summary>
    /// implements a function similar to printf
    /// instead of just having a plain log for every argument just implements
    /// printf again to order it
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="args"></param>
    public static void Warning(string contents, params object[] args)
    {
      if (instance != null)
      {
        instance.Warning(string.Format(contents, args));
      }
    }

    /// <summary>
    /// logs the contents as an error
    /// </summary>
    /// <param name="contents"></param>
    public static void Error(string contents)
    {
      if (instance != null)
      {
        instance.Error(contents);
      }
    }

    /// <summary>
    /// implements a function similar to printf
    /// instead of just having a plain log for every argument just implements
    /// printf again to order it
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="args"></param>
    public static void Error(string contents, params object[] args)
    {
      if (instance != null)
      {
        instance.Error(string.Format(contents, args));
      }
    }

    /// <summary>
    /// logs the contents as information
    /// </summary>
    /// <param name="contents"></param>
    public static void Information(string contents)
    {
      if (instance != null)
      {
        instance.Information(contents);
      }
    }

    /// <summary>
    /// implements a function similar to printf
    /// instead of just having a plain log for every argument just implements
    /// printf again to order it
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="args"></param>
    public static void Information(string contents, params object[] args)
    {
      if (instance != null)
      {
        instance.Information(string.Format(contents, args));
      }
    }

    /// <summary>
    /// logs the contents as debug
    /// </summary>
    /// <param name="contents"></param>
    public static void Debug(string contents)
    {
      if (instance != null)
      {
        instance.Debug(contents);
      }
    }

    /// <summary>
    /// implements a function similar to printf
    /// instead of just having a plain log for every argument just implements
    /// printf again to order it
    /// </summary>
    /// <param name="contents"></param>
    /// <param name="args"></param>
    public static void Debug(string contents, params object[] args)
    {
      if (instance != null)
      {
        instance.Debug(string.Format(contents, args));
      }
    }
  }
}
