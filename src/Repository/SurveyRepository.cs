/*
 * Serves the survey questions, finds a survey from its link, and saves one submission of answers
 * in a transaction that locks the survey row, so two concurrent submissions cannot both complete
 * it. Answers read back are joined to their question text and ordered like the questions.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    public class SurveyRepository : ISurveyRepository
    {
        private readonly Ralteto_DatabaseEntities _db = new Ralteto_DatabaseEntities();

        public IEnumerable<SurveyQuestionDto> GetSurveyQuestions()
        {
            return _db.Connection.Query<SurveyQuestionDto>("SELECT QuestionID, Question, SortOrder FROM SurveyQuestion ORDER BY SortOrder, QuestionID").ToList();
        }

        /// <summary>
        /// The survey of the link, or null for an unknown link.
        /// </summary>
        public SurveyDto IsValidSurvey(string surveyLink)
        {
            return _db.Connection.QuerySingleOrDefault<SurveyDto>("SELECT * FROM Survey WHERE SurveyLink = @surveyLink", new { surveyLink });
        }

        /// <summary>
        /// Stores the answers and completes their survey, unless it is already completed.
        /// </summary>
        public string Save(List<SurveyAnswerDto> surveyAnswers)
        {
            // First throws on an empty list; each answer is inserted with its own SurveyID, but
            // only the first answer's survey is checked and completed.
            var surveyId = surveyAnswers.First().SurveyID;
            // BeginTransaction needs an open connection, so it is opened here and closed in
            // finally on every path, early returns included.
            _db.Connection.Open();
            try
            {
                using (var transaction = _db.Connection.BeginTransaction())
                {
                    // FOR UPDATE holds the row until the transaction ends, so a concurrent save of
                    // the same survey waits and then reads true; null means there is no row or
                    // IsCompleted is null.
                    var completed = _db.Connection.ExecuteScalar<bool?>("SELECT IsCompleted FROM Survey WHERE SurveyID = @surveyId FOR UPDATE", new { surveyId }, transaction);
                    // Returning here disposes the transaction without a commit, so nothing is
                    // written.
                    if (completed != false)
                    {
                        return completed == null ? "Survey not found" : "Survey already completed";
                    }
                    _db.Connection.Execute("INSERT INTO SurveyAnswer (SurveyID, QuestionID, Answer) VALUES (@SurveyID, @QuestionID, @Answer)", surveyAnswers, transaction);
                    _db.Connection.Execute("UPDATE Survey SET IsCompleted = true, CompletedDate = now() AT TIME ZONE 'UTC' WHERE SurveyID = @surveyId", new { surveyId }, transaction);
                    transaction.Commit();
                    return "Survey completed successfully";
                }
            }
            finally
            {
                _db.Connection.Close();
            }
        }

        public List<SurveyAnswerDto> GetSurveyAnswer(int surveyId)
        {
            return _db.Connection.Query<SurveyAnswerDto>(
                @"SELECT a.SurveyAnswerID, a.SurveyID, a.QuestionID, q.Question, a.Answer
                  FROM SurveyAnswer a JOIN SurveyQuestion q ON q.QuestionID = a.QuestionID
                  WHERE a.SurveyID = @surveyId ORDER BY q.SortOrder, q.QuestionID",
                new { surveyId }).ToList();
        }
    }
}
