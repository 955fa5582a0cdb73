using System;
using System.IO;
using System.Net.Http;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Core.Utils
{
    public static class ImageUtil
    {
        /// <summary>
        /// Puts the picture at path (a local file or an http(s) URL) in folder, named image.FileName.
        /// </summary>
        public static void Upload(string folder, string path, Image image)
        {
            Directory.CreateDirectory(folder);
            string destination = Path.Combine(folder, image.FileName);

            if (path.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || path.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                using var client = new HttpClient();
                File.WriteAllBytes(destination, client.GetByteArrayAsync(path).GetAwaiter().GetResult());
            }
            else
            {
                File.Copy(path, destination, true);
            }
        }
    }
}
