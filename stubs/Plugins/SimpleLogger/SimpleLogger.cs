// Stand-in for the Xam.Plugin.SimpleLogger package (not served here): rolling log files under DM_HOME/logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.SimpleLogger.Abstractions;

namespace Plugin.SimpleLogger
{
    public static class CrossSimpleLogger
    {
        public static ISimpleLogger Current { get; set; } = new FileLogger();
    }

    internal class FileLogger : ISimpleLogger
    {
        private readonly object _sync = new object();
        private string _logFileName = "log";
        private int _numberOfLogFiles = 1;
        private long _maxLogFileSize = 500 * 1024;

        public void Configure(string logFileName, int numberOfLogFiles, int maxLogFileSizeKb, LogLevel logLevel)
        {
            lock (_sync)
            {
                _logFileName = logFileName;
                _numberOfLogFiles = Math.Max(1, numberOfLogFiles);
                _maxLogFileSize = maxLogFileSizeKb * 1024L;
                // The level filters nothing: the app writes its whole log with Info while it
                // configures Warning.
            }
        }

        public void Info(string message)
        {
            lock (_sync)
            {
                var path = filePath(0);
                if (File.Exists(path) && new FileInfo(path).Length >= _maxLogFileSize)
                {
                    roll();
                }
                File.AppendAllText(path, message + Environment.NewLine);
            }
        }

        /// <summary>
        /// All files, oldest first.
        /// </summary>
        public string GetAllLogContent()
        {
            lock (_sync)
            {
                return string.Concat(Enumerable.Range(0, _numberOfLogFiles).Reverse()
                    .Select(filePath).Where(File.Exists).Select(File.ReadAllText));
            }
        }

        /// <summary>
        /// File names, the current file first. The current file is listed even before its first
        /// line.
        /// </summary>
        public IList<string> GetLogFiles()
        {
            lock (_sync)
            {
                return Enumerable.Range(0, _numberOfLogFiles)
                    .Where(i => i == 0 || File.Exists(filePath(i)))
                    .Select(i => Path.GetFileName(filePath(i))).ToList();
            }
        }

        /// <summary>
        /// name.log is the current file, name.1.log the one before it, and so on; the oldest is
        /// dropped.
        /// </summary>
        private void roll()
        {
            File.Delete(filePath(_numberOfLogFiles - 1));
            for (int i = _numberOfLogFiles - 2; i >= 0; i--)
            {
                if (File.Exists(filePath(i)))
                {
                    File.Move(filePath(i), filePath(i + 1));
                }
            }
        }

        private string filePath(int index)
        {
            var name = index == 0 ? _logFileName + ".log" : $"{_logFileName}.{index}.log";
            return Path.Combine(DmHome.Path("logs"), name);
        }
    }
}

namespace Plugin.SimpleLogger.Abstractions
{
    public enum LogLevel
    {
        Info,
        Warning
    }

    public interface ISimpleLogger
    {
        void Configure(string logFileName, int numberOfLogFiles, int maxLogFileSizeKb, LogLevel logLevel);
        void Info(string message);
        string GetAllLogContent();
        IList<string> GetLogFiles();
    }
}
