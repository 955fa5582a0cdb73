using System.Collections.Generic;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Core.Database.Controllers
{
    public class PairsController
    {
        private readonly DatabaseController _controller;

        public PairsController(DatabaseController controller)
        {
            _controller = controller;
        }

        public List<Pair> ResearchByFirstWord(Word word) => _controller.Connection.Table<Pair>().Where(p => p.FirstWord == word.Id).ToList();

        public Pair Get(int firstWordId, int secondWordId) => _controller.Connection.Table<Pair>().FirstOrDefault(p => p.FirstWord == firstWordId && p.SecondWord == secondWordId);

        public int Create(Pair pair)
        {
            _controller.Connection.Insert(pair);
            return pair.Id;
        }

        public void Update(Pair pair) => _controller.Connection.Update(pair);
    }
}
