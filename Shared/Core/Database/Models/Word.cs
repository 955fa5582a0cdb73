using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database.Models
{
    /// <summary>
    /// A dictionary word, its phonetic key, balancing (occurrence), picture and definition.
    /// </summary>
    [Table("words")]
    public class Word
    {
        public Word()
        {
        }

        public Word(int language, string text, string fuzzy)
        {
            Language = language;
            Text = text.ToLowerInvariant();
            Fuzzy = fuzzy;
        }

        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("language")]
        public int Language { get; set; }

        [Column("text")]
        public string Text { get; set; }

        [Column("fuzzy")]
        public string Fuzzy { get; set; }

        [Column("occurrence")]
        public int Occurrence { get; set; }

        [Column("image")]
        public int Image { get; set; }

        [Column("definition")]
        public int Definition { get; set; }

        public Image GetImage() => Image == 0 ? null : DatabaseController.Current.Connection.Find<Image>(Image);

        public Definition GetDefinition() => Definition == 0 ? null : DatabaseController.Current.Connection.Find<Definition>(Definition);
    }
}
