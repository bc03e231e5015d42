/*
 * Forwards a country id to CountryService and returns the culture string it gives for that
 * country.
 */
using AlnoVik.SAL;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class CountryServiceManager
    {
        public static async Task<string> GetCountryCulture(string countryId)
        {
            return await CountryService.GetCountryCulture(countryId);
        }
    }
}
