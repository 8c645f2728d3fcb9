/*
 * Posts mails to the notification endpoint and checks its answer, the history rows and the SMTP
 * log. Send always lists two attachments, and a test may create only report.txt in the ticket's
 * upload folder. History reads the rows for a tagged subject, newest first. The history rows are
 * written after the response returns, so tests poll for them with Eventually.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalredex.TicketingSystem.API.Tests
{
    [Collection("Api")]
    public class NotificationTests
    {
        private readonly ApiFixture _api;

        public NotificationTests(ApiFixture api)
        {
            _api = api;
        }

        private (HttpStatusCode Status, JToken Body) Send(string subject, string emailType, string token)
        {
            return _api.Send(HttpMethod.Post, "api/Notifications", token, new
            {
                ToAddress = "customer@example.test",
                FromAddress = "support@jalredex.local",
                Subject = subject + _api.Tag,
                Body = "Hello",
                Attachments = new[] { "report.txt", "missing.txt" },
                TicketNum = "N" + _api.Tag,
                EmailType = emailType
            });
        }

        private JToken History(string subject)
        {
            return _api.Get("odata/EmailHistories?$filter=Subject eq '" + subject + _api.Tag + "'&$orderby=ID desc", _api.User).Body["value"];
        }

        [Fact]
        public void AMailIsSentAndKeptInTheHistory()
        {
            // Attachments are looked up in a folder named after the ticket number, so only the
            // file created here can be attached.
            var folder = Path.Combine(ApiFixture.Root, "src", "Uploads", "Docs", "N" + _api.Tag);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "report.txt"), "report");
            Assert.Equal("Message sent", (string)Send("sent", "Other", _api.Admin).Body);
            Assert.True(ApiFixture.Eventually(() => History("sent").Any()));
            var row = History("sent").Single();
            // The row keeps the sender from the admin token and both attachment names though only
            // one was mailed; the email type "Other" is stored empty.
            Assert.Equal("alice@jalredex.local|customer@example.test|report.txt,missing.txt|",
                string.Join("|", new[] { "UserName", "ToAddress", "Attachments", "EmailType" }.Select(f => (string)row[f])));
            var mail = ApiFixture.ReadLog("smtp.log");
            Assert.Contains("Subject: sent" + _api.Tag, mail);
            Assert.Contains("filename=report.txt", mail);
            Assert.DoesNotContain("filename=missing.txt", mail);
        }

        [Fact]
        public void OnlyTroubleshootingAlertsKeepTheirEmailType()
        {
            // TroubleshootingAlert is stored as sent, unlike Other in the first test.
            Send("alert", "TroubleshootingAlert", _api.User);
            Assert.True(ApiFixture.Eventually(() => History("alert").Any()));
            Assert.Equal("TroubleshootingAlert", (string)History("alert").Single()["EmailType"]);
        }

        [Fact]
        public void AMailThatCannotBeSentIsReportedAsAnError()
        {
            // An empty recipient makes sending fail, which is reported as 500.
            Assert.Equal(HttpStatusCode.InternalServerError, _api.Send(HttpMethod.Post, "api/Notifications", _api.User, new { ToAddress = "", Subject = "unsent" }).Status);
        }

        [Fact]
        public void WithoutATokenNothingIsSent()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, Send("anonymous", "Other", null).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, _api.Get("odata/EmailHistories", null).Status);
            // Waiting for a later authorized mail gives the refused one time to show up, had it
            // been processed.
            Send("after", "Other", _api.User);
            Assert.True(ApiFixture.Eventually(() => History("after").Any()));
            Assert.Empty(History("anonymous"));
            Assert.DoesNotContain("Subject: anonymous" + _api.Tag, ApiFixture.ReadLog("smtp.log"));
        }
    }
}
