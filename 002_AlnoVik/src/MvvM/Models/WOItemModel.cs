using SQLite;

namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Work order line item cached in SQLite under a local auto key; PWO_Id links it to its work
    /// order.
    /// </summary>
    public class WOItemModel
    {
        /// <summary>
        /// Local identifier of the WOItem entity.
        /// </summary>
        /// <value></value>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// /api/workorders/Id
        /// </summary>
        public int PWO_Id { get; set; }

        /// <summary>
        /// /api/workorders/PWO_Ref
        /// </summary>
        public string PWO_Ref { get; set; }

        /// <summary>
        /// /api/workorders/Site_Code
        /// </summary>
        public string Site_Code { get; set; }

        /// <summary>
        /// /api/workorders/Site_Name
        /// </summary>
        public string Site_Name { get; set; }

        /// <summary>
        /// /api/workorders/Sup_CN
        /// </summary>
        public string Sup_CN { get; set; }

        /// <summary>
        /// /api/workorders/SUP_PN
        /// </summary>
        public string Sup_PN { get; set; }

        /// <summary>
        /// /api/workorders/Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// /api/workorders/QTY
        /// </summary>
        public double QTY { get; set; }

        /// <summary>
        /// /api/workorders/Price
        /// </summary>
        public double Price { get; set; }

        /// <summary>
        /// /api/workorders/Total_Price
        /// </summary>
        public double Total_Price { get; set; }

        /// <summary>
        /// /api/workorders/SupplierNote
        /// </summary>
        public string SupplierNote { get; set; }

        /// <summary>
        /// /api/workorders/IsAdditional
        /// </summary>
        public string IsAdditional { get; set; }

        // Filled by OfflineDBDataManager.SaveWorkOrderItems.
        public int ItemMaster_Id { get; set; }
        public int WO_ISP_Id { get; set; }
        [Ignore]
        public ItemCategory Category { get; set; }
        [Ignore]
        public WOItemLink Master { get; set; }
        [Ignore]
        public WOItemLink ISR { get; set; }
        [Ignore]
        public WOItemLink ISP { get; set; }
        public string ItemStatus { get; set; }
    }
}
