/*
 * State lookup row with its country. It is filled from a left join, so CountryName is null when
 * the country is missing.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class StateDto
    {
        public int StateID { get; set; }
        public string StateName { get; set; }
        public string StateCode { get; set; }
        public int CountryID { get; set; }
        public string CountryName { get; set; }
    }
}
