using SQLite;

namespace ElvaRa.Helpers
{
    /// <summary>
    /// Base of every stored model: an Id of 0 means not saved yet, and the database assigns the
    /// next one on insert.
    /// </summary>
    public class BaseItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id
        { get; set; }
    }
}
