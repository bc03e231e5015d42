namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Activity slip under a project service, used as a picker entry and not stored in SQLite.
    /// </summary>
    public class ActivityServices
    {
        /// <summary>
        /// Id of entity
        /// </summary>
        /// <value></value>
        public int Project_Services_Slip_ID { get; set; }

        /// <summary>
        /// Reference of entity
        /// </summary>
        /// <value></value>
        public string Project_Services_Slip_Ref { get; set; }

        /// <summary>
        /// Service Activity of entity
        /// </summary>
        /// <value></value>
        public string Activity { get; set; }

        /// <summary>
        /// ProjectServices ID
        /// </summary>
        /// <value></value>
        public int Project_Services_ID { get; set; }

        /// <summary>
        /// Work order the slip was loaded for.
        /// </summary>
        public int PWO_ID { get; set; }

        /// <summary>
        /// Pickers render the activity text.
        /// </summary>
        public override string ToString()
        {
            return Activity;
        }

    }
}
