namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// This class is used as the response model for the end-point
    /// /Maintenance/GetLanguagesAction
    /// </summary>
    public class LanguageDictionary
    {
        public int ID { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Pickers show this text, so a null Name yields a blank entry.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
