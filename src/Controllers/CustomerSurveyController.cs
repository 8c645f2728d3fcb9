using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.API.Repository;

namespace Jalredex.TicketingSystem.API.Controllers
{
    /// <summary>
    /// Customer Survey Controller for surve actions.
    /// </summary>
    [RoutePrefix("api/CustomerSurvey")]
    public class CustomerSurveyController : ApiController
    {
        /// <summary>
        /// Created with the controller, which Web API builds per request, so no repository instance
        /// is shared between requests.
        /// </summary>
        private readonly ISurveyRepository _surveyRepo = new SurveyRepository();
        /// <summary>
        /// Gets the survey questions.
        /// </summary>
        /// <returns>IEnumerable&lt;SurveyQuestionDto&gt;.</returns>
        [HttpGet]
        [Route("SurveyQuestions")]
        [AllowAnonymous]
        public IEnumerable<SurveyQuestionDto> GetSurveyQuestions()
        {
            return _surveyRepo.GetSurveyQuestions();
        }
        /// <summary>
        /// Determines whether [is valid survey] [the specified survey link].
        /// </summary>
        /// <param name="surveyLink">The survey link.</param>
        /// <returns>SurveyDto.</returns>
        [HttpGet]
        [Route("IsValidSurvey")]
        [AllowAnonymous]
        public SurveyDto IsValidSurvey(string surveyLink)
        {
            // A null or empty link returns null without calling the repository.
            if (!string.IsNullOrEmpty(surveyLink))
            {
                // URL decoding turns '+' into a space, so spaces are turned back into '+' before
                // lookup. Any literal space in the link also becomes '+'.
                surveyLink = HttpContext.Current.Server.UrlDecode(surveyLink);
                surveyLink = surveyLink.Replace(" ", "+");
                return _surveyRepo.IsValidSurvey(surveyLink);
            }
            return null;
        }
        /// <summary>
        /// Saves the specified survey answers.
        /// </summary>
        /// <param name="surveyAnswers">The survey answers.</param>
        /// <returns>System.String.</returns>
        [HttpPost]
        [Route("CompleteSurvey")]
        [AllowAnonymous]
        public string Save(List<SurveyAnswerDto> surveyAnswers)
        {
            // Anonymous endpoint: the answer list goes to the repository with no checks here.
            return _surveyRepo.Save(surveyAnswers);
        }
        /// <summary>
        /// Gets the survey answers.
        /// </summary>
        /// <param name="surveyId">The survey identifier.</param>
        /// <returns>List&lt;SurveyAnswerDto&gt;.</returns>
        [HttpGet]
        [Route("SurveyAnswers")]
        [JwtAuthentication]
        public List<SurveyAnswerDto> GetSurveyAnswers(int surveyId)
        {
            return _surveyRepo.GetSurveyAnswer(surveyId);
        }
    }
}
