using SQLite;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Service catalogue entry cached in SQLite, keyed by the server id.
    /// </summary>
    public class GetAllService
    {
        /// <summary>
        /// Id of entity
        /// </summary>
        /// <value></value>
        [PrimaryKey]
        public int Service_ID { get; set; }

        /// <summary>
        /// Name of entity
        /// </summary>
        /// <value></value>
        public string Service_Name { get; set; }

        public int Country_Id { get; set; }

        public string Service_Code { get; set; }

        /// <summary>
        /// Shows a long name cut to 30 characters; the stored name stays whole. Throws when
        /// Service_Name is null.
        /// </summary>
        public override string ToString()
        {
            if (Service_Name.Length > 30)
            {
                return Service_Name.Substring(0, 30) + "...";
            }
            return Service_Name;
        }

    }
}
