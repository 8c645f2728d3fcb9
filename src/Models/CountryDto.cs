/*
 * Country lookup row; GetAllCountries returns these ordered by name.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class CountryDto
    {
        public int CountryID { get; set; }
        public string CountryName { get; set; }
        public string CountryCode { get; set; }
    }
}
