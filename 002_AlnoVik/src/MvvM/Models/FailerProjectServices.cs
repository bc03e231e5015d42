using SQLite;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Project service that can be reported as failing; the server id is the primary key, so the
    /// same service cached for two work orders shares one row.
    /// </summary>
    public class FailerProjectServices
    {
        /// <summary>
        /// Id of entity
        /// </summary>
        /// <value></value>
        [PrimaryKey]
        public int Project_Services_ID { get; set; }

        /// <summary>
        /// Reference of entity
        /// </summary>
        /// <value></value>
        public string PROJECT_SERVICES_REF { get; set; }

        /// <summary>
        /// Service name of entity
        /// </summary>
        /// <value></value>
        public string Service_Name { get; set; }

        public int PWO_ID { get; set; }

        /// <summary>
        /// Pickers render the service name.
        /// </summary>
        public override string ToString()
        {
            return Service_Name;
        }

    }
}
