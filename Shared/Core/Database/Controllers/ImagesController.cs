using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Core.Database.Controllers
{
    public class ImagesController
    {
        private readonly DatabaseController _controller;

        public ImagesController(DatabaseController controller)
        {
            _controller = controller;
        }

        /// <summary>
        /// Stores a picture and returns its id.
        /// </summary>
        public int Create(Image image)
        {
            _controller.Connection.Insert(image);
            return image.Id;
        }
    }
}
