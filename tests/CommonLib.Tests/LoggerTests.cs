using System;
using System.IO;
using System.Linq;
using CommonLib;
using Xunit;

namespace CommonLib.Tests
{
  public class LoggerTests
  {
    [Fact]
    public void ApplicationLogWritesStringsAndExceptionsBesideTheProgram()
    {
      string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "Applogs.txt");
      // Deleted so the text read below holds only this test's writes, including the line written
      // by Initialize.
      if (File.Exists(file))
        File.Delete(file);

      ISimpleFileLogger logger = ApplicationLogger.Initialize(LogLevel.Debug);
      ApplicationLogger.Log("plain message");
      ApplicationLogger.Log(new InvalidOperationException("broken thing"));
      ApplicationLogger.Debug("debug message");

      Assert.Equal(file, logger.Filename);
      Assert.Same(logger, ApplicationLogger.Logger);
      string text = File.ReadAllText(file);
      Assert.Contains("Information:log created", text);
      Assert.Contains("Information:plain message", text);
      Assert.Contains("Error:broken thing", text);
      Assert.Contains("Debug:debug message", text);
    }

    [Fact]
    public void MessagesAboveTheMaximumLevelAreNotWritten()
    {
      string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
      // Information and Debug rank above Warning, so only Warning and Error are written.
      var logger = new TextFileLogger(file, LogLevel.Warning);
      logger.Information("information");
      logger.Debug("debug");
      logger.Warning("warning");
      logger.Error("error");

      string text = File.ReadAllText(file);
      Assert.DoesNotContain("information", text);
      Assert.DoesNotContain("debug", text);
      Assert.Contains("Warning:warning", text);
      Assert.Contains("Error:error", text);
    }

    [Fact]
    public void FilePastTheLimitRollsOverAndOldestHalfOfTheRolledFilesIsDeleted()
    {
      string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
      Directory.CreateDirectory(folder);
      for (int i = 0; i < 10; i++)
        File.WriteAllText(Path.Combine(folder, $"app_old{i}.log"), "old");
      string file = Path.Combine(folder, "app.txt");
      // A 10-byte limit, so the first record passes it.
      var logger = new TextFileLogger(file, LogLevel.Debug) { FileLimitSize = 10, FilesLimitCount = 10 };

      logger.Log("first record that passes the limit");
      logger.Log("second record");

      string[] rolled = Directory.GetFiles(folder, "app*.log");
      // Ten old files plus one new rolled file make 11, over the limit of 10. Five old ones are
      // deleted, leaving 6.
      Assert.Equal(6, rolled.Length);
      Assert.Contains(rolled, f => !Path.GetFileName(f).StartsWith("app_old"));
      Assert.Contains("first record", File.ReadAllText(rolled.Single(f => !Path.GetFileName(f).StartsWith("app_old"))));
      Assert.DoesNotContain("first record", File.ReadAllText(file));
      Assert.Contains("second record", File.ReadAllText(file));
    }
  }
}
