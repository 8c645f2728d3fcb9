namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// Two-state progress value: in progress or completed.
    /// </summary>
    public enum Status
    {
        InProgress,
        Completed
    }
}
