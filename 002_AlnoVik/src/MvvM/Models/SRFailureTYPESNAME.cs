using SQLite;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Failure type picker entry; the string id is the SQLite primary key, so a duplicate id
    /// replaces or collides with the existing row.
    /// </summary>
    public class SRFailureTYPESNAME
    {
        /// <summary>
        /// Id of entity
        /// </summary>
        /// <value></value>
        [PrimaryKey]
        public string SR_Failure_TYPES_ID { get; set; }

        /// <summary>
        /// Name of entity
        /// </summary>
        /// <value></value>
        public string SR_Failure_TYPES_NAME { get; set; }

        /// <summary>
        /// Lets the cached list be filtered to one country.
        /// </summary>
        public int Country_Id { get; set; }

        /// <summary>
        /// Pickers render this name.
        /// </summary>
        public override string ToString()
        {
            return SR_Failure_TYPES_NAME;
        }

    }
}
