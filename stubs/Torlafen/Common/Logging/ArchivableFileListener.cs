// Stand-in for the maker's logging library (Torlafen.Common.Logging): a trace listener that appends to a log file.
using System;
using System.Diagnostics;
using System.IO;

namespace Torlafen.Common.Logging
{
    public class ArchivableFileListener : TraceListener
    {
        private readonly string _path;

        public ArchivableFileListener(string directory, string fileName, bool append)
        {
            Directory.CreateDirectory(directory);
            _path = Path.Combine(directory, fileName);
            if (!append)
            {
                File.WriteAllText(_path, string.Empty);
            }
        }

        public override void Write(string message)
        {
            lock (this)
            {
                File.AppendAllText(_path, message);
            }
        }

        public override void WriteLine(string message) => Write($"{DateTime.Now:O} {message}{Environment.NewLine}");
    }
}
