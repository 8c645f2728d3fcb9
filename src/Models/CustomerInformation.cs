/*
 * Customer and contact details sent with a PushtoIntutive request; it carries a single address
 * line and one phone number.
 */
using System.ComponentModel.DataAnnotations;

namespace Jalredex.TicketingSystem.API.Models
{
    public class CustomerInformation
    {
        /// <summary>
        /// The CustomerContactID of the contact pushed.
        /// </summary>
        public int CustomerInformationID { get; set; }
        /// <summary>
        /// This is the only required field. Together with the [Required] on
        /// PushtoIntutive.CustomerInformation, a request without a company name fails model
        /// validation.
        /// </summary>
        [Required]
        public string CompanyName { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactLastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PhoneExt { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zip { get; set; }
    }
}
