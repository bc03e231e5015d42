namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// The catalogue entry of a work-order item.
    /// </summary>
    public class ItemMasterModel
    {
        public int ItemMaster_Id { get; set; }
        public int Category_Id { get; set; }
    }

    public class ItemCategory
    {
        public int Category_Id { get; set; }
    }

    /// <summary>
    /// Links a work-order item to its catalogue entry, category and service parts.
    /// </summary>
    public class WOItemLink
    {
        public int PWO_Id { get; set; }
        public int Category_Id { get; set; }
        public int WO_ISP_Id { get; set; }
        public int ItemMaster_Id { get; set; }
    }
}
