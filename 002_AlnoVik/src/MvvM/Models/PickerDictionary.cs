/*
 * One picker choice: an ID, a display Name returned by ToString, and an untranslated name.
 */
namespace AlnoVik.MvvM.Models
{
    public class PickerDictionary
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string NameWithoutTranslation { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}
