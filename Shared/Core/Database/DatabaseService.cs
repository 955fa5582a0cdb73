using Jalmebex.PhonoWriter.Core.Services.Log;
using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database
{
    /// <summary>
    /// Holds the connection to a SQLite dictionaries file.
    /// </summary>
    public class DatabaseService
    {
        private readonly Log _log;

        public DatabaseService(string path, LogService logService)
        {
            _log = new Log(logService, GetType().Name);
            _log.Info("Opening {0}", path);
            Connection = new SQLiteConnection(path);
        }

        public SQLiteConnection Connection { get; private set; }

        public void CloseConnection()
        {
            _log.Info("Closing connection");
            Connection?.Close();
            Connection = null;
        }
    }
}
