using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Exceptions;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Shared.Predictions.Algorithms.Fuzzy;
using SQLite;

namespace Jalmebex.PhonoWriter.Core.Services
{
    /// <summary>
    /// Checks the update server (address in PHONOWRITER_UPDATE_URL: GET {url}/version answers the latest
    /// version, GET {url}/installer the installer), downloads the installer to ~/Downloads, and brings
    /// user files of older versions to the current locations and database schema.
    /// </summary>
    public class DesktopUpdateService
    {
        /// <summary>
        /// Where versions before 2.3 kept the configuration, the user database and the custom images.
        /// </summary>
        public static string LegacyPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phonowriter");

        /// <summary>
        /// The 7 migration steps applied to a 2.0 user database (which has the tables languages, words without fuzzy, alternatives without language, pairs, definitions and images).
        /// </summary>
        private static readonly string[][] MigrationSteps =
        {
            new[] { "CREATE TABLE IF NOT EXISTS version (number TEXT NOT NULL)", "DELETE FROM version", "INSERT INTO version VALUES (?)" },
            new[] { "ALTER TABLE words ADD COLUMN fuzzy TEXT", "ALTER TABLE alternatives ADD COLUMN language INTEGER", "UPDATE alternatives SET language = (SELECT language FROM words WHERE words.id = alternatives.word)" },
            new[] { "CREATE TABLE IF NOT EXISTS unknown_words (id INTEGER PRIMARY KEY AUTOINCREMENT, language INTEGER, text TEXT, occurrence INTEGER)" },
            new[] { "CREATE TABLE IF NOT EXISTS user_dictionary (id INTEGER PRIMARY KEY AUTOINCREMENT, language INTEGER, word INTEGER)" },
            new[] { "CREATE VIRTUAL TABLE IF NOT EXISTS user_dictionary_fts USING fts4(text)" },
            new[] { "CREATE TABLE IF NOT EXISTS ngrams_close_contexts (id INTEGER PRIMARY KEY AUTOINCREMENT, language INTEGER, first_word INTEGER, second_word INTEGER, third_word INTEGER, occurrence INTEGER)" },
            new[] { "CREATE TABLE IF NOT EXISTS ngrams_applications (id INTEGER PRIMARY KEY AUTOINCREMENT, application TEXT, pair INTEGER, occurrence INTEGER)" }
        };

        private readonly Log.Log _log;
        private readonly Version _currentVersion;
        private readonly string _configurationFile;
        private readonly string _imagesCustomPath;
        private readonly string _databaseUserFile;

        public event Action<double, string> DatabaseMigrationProgressChanged;

        public DesktopUpdateService(Log.LogService logService, Version currentVersion, string configurationFile, string imagesCustomPath, string databaseFile, string databaseUserFile)
        {
            _log = new Log.Log(logService, GetType().Name);
            _currentVersion = currentVersion;
            _configurationFile = configurationFile;
            _imagesCustomPath = imagesCustomPath;
            _databaseUserFile = databaseUserFile;
        }

        /// <summary>
        /// One message per migration step, in order.
        /// </summary>
        public string[] MigrationStrings { get; set; }

        public Version OnlineVersion { get; private set; }

        private string BackupFile => _databaseUserFile + ".bak";

        public async Task<bool> CheckForNewerVersion()
        {
            string answer = await GetAsync("version", (client, url) => client.GetStringAsync(url), TimeSpan.FromSeconds(10));
            OnlineVersion = new Version(answer.Trim());
            _log.Info("Online version {0}, current {1}", OnlineVersion, _currentVersion);
            return OnlineVersion > _currentVersion;
        }

        /// <summary>
        /// Saves the installer of the online version in the Downloads folder and returns its path.
        /// </summary>
        public string Download()
        {
            byte[] installer = GetAsync("installer", (client, url) => client.GetByteArrayAsync(url), System.Threading.Timeout.InfiniteTimeSpan).GetAwaiter().GetResult();
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");
            string path = Path.Combine(folder, $"PhonoWriter-{OnlineVersion}.pkg");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(path, installer);
            _log.Info("Installer saved to {0}", path);
            return path;
        }

        private static async Task<T> GetAsync<T>(string resource, Func<HttpClient, string, Task<T>> get, TimeSpan timeout)
        {
            string url = Environment.GetEnvironmentVariable("PHONOWRITER_UPDATE_URL");
            if (string.IsNullOrEmpty(url))
            {
                throw new NoConnectionAvailableException("No update server set");
            }

            try
            {
                using var client = new HttpClient { Timeout = timeout };
                return await get(client, url.TrimEnd('/') + "/" + resource).ConfigureAwait(false);
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                throw new NoConnectionAvailableException("Update server unreachable", e);
            }
        }

        /// <summary>
        /// Moves the configuration, the user database and the custom images from <see cref="LegacyPath"/>.
        /// </summary>
        public void PreMigration()
        {
            foreach (string file in new[] { _configurationFile, _databaseUserFile })
            {
                string legacy = Path.Combine(LegacyPath, Path.GetFileName(file));
                if (File.Exists(legacy) && !File.Exists(file))
                {
                    _log.Info("Moving {0} to {1}", legacy, file);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.Move(legacy, file);
                }
            }

            string images = Path.Combine(LegacyPath, "images");
            if (Directory.Exists(images))
            {
                Directory.CreateDirectory(_imagesCustomPath);
                foreach (string image in Directory.GetFiles(images).Where(i => !File.Exists(Path.Combine(_imagesCustomPath, Path.GetFileName(i)))))
                {
                    File.Move(image, Path.Combine(_imagesCustomPath, Path.GetFileName(image)));
                }
            }
        }

        /// <summary>
        /// Once started on the current files, removes the legacy folder and the database backup of the migration.
        /// </summary>
        public void PostMigration()
        {
            if (Directory.Exists(LegacyPath))
            {
                Directory.Delete(LegacyPath, true);
            }

            if (File.Exists(BackupFile))
            {
                File.Delete(BackupFile);
            }
        }

        /// <summary>
        /// Brings a 2.0 user database to the current schema, keeping a backup until <see cref="PostMigration"/>.
        /// </summary>
        public void MigrateDatabase()
        {
            _log.Info("Migrating {0}", _databaseUserFile);
            File.Copy(_databaseUserFile, BackupFile, true);

            using var connection = new SQLiteConnection(_databaseUserFile);
            for (int i = 0; i < MigrationSteps.Length; i++)
            {
                connection.RunInTransaction(() =>
                {
                    foreach (string sql in MigrationSteps[i])
                    {
                        if (sql.StartsWith("ALTER") && connection.GetTableInfo(sql.Split(' ')[2]).Any(c => c.Name == sql.Split(' ')[5]))
                        {
                            continue;
                        }
                        connection.Execute(sql, sql.Contains('?') ? new object[] { _currentVersion.ToString() } : new object[0]);
                    }

                    if (i == 1)
                    {
                        foreach (Word word in connection.Table<Word>().ToList())
                        {
                            word.Fuzzy = Fuzzy.GetKey(word.Text, (LanguagesEnum)word.Language);
                            connection.Update(word);
                        }
                    }
                });

                string message = MigrationStrings[i];
                _log.Info(message);
                DatabaseMigrationProgressChanged?.Invoke((i + 1) * 100.0 / MigrationSteps.Length, message);
            }
        }
    }
}
