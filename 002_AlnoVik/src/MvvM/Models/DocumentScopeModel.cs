/*
 * SQLite row tying a scope label and count text to a PWO_ID.
 */
using SQLite;

namespace AlnoVik.MvvM.Models
{
    public class DocumentScopeModel
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int PWO_ID { get; set; }

        public string Scope { get; set; }

        public string Count { get; set; }
    }
}
