namespace Jalredex.TicketingSystem.API.Models
{
    /// <summary>
    /// One answer of a survey, with its question id and question text.
    /// </summary>
    public class SurveyAnswerDto
    {
        public int SurveyAnswerID { get; set; }
        public int SurveyID { get; set; }
        public int QuestionID { get; set; }
        public string Question { get; set; }
        public string Answer { get; set; }
    }
}
