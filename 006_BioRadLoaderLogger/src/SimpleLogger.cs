using System;
using System.IO;

namespace CommonLib
{
  /// <summary>
  /// allows to open simple logs enabling logging different type of events
  /// </summary>
  public class SimpleLogger : SimpleLoggerBase, ISimpleFileLogger
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleLogger"/> class.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="maxlevel"></param>
    public SimpleLogger(string path, LogLevel maxlevel)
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
      // Rolls over only when the file exists and is already larger than FileLimitSize (1 MB by
      // default), so one write can take the file past the limit before it is moved.
      if (fi.Directory != null && fi.Exists && fi.Length > FileLimitSize)
      {
        // The rolled name adds a ddMMyyHHmmss stamp; two rollovers in the same second produce
        // the same name and File.Move throws.
        File.Move(Filename, Path.Combine(fi.Directory.FullName, $"{Path.GetFileNameWithoutExtension(Filename)}{DateTime.Now.ToString("ddMMyyHHmmss")}.log"));
        // The pattern matches every .log file starting with the base name, including the file just
        // rolled over; the live file is matched only if it ends in .log.
        string[] files = Directory.GetFiles(fi.Directory.FullName, $"{Path.GetFileNameWithoutExtension(Filename)}*.log");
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
          
          // Deletes the oldest half, rounded down: 11 files over a limit of 10 removes 5 and keeps
          // 6.
          for (int i = 0; i < files.Length / 2; i++)
          {
            File.Delete(files[i]);
          }
        }
      }

      // The header has no leading line break; the line break at the start of each footer separates
      // records.
      File.AppendAllText(Filename, $"{DateTime.Now} - {level}:");
    }

    /// <summary>
    /// ends the log.
    /// </summary>
    private void EndLog()
    {
      // Unlike TextFileLogger, these writes are not guarded, so an IO failure propagates to the
      // caller.
      File.AppendAllText(Filename, $"\r\n-----------");
    }

    protected override void WriteEvent(string contents, LogLevel level)
    {
      StartLog(level);
      File.AppendAllText(Filename, contents);
      EndLog();
    }
  }
}
