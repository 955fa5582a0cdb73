using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database.Models
{
    [Table("definitions")]
    public class Definition
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("text")]
        public string Text { get; set; }

        [Column("source")]
        public int Source { get; set; }
    }
}
