/*
 * Holds the name of a single tab.
 */
namespace AlnoVik.MvvM.Models
{
    public class WorkOrderTabItem
    {
        public string TabName { get; set; }
    }
}
