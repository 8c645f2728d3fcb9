/*
 * Login reply: whether authentication succeeded, the issued token and any error message.
 */
namespace Jalredex.TicketingSystem.API.Models
{
    public class LoginResult
    {
        public bool Authenticated { get; set; }
        public string token { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
