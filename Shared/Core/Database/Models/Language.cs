using System.Collections.Generic;
using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database.Models
{
    /// <summary>
    /// A dictionary: its words and alternatives are kept in memory and in sync with the database.
    /// </summary>
    [Table("languages")]
    public class Language
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("iso")]
        public string Iso { get; set; }

        [Column("label")]
        public string Label { get; set; }

        [Ignore]
        public List<Word> Words { get; set; } = new List<Word>();

        [Ignore]
        public List<Alternative> Alternatives { get; set; } = new List<Alternative>();

        private static SQLiteConnection Connection => DatabaseController.Current.Connection;

        /// <summary>
        /// Adds the word, or returns the existing word with the same text.
        /// </summary>
        public Word Create(Word word)
        {
            Word existing = Words.Find(w => w.Text == word.Text);
            if (existing != null)
            {
                return existing;
            }
            Connection.Insert(word);
            Words.Add(word);
            return word;
        }

        public Alternative Create(Alternative alternative)
        {
            Connection.Insert(alternative);
            Alternatives.Add(alternative);
            return alternative;
        }

        public void Update(Word word) => Connection.Update(word);

        public void Update(Alternative alternative) => Connection.Update(alternative);

        /// <summary>
        /// Removes the word with its alternatives and pairs.
        /// </summary>
        public void Delete(Word word)
        {
            Connection.RunInTransaction(() =>
            {
                Connection.Execute("DELETE FROM alternatives WHERE word = ?", word.Id);
                Connection.Execute("DELETE FROM pairs WHERE first_word = ? OR second_word = ?", word.Id, word.Id);
                Connection.Delete(word);
            });
            Alternatives.RemoveAll(a => a.Word == word.Id);
            Words.RemoveAll(w => w.Id == word.Id);
        }

        public void Delete(Alternative alternative)
        {
            Connection.Delete(alternative);
            Alternatives.RemoveAll(a => a.Id == alternative.Id);
        }
    }
}
