using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Core.Utils
{
    /// <summary>
    /// Asks the image search service (address in PHONOWRITER_IMAGES_URL) for pictures of a word:
    /// GET {url}/search?q={word} answers one picture URL a line.
    /// </summary>
    public static class GoogleImageSearchUtil
    {
        public static List<string> Search(string word)
        {
            string url = Environment.GetEnvironmentVariable("PHONOWRITER_IMAGES_URL");
            if (string.IsNullOrEmpty(url))
            {
                return new List<string>();
            }

            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                string answer = client.GetStringAsync(url.TrimEnd('/') + "/search?q=" + Uri.EscapeDataString(word)).GetAwaiter().GetResult();
                return answer.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                return new List<string>();
            }
        }
    }
}
