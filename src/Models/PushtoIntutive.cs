using System.ComponentModel.DataAnnotations;

namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// A customer contact to add as a customer of the Intuitive ERP.
    /// </summary>
    public class PushtoIntutive
    {
        [Required]
        public CustomerInformation CustomerInformation { get; set; }
        [Required]
        public int? CustomerTypeID { get; set; }
        [Required]
        public int? PaymentTermID { get; set; }
    }
}
