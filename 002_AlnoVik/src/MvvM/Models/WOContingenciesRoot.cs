/*
 * Groups the contingencies returned for one work order, keyed by a PWO_ID held as a string rather
 * than the integer ContingencyModel uses.
 */
using System.Collections.Generic;

namespace AlnoVik.MvvM.Models
{
    public class WOContingenciesRoot
    {
        /// <summary>
        /// /api/contingencies/PWO_ID
        /// </summary>
        public string PWO_ID { get; set; }

        /// <summary>
        /// /api/contingencies/Contingencies
        /// </summary>
        public List<ContingencyModel> Contingencies { get; set; }
    }
}
