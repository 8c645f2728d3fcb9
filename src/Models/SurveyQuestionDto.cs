namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// Survey question text and its position in the sort order.
    /// </summary>
    public class SurveyQuestionDto
    {
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public int SortOrder { get; set; }
    }
}
