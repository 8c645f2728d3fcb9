/*
 * Contract for survey questions, for finding a survey from its link, for saving answers with a
 * status message, and for reading a survey's answers.
 */
using System.Collections.Generic;
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface ISurveyRepository
    {
        IEnumerable<SurveyQuestionDto> GetSurveyQuestions();
        SurveyDto IsValidSurvey(string surveyLink);
        string Save(List<SurveyAnswerDto> surveyAnswers);
        List<SurveyAnswerDto> GetSurveyAnswer(int surveyId);
    }
}
