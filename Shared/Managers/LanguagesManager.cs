using System.Collections.Generic;
using Jalmebex.PhonoWriter.Core.Database.Models;
using Jalmebex.PhonoWriter.Core.Enumerations;
using Jalmebex.PhonoWriter.Core.Services.Log;

namespace Jalmebex.PhonoWriter.Shared.Managers
{
    /// <summary>
    /// The dictionaries (languages) of the user database.
    /// </summary>
    public class LanguagesManager
    {
        private readonly Log _log = new Log(App.Current.LogService, nameof(LanguagesManager));

        public List<Language> Languages { get; private set; } = new List<Language>();

        public Language CurrentLanguage { get; set; }

        /// <summary>
        /// Loads the languages with their words.
        /// </summary>
        public void Initialize()
        {
            Languages = App.Current.DatabaseController.LanguagesController.GetAll();
            _log.Info("{0} languages loaded", Languages.Count);
        }

        public Language GetLanguage(int id)
        {
            return Languages.Find(l => l.Id == id);
        }

        public Language GetLanguage(LanguagesEnum language)
        {
            return GetLanguage((int)language);
        }
    }
}
