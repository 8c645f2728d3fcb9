namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// Sign-in request body: an e-mail address and a password.
    /// </summary>
    public class UserDto
    {
        public string email { get; set; }
        public string password { get; set; }
    }
}
