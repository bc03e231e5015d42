/*
 * Represents a service choice whose ToString shows Service_Code, or "Choose Service" when the code
 * is null. That call also changes the object: it stores the placeholder in Service_Code, or cuts a
 * Service_Name longer than 30 characters to 30 plus "...".
 */
using AlnoVik.Resx;

namespace AlnoVik.MvvM.Models
{
    public class SelectService
    {
        /// <summary>
        /// Id of entity
        /// </summary>
        /// <value></value>
        public int Service_ID { get; set; }
        public string Service_Name { get; set; }
        public int Country_Id { get; set; }
        public string Service_Code { get; set; }

        public override string ToString()
        {
            if (Service_Code != null)
            {
                if (Service_Name.Length > 30)
                {
                    Service_Name = Service_Name.Substring(0, 30) + "...";
                }
            }
            else
            {
                Service_Code = "Choose Service";
            }

            return Service_Code;
        }

    }
}
