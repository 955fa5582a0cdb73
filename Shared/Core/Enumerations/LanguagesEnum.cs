namespace Jalmebex.PhonoWriter.Core.Enumerations
{
    /// <summary>
    /// Dictionary languages, valued with their database id.
    /// </summary>
    public enum LanguagesEnum
    {
        French = 1,
        English = 2
    }
}
