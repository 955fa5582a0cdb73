using SQLite;

namespace Jalmebex.PhonoWriter.Core.Database.Models
{
    /// <summary>
    /// A word's picture: a shipped file in IMAGES_PATH, or a custom one in IMAGES_CUSTOM_PATH when IsUpdated.
    /// </summary>
    [Table("images")]
    public class Image
    {
        [PrimaryKey, AutoIncrement, Column("id")]
        public int Id { get; set; }

        [Column("file_name")]
        public string FileName { get; set; }

        [Column("is_updated")]
        public bool IsUpdated { get; set; }
    }
}
