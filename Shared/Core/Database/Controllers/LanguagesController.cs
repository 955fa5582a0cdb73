using System.Collections.Generic;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Core.Database.Controllers
{
    public class LanguagesController
    {
        private readonly DatabaseController _controller;

        public LanguagesController(DatabaseController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// All languages, each with its words and alternatives loaded.
        /// </summary>
        public List<Language> GetAll()
        {
            var connection = _controller.Connection;
            List<Language> languages = connection.Table<Language>().OrderBy(l => l.Id).ToList();

            foreach (Language language in languages)
            {
                language.Words = connection.Table<Word>().Where(w => w.Language == language.Id).ToList();
                language.Alternatives = connection.Table<Alternative>().Where(a => a.Language == language.Id).ToList();
            }

            return languages;
        }
    }
}
