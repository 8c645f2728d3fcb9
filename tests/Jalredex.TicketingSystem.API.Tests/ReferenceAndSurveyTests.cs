/*
 * Covers the lookup lists and the customer survey endpoints. Rows go straight into the database
 * with Tag in their names, so each test picks out its own rows among older ones. The survey
 * actions answer without a token; stored answers and the lookup lists are read with the user
 * token.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    [Collection("Api")]
    public class ReferenceAndSurveyTests
    {
        private readonly ApiFixture _api;

        public ReferenceAndSurveyTests(ApiFixture api)
        {
            _api = api;
        }

        private int AddSurvey(string link)
        {
            // Surveys point at TK-1, which the fixture inserts.
            return _api.Scalar<int>("INSERT INTO Survey (TicketNumber, SurveyLink) VALUES ('TK-1', @p0) RETURNING SurveyID", link);
        }

        private int AddQuestion(string question, int order)
        {
            return _api.Scalar<int>("INSERT INTO SurveyQuestion (Question, SortOrder) VALUES (@p0, @p1) RETURNING QuestionID", question + _api.Tag, order);
        }

        [Fact]
        public void CountriesAndStatesAreListed()
        {
            // The state refers to the new country, so the states list must carry that country's
            // name.
            var country = _api.Scalar<int>("INSERT INTO Country (CountryName, CountryCode) VALUES (@p0, 'XX') RETURNING CountryID", "Land" + _api.Tag);
            _api.Sql("INSERT INTO State (StateName, StateCode, CountryID) VALUES (@p0, 'XS', @p1)", "Shire" + _api.Tag, country);
            Assert.Contains("Land" + _api.Tag, _api.Get("api/Countries", _api.User).Body.Select(c => (string)c["CountryName"]));
            var state = _api.Get("api/States", _api.User).Body.Single(s => (string)s["StateName"] == "Shire" + _api.Tag);
            Assert.Equal("Land" + _api.Tag, (string)state["CountryName"]);
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("api/States", null).Status);
        }

        [Fact]
        public void ModelsAreListed()
        {
            _api.Sql("INSERT INTO ProductModel (ModelName, Description) VALUES (@p0, 'Widget')", "M" + _api.Tag);
            Assert.Contains("M" + _api.Tag, _api.Get("api/Model", _api.User).Body.Select(m => (string)m["ModelName"]));
        }

        [Fact]
        public void QuestionsAreListedInTheirOrder()
        {
            // Inserted in reverse order, so the expected order can come only from SortOrder.
            AddQuestion("later", 900002);
            AddQuestion("sooner", 900001);
            var questions = _api.Get("api/CustomerSurvey/SurveyQuestions", null).Body.Select(q => (string)q["Question"]).Where(q => q == "sooner" + _api.Tag || q == "later" + _api.Tag);
            Assert.Equal(new[] { "sooner" + _api.Tag, "later" + _api.Tag }, questions);
        }

        [Fact]
        public void ASurveyIsFoundByItsLinkAsSent()
        {
            // The link holds '+', '/' and '=', characters that have a meaning of their own in a
            // query string.
            var link = "ab+" + _api.Tag + "/cd==";
            var id = AddSurvey(link);
            var survey = _api.Get("api/CustomerSurvey/IsValidSurvey?surveyLink=" + Uri.EscapeDataString(link), null).Body;
            Assert.Equal(id, (int)survey["SurveyID"]);
            Assert.False((bool)survey["IsCompleted"]);
            // The same link sent unescaped still finds the survey.
            Assert.Equal(id, (int)_api.Get("api/CustomerSurvey/IsValidSurvey?surveyLink=" + link, null).Body["SurveyID"]);
            Assert.Equal(JTokenType.Null, _api.Get("api/CustomerSurvey/IsValidSurvey?surveyLink=unknown" + _api.Tag, null).Body.Type);
            // An unknown or empty link answers with JSON null.
            Assert.Equal(JTokenType.Null, _api.Get("api/CustomerSurvey/IsValidSurvey?surveyLink=", null).Body.Type);
        }

        [Fact]
        public void ASurveyIsCompletedOnceAndItsAnswersRead()
        {
            var id = AddSurvey("done" + _api.Tag);
            var question = AddQuestion("how", 900003);
            var answers = new[] { new { SurveyID = id, QuestionID = question, Answer = "Good" } };
            // Completing needs no token; a second call for the same survey gets a different
            // message.
            Assert.Equal("Survey completed successfully", (string)_api.Send(HttpMethod.Post, "api/CustomerSurvey/CompleteSurvey", null, answers).Body);
            Assert.Equal("Survey already completed", (string)_api.Send(HttpMethod.Post, "api/CustomerSurvey/CompleteSurvey", null, answers).Body);
            Assert.True((bool)_api.Get("api/CustomerSurvey/IsValidSurvey?surveyLink=done" + _api.Tag, null).Body["IsCompleted"]);
            var stored = _api.Get("api/CustomerSurvey/SurveyAnswers?surveyId=" + id, _api.User).Body;
            // Each stored answer comes back with its question text.
            Assert.Equal("how" + _api.Tag + "=Good", string.Join(",", stored.Select(a => (string)a["Question"] + "=" + (string)a["Answer"])));
        }
    }
}
