using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalmebex.PhonoWriter.Core.Enumerations;

namespace Jalmebex.PhonoWriter.Shared.Predictions.Algorithms.Fuzzy
{
    /// <summary>
    /// Phonetic key of a word: words that sound alike (e.g. "phonétique", "fonétik") share a key.
    /// Upper case letters in a key stand for sounds (X = ch, U = ou, A/I/O = nasal vowels, 0 = th).
    /// </summary>
    public static class Fuzzy
    {
        private static readonly string[,] FrenchRules =
        {
            { "ph", "f" }, { "qu", "k" }, { "q", "k" }, { "[cs]h", "X" }, { "c(?=[eiy])", "s" }, { "c", "k" },
            { "g(?=[eiy])", "j" }, { "gu(?=[eiy])", "g" }, { "gn", "ni" }, { "([aeiouy])s(?=[aeiouy])", "$1z" },
            { "e?au", "o" }, { "oi", "wa" }, { "ou", "U" }, { "[ae]?[iy][nm](?![aeiouy])", "I" }, { "u[nm](?![aeiouy])", "I" },
            { "[ae][nm](?![aeiouy])", "A" }, { "o[nm](?![aeiouy])", "O" }, { "[ae]i", "e" }, { "h", "" }, { "y", "i" },
            { "(?<=.)e[rz]$", "e" }, { "(?<=.)[sxtdzp]+$", "" }, { "(?<=.)e$", "" }
        };

        private static readonly string[,] EnglishRules =
        {
            { "ph", "f" }, { "gh", "" }, { "ck", "k" }, { "sch", "sk" }, { "ch|sh|ti(?=o)", "X" }, { "th", "0" },
            { "c(?=[eiy])", "s" }, { "c|q", "k" }, { "x", "ks" }, { "dg", "j" }, { "^[wk](?=[rn])", "" }, { "wh", "w" },
            { "ea|ie", "i" }, { "oo|ou|ew", "u" }, { "[ae][iy]", "A" }, { "y", "i" }, { "z", "s" }, { "(?<=.)e$", "" }
        };

        public static string GetKey(string word, LanguagesEnum language)
        {
            string key = word.ToLowerInvariant().Replace("ç", "s").Normalize(NormalizationForm.FormD);
            key = new string(key.Where(char.IsLetter).ToArray());
            key = Regex.Replace(key, "(.)\\1+", "$1");

            string[,] rules = language == LanguagesEnum.French ? FrenchRules : EnglishRules;
            for (int i = 0; i < rules.GetLength(0); i++)
            {
                key = Regex.Replace(key, rules[i, 0], rules[i, 1]);
            }

            return Regex.Replace(key, "(.)\\1+", "$1");
        }
    }
}
