using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database.Models
{
    /// <summary>
    /// Two words met one after the other, and how often.
    /// </summary>
    [Table("pairs")]
    public class Pair
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("language")]
        public int Language { get; set; }

        [Column("first_word")]
        public int FirstWord { get; set; }

        [Column("second_word")]
        public int SecondWord { get; set; }

        [Column("occurrence")]
        public int Occurrence { get; set; }

        public Word GetNextWord() => DatabaseController.Current.Connection.Find<Word>(SecondWord);
    }
}
