using Jalmebex.PhonoWriter.Core.Enumerations;

namespace Jalmebex.PhonoWriter.Shared.Utils
{
    public static class LanguageUtil
    {
        /// <summary>
        /// The culture of a language id: "fr-FR" (<paramref name="withRegion"/>) or "fr".
        /// </summary>
        public static string ConvertLanguageToString(int language, bool withRegion)
        {
            string culture = (LanguagesEnum)language == LanguagesEnum.French ? "fr-FR" : "en-US";
            return withRegion ? culture : culture.Substring(0, 2);
        }
    }
}
