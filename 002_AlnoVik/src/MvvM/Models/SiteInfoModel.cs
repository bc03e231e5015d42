using SQLite;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Site details for a work order cached in SQLite; the local ID is separate from the server
    /// Site_ID.
    /// </summary>
    public class SiteInfoModel
    {
        /// <summary>
        /// Local identifier of the entity.
        /// </summary>
        /// <value></value>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// /api/workorders/Site_ID
        /// </summary>
        public int? Site_ID { get; set; }

        /// <summary>
        /// /api/workorders/Site_Name
        /// </summary>
        public string Site_Name { get; set; }

        /// <summary>
        /// /api/workorders/Site_code
        /// </summary>
        public string Site_Code { get; set; }

        /// <summary>
        /// /api/workorders/Site_Address
        /// </summary>
        public string Site_Address { get; set; }

        /// <summary>
        /// /api/workorders/Country_Name
        /// </summary>
        public string Country_Name { get; set; }

        /// <summary>
        /// /api/workorders/Zone
        /// </summary>
        public string Zone { get; set; }

        /// <summary>
        /// /api/workorders/Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// /api/workorders/Site_Contact
        /// </summary>
        public string Site_Contact { get; set; }

        /// <summary>
        /// /api/workorders/Customer
        /// </summary>
        public string Customer { get; set; }

        /// <summary>
        /// /api/workorders/Longitude
        /// </summary>
        public string Longitude { get; set; }

        /// <summary>
        /// /api/workorders/Latitude
        /// </summary>
        public string Latitude { get; set; }

        /// <summary>
        /// /api/workorders/Location
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// /api/workorders/City
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// /api/workorders/Zip_Code
        /// </summary>
        public string Zip_Code { get; set; }

    }
}
