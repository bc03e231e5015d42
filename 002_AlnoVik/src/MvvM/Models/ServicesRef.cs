namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Single service reference used as a picker item.
    /// </summary>
    public class ServicesRef
    {

        /// <summary>
        /// Service reference of entity
        /// </summary>
        /// <value></value>
        public string Service_Ref { get; set; }

        public override string ToString()
        {
            return Service_Ref;
        }
    }
}
