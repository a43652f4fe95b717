using System;
using System.IO;

namespace CommonLib
{
  /// <summary>
  /// allows to open simple logs enabling logging different type of events
  /// </summary>
  public class TextFileLogger : SimpleLoggerBase, ISimpleFileLogger
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="TextFileLogger"/> class.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="maxlevel"></param>
    public TextFileLogger(string path, LogLevel maxlevel)
      : base(maxlevel)
    {
      FileLimitSize = 1024 * 1024;
      FilesLimitCount = 10;
      Filename = path;
    }

    /// <summary>
    /// Gets or sets the size of the file limit.
    /// </summary>
    /// <value>
    /// The size of the file limit.
    /// </value>
    public long FileLimitSize { get; set; }

    /// <summary>
    /// Gets or sets the files limit count.
    /// </summary>
    /// <value>
    /// The files limit count.
    /// </value>
    public long FilesLimitCount { get; set; }

    /// <summary>
    /// Gets the filename.
    /// </summary>
    /// <value>
    /// The filename.
    /// </value>
    public string Filename { get; private set; }

    /// <summary>
    /// starts the log.
    /// </summary>
    private void StartLog(LogLevel level)
    {
      FileInfo fi = new FileInfo(Filename);
      if (fi.Directory != null && fi.Exists && fi.Length > FileLimitSize)
      {
        // Rolled files get a ddMMyyhhmmss stamp on a 12-hour clock, so morning and evening can
        // collide; File.Move throws when the target exists, and this is outside WriteToLog's
        // catch.
        File.Move(Filename, Path.Combine(fi.Directory.FullName, $"{Path.GetFileNameWithoutExtension(Filename)}{DateTime.Now.ToString("ddMMyyhhmmss")}.log"));
        string[] files = Directory.GetFiles(fi.Directory.FullName, $"{Path.GetFileNameWithoutExtension(Filename)}*.log");
        // The comparison against FilesLimitCount counts the file just rolled over.
        if (files.Length > FilesLimitCount)
        {
          //order by date
          for (int i = 0; i < files.Length; i++ )
          {
            int index = i;
            DateTime min = File.GetCreationTime(files[i]);
            for (int j = i; j < files.Length; j++)
            {
              DateTime current = File.GetCreationTime(files[j]);
              if (min > current)
              {
                index = j;
                min = current;
              }
            }

            if (index != i)
            {
              string temp = files[i];
              files[i] = files[index];
              files[index] = temp;
            }
          }
          
          // Deletes the oldest half, rounded down: 11 files removes 5 and leaves 6.
          for (int i = 0; i < files.Length / 2; i++)
          {
            File.Delete(files[i]);
          }
        }
      }

      // Header writes are not guarded like WriteToLog, so a locked file here throws to the caller.
      File.AppendAllText(Filename, $"{DateTime.Now} - {level}:");
    }

    /// <summary>
    /// ends the log.
    /// </summary>
    private void EndLog()
    {
      WriteToLog($"\r\n-----------");
    }

    protected override void WriteEvent(string contents, LogLevel level)
    {
      StartLog(level);
      WriteToLog(contents);
      EndLog();
    }

    /// <summary>
    /// Swallows every IO exception, so a failed content or footer write loses that text without
    /// notice.
    /// </summary>
    protected void WriteToLog(string logRecord)
    {
      try
      {
        File.AppendAllText(Filename, logRecord);
      }
      catch (Exception)
      {
      }
    }
  }
}
