using System.Collections.Generic;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Core.Models
{
    /// <summary>
    /// Pictures found for a word, shown by the picture search window.
    /// </summary>
    public class GoogleImageSearchModel
    {
        public Word SelectedWord { get; set; }

        public List<string> PicturesUrls { get; set; }
    }
}
