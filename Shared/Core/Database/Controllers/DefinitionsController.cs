using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Core.Database.Controllers
{
    public class DefinitionsController
    {
        private readonly DatabaseController _controller;

        public DefinitionsController(DatabaseController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Stores a definition and returns its id.
        /// </summary>
        public int Create(string text, int source)
        {
            var definition = new Definition { Text = text, Source = source };
            _controller.Connection.Insert(definition);
            return definition.Id;
        }
    }
}
