using System;
using System.IO;

namespace Jalmebex.PhonoWriter.Core.Services.Log
{
    /// <summary>
    /// Writes log lines to a file, keeping the previous files of the last runs (file.1 … file.n).
    /// </summary>
    public class LogService
    {
        private readonly object _lock = new object();
        private readonly string _file;

        public LogService(string file, int n)
        {
            _file = file;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));

            for (int i = n; i > 0; i--)
            {
                string source = i == 1 ? file : file + "." + (i - 1);
                if (File.Exists(source))
                {
                    File.Copy(source, file + "." + i, true);
                }
            }
            File.WriteAllText(file, string.Empty);
        }

        public void Write(string level, string name, string message)
        {
            lock (_lock)
            {
                File.AppendAllText(_file, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}: {3}{4}", DateTime.Now, level, name, message, Environment.NewLine));
            }
        }
    }
}
