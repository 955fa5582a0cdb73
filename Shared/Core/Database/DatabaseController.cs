using Jalmebex.PhonoWriter.Core.Database.Controllers;
using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database
{
    /// <summary>
    /// Entry point to the database tables. The last one created is <see cref="Current"/>, which the models use.
    /// </summary>
    public class DatabaseController
    {
        public DatabaseController(DatabaseService databaseService)
        {
            DatabaseService = databaseService;
            LanguagesController = new LanguagesController(this);
            PairsController = new PairsController(this);
            DefinitionsController = new DefinitionsController(this);
            ImagesController = new ImagesController(this);
            Current = this;
        }

        public static DatabaseController Current { get; set; }

        public SQLiteConnection Connection => DatabaseService.Connection;

        public DatabaseService DatabaseService { get; }

        public LanguagesController LanguagesController { get; }

        public PairsController PairsController { get; }

        public DefinitionsController DefinitionsController { get; }

        public ImagesController ImagesController { get; }
    }
}
