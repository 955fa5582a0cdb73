using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database.Models
{
    /// <summary>
    /// Another spelling (abbreviation, frequent mistake) that stands for a word.
    /// </summary>
    [Table("alternatives")]
    public class Alternative
    {
        public Alternative()
        {
        }

        public Alternative(Word word, string text)
        {
            Word = word.Id;
            Language = word.Language;
            Text = text;
        }

        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("word")]
        public int Word { get; set; }

        [Column("language")]
        public int Language { get; set; }

        [Column("text")]
        public string Text { get; set; }
    }
}
