using SQLite;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Project service row cached per work order; local auto key, so the same service can be stored
    /// once per work order.
    /// </summary>
    public class ProjectServiceModel
    {
        /// <summary>
        /// Local identifier of the entity.
        /// </summary>
        /// <value></value>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public int PROJECT_SERVICES_ID { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public string PROJECT_SERVICES_REF { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public string SERVICE_NAME { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public string Site_Code { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public string Site_Name { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public string WO_Ref { get; set; }

        /// <summary>
        /// /ProjectService
        /// </summary>
        public int PWO_Id { get; set; }

    }
}
