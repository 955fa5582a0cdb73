using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmebex.PhonoWriter.Core.Database;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Core.Exceptions;
using Jalmebex.PhonoWriter.Core.Services;
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.Shared.Predictions.Algorithms.Fuzzy;
using SQLite;
using Xunit;

namespace Jalmebex.PhonoWriter.Tests
{
    /// <summary>
    /// A temporary folder holding a copy of the shipped dictionaries database, opened as the current one until disposed.
    /// </summary>
    public sealed class TempDictionary : IDisposable
    {
        private readonly DatabaseController _previous = DatabaseController.Current;
        public readonly string Folder = Directory.CreateTempSubdirectory("pw").FullName;
        public readonly LogService LogService;
        public DatabaseController Controller;

        public TempDictionary()
        {
            LogService = new LogService(Path.Combine(Folder, "test.log"), 1);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "dictionaries_v2.db"), DatabaseFile);
        }

        public string DatabaseFile => Path.Combine(Folder, "user.db");

        public List<Language> Open()
        {
            Controller?.DatabaseService.CloseConnection();
            Controller = new DatabaseController(new DatabaseService(DatabaseFile, LogService));
            return Controller.LanguagesController.GetAll();
        }

        public void Dispose()
        {
            Controller?.DatabaseService.CloseConnection();
            DatabaseController.Current = _previous;
            Directory.Delete(Folder, true);
        }
    }

    public class CoreTests : IDisposable
    {
        private readonly TempDictionary _dictionary = new TempDictionary();

        public void Dispose() => _dictionary.Dispose();

        private static Word Find(Language language, string text) => language.Words.Single(w => w.Text == text);

        [Fact]
        public void FuzzyKey_JoinsMisspellingsAndKeepsOtherSoundsApart()
        {
            var french = new[] { ("phonétique", "fonétik"), ("maison", "mézon"), ("bonjour", "bonjoure"), ("beaucoup", "bocou"), ("manger", "mangé"), ("chat", "cha"), ("garçon", "garson"), ("photo", "foto"), ("guerre", "gaire") };
            foreach (var (word, misspelling) in french)
            {
                Assert.Equal(Fuzzy.GetKey(word, LanguagesEnum.French), Fuzzy.GetKey(misspelling, LanguagesEnum.French));
            }
            foreach (var (word, misspelling) in new[] { ("house", "hous"), ("phonetic", "fonetik"), ("knight", "nite"), ("please", "pliz") })
            {
                Assert.Equal(Fuzzy.GetKey(word, LanguagesEnum.English), Fuzzy.GetKey(misspelling, LanguagesEnum.English));
            }
            Assert.NotEqual(Fuzzy.GetKey("bon", LanguagesEnum.French), Fuzzy.GetKey("bonne", LanguagesEnum.French));
            Assert.NotEqual(Fuzzy.GetKey("chat", LanguagesEnum.French), Fuzzy.GetKey("chien", LanguagesEnum.French));
            Assert.Equal("e", Fuzzy.GetKey("est", LanguagesEnum.French));
        }

        [Fact]
        public void Seed_HoldsBothLanguagesWithKeysOfTheFuzzyAlgorithm()
        {
            var languages = _dictionary.Open();
            Assert.Equal(new[] { "fr:Français", "en:English" }, languages.Select(l => l.Iso + ":" + l.Label));
            Assert.All(languages.SelectMany(l => l.Words), w => Assert.Equal(Fuzzy.GetKey(w.Text, (LanguagesEnum)w.Language), w.Fuzzy));
            Assert.DoesNotContain(languages[0].Words, w => w.Text == "content");
            var bonjour = Find(languages[0], "bonjour");
            Assert.Contains(languages[0].Alternatives, a => a.Text == "bjr" && a.Word == bonjour.Id);
            Assert.NotNull(bonjour.GetDefinition());
            Assert.Equal("maison.png", Find(languages[0], "maison").GetImage().FileName);
            Assert.Null(Find(languages[0], "je").GetImage());
        }

        [Fact]
        public void LanguageCreate_ReturnsExistingWordOrStoresNewOne()
        {
            var french = _dictionary.Open()[0];
            var bonjour = Find(french, "bonjour");
            Assert.Same(bonjour, french.Create(new Word(1, "Bonjour", Fuzzy.GetKey("Bonjour", LanguagesEnum.French))));

            var content = french.Create(new Word(1, "Content", Fuzzy.GetKey("content", LanguagesEnum.French)));
            Assert.True(content.Id > 0);
            var alternative = french.Create(new Alternative(content, "kontan"));
            Assert.Contains(content, french.Words);

            french = _dictionary.Open()[0];
            Assert.Equal(content.Id, Find(french, "content").Id);
            Assert.Contains(french.Alternatives, a => a.Id == alternative.Id && a.Word == content.Id && a.Language == 1);
        }

        [Fact]
        public void UpdateAndDelete_PersistAcrossReopen()
        {
            var french = _dictionary.Open()[0];
            var maison = Find(french, "maison");
            maison.Occurrence = 7;
            maison.Definition = _dictionary.Controller.DefinitionsController.Create("Où l'on vit.", 1);
            maison.Image = _dictionary.Controller.ImagesController.Create(new Image { FileName = "m.jpg", IsUpdated = true });
            french.Update(maison);
            var bjr = french.Alternatives.Single(a => a.Text == "bjr");
            bjr.Text = "bjour";
            french.Update(bjr);
            french.Delete(french.Alternatives.Single(a => a.Text == "bsr"));
            var chat = Find(french, "chat");
            Assert.Contains(_dictionary.Controller.PairsController.ResearchByFirstWord(Find(french, "le")), p => p.SecondWord == chat.Id);
            french.Delete(chat);
            Assert.DoesNotContain(chat, french.Words);

            french = _dictionary.Open()[0];
            maison = Find(french, "maison");
            Assert.Equal(7, maison.Occurrence);
            Assert.Equal("Où l'on vit.", maison.GetDefinition().Text);
            Assert.True(maison.GetImage().IsUpdated);
            Assert.Contains(french.Alternatives, a => a.Text == "bjour");
            Assert.DoesNotContain(french.Alternatives, a => a.Text == "bsr" || a.Text == "bjr");
            Assert.DoesNotContain(french.Words, w => w.Text == "chat");
            Assert.Equal(0, _dictionary.Controller.Connection.ExecuteScalar<int>("SELECT count(*) FROM pairs WHERE first_word = ? OR second_word = ?", chat.Id, chat.Id));
        }

        /// <summary>
        /// A user database as version 2.0 wrote it
        /// </summary>
        internal static void CreateVersion20Database(string file)
        {
            using (var old = new SQLiteConnection(file))
            {
                foreach (var sql in new[]
                {
                    "CREATE TABLE languages (id INTEGER PRIMARY KEY AUTOINCREMENT, iso TEXT, label TEXT)",
                    "CREATE TABLE words (id INTEGER PRIMARY KEY AUTOINCREMENT, language INTEGER, text TEXT, occurrence INTEGER, image INTEGER, definition INTEGER)",
                    "CREATE TABLE alternatives (id INTEGER PRIMARY KEY AUTOINCREMENT, word INTEGER, text TEXT)",
                    "CREATE TABLE pairs (id INTEGER PRIMARY KEY AUTOINCREMENT, language INTEGER, first_word INTEGER, second_word INTEGER, occurrence INTEGER)",
                    "CREATE TABLE definitions (id INTEGER PRIMARY KEY AUTOINCREMENT, text TEXT, source INTEGER)",
                    "CREATE TABLE images (id INTEGER PRIMARY KEY AUTOINCREMENT, file_name TEXT, is_updated INTEGER)",
                    "INSERT INTO languages VALUES (1, 'fr', 'Français'), (2, 'en', 'English')",
                    "INSERT INTO words VALUES (1, 1, 'phonétique', 3, 0, 0), (2, 1, 'je', 9, 0, 0), (3, 2, 'house', 5, 0, 0)",
                    "INSERT INTO alternatives VALUES (1, 1, 'fonetik'), (2, 3, 'hous')",
                    "INSERT INTO pairs VALUES (1, 1, 2, 1, 4)"
                })
                {
                    old.Execute(sql);
                }
            }
        }

        [Fact]
        public void MigrateDatabase_BringsA20DatabaseToTheCurrentSchemaKeepingData()
        {
            string file = _dictionary.DatabaseFile;
            File.Delete(file);
            CreateVersion20Database(file);

            var service = new DesktopUpdateService(_dictionary.LogService, new Version("2.3.0"), "c.xml", "img", "d.db", file);
            service.MigrationStrings = Enumerable.Range(1, 7).Select(i => "step " + i).ToArray();
            var progress = new List<string>();
            service.DatabaseMigrationProgressChanged += (value, message) => progress.Add($"{message} {value:0}");
            service.MigrateDatabase();

            Assert.Equal(new[] { "step 1 14", "step 2 29", "step 3 43", "step 4 57", "step 5 71", "step 6 86", "step 7 100" }, progress);
            var languages = _dictionary.Open();
            Assert.Equal("fonetik", Find(languages[0], "phonétique").Fuzzy);
            Assert.Equal("hus", Find(languages[1], "house").Fuzzy);
            Assert.Equal(new[] { "hous" }, languages[1].Alternatives.Select(a => a.Text));
            Assert.Equal("phonétique", _dictionary.Controller.PairsController.ResearchByFirstWord(Find(languages[0], "je")).Single().GetNextWord().Text);
            var connection = _dictionary.Controller.Connection;
            Assert.Equal("2.3.0", connection.ExecuteScalar<string>("SELECT number FROM version"));
            Assert.Equal(7, connection.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE name IN ('version', 'unknown_words', 'user_dictionary', 'user_dictionary_fts', 'ngrams_close_contexts', 'ngrams_applications') OR sql LIKE '%fuzzy%'"));
            Assert.True(File.Exists(file + ".bak"));
            service.PostMigration();
            Assert.False(File.Exists(file + ".bak"));
        }

        [Fact]
        public void PreMigration_MovesFilesOfTheLegacyFolder()
        {
            string home = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", _dictionary.Folder);
            try
            {
                string legacy = DesktopUpdateService.LegacyPath;
                Directory.CreateDirectory(Path.Combine(legacy, "images"));
                File.WriteAllText(Path.Combine(legacy, "configuration.xml"), "<Configuration />");
                File.Copy(_dictionary.DatabaseFile, Path.Combine(legacy, "dictionaries_v2.db"));
                File.WriteAllText(Path.Combine(legacy, "images", "a.jpg"), "jpg");
                string app = Path.Combine(_dictionary.Folder, "app");
                var service = new DesktopUpdateService(_dictionary.LogService, new Version("2.3.0"), Path.Combine(app, "configuration.xml"), Path.Combine(app, "Images"), "d.db", Path.Combine(app, "dictionaries_v2.db"));

                service.PreMigration();

                Assert.Equal("<Configuration />", File.ReadAllText(Path.Combine(app, "configuration.xml")));
                Assert.True(File.Exists(Path.Combine(app, "dictionaries_v2.db")));
                Assert.Equal("jpg", File.ReadAllText(Path.Combine(app, "Images", "a.jpg")));
                service.PostMigration();
                Assert.False(Directory.Exists(legacy));
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }

        [Fact]
        public async Task UpdateCheck_UnreachableServerThrowsNoConnection()
        {
            Environment.SetEnvironmentVariable("PHONOWRITER_UPDATE_URL", "http://127.0.0.1:1");
            try
            {
                var service = new DesktopUpdateService(_dictionary.LogService, new Version("2.3.0"), "c", "i", "d", "u");
                await Assert.ThrowsAsync<NoConnectionAvailableException>(() => service.CheckForNewerVersion());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONOWRITER_UPDATE_URL", null);
            }
        }
    }
}
