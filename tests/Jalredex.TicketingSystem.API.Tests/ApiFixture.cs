using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalredex.TicketingSystem.API.Tests
{
    /// <summary>
    /// Marker for xUnit: each class marked [Collection("Api")] receives the same ApiFixture
    /// instance.
    /// </summary>
    [CollectionDefinition("Api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }

    /// <summary>
    /// The API that start.sh serves, its databases and the tickets that the tests count, inserted
    /// before any test calls the dashboard (which caches the ticket list).
    /// </summary>
    public class ApiFixture
    {
        /// <summary>
        /// Directory holding start.sh; the run logs and upload folders used by the tests are
        /// located relative to it.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Captured once, so ticket dates and the localDateTime the dashboard tests send share one
        /// reference instant.
        /// </summary>
        public readonly DateTime Now = DateTime.UtcNow;
        /// <summary>
        /// First eight hex digits of a new GUID (format "N" has no hyphens), appended to test data
        /// so this run's rows stand apart from older ones.
        /// </summary>
        public readonly string Tag = Guid.NewGuid().ToString("N").Substring(0, 8);
        public readonly string Admin;
        public readonly string User;
        /// <summary>
        /// Indexed by ticket number: the constructor fills slots 1 to 6 with the keys of TK-1 to
        /// TK-6, and slot 0 stays 0.
        /// </summary>
        public readonly int[] TicketIds = new int[7];
        private readonly HttpClient _client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        public ApiFixture()
        {
            // Tests choose between these tokens to decide whose tickets and rights apply: Admin
            // holds the admin account's token, and User holds the token of an account without that
            // role.
            Admin = SignIn("alice@jalredex.local", "alice-pass");
            User = SignIn("bob@jalredex.local", "bob-pass");
            // Removes all tickets and their related rows, so dashboard counts depend only on the
            // six tickets inserted below.
            Sql("DELETE FROM TicketComments; DELETE FROM ActivityLog; DELETE FROM TicketAttachment; DELETE FROM TicketHeader");
            // number, status, priority, owner, followings, type, mode, created and due (days from now)
            var tickets = new object[,]
            {
                { 1, 2, 1, "bob@jalredex.local", "alice@jalredex.local", 1, 1, -1.0, 0.5 },
                { 2, 2, 3, "bob@jalredex.local", "", 1, 2, -2.0, -2.0 },
                { 3, 2, 4, "alice@jalredex.local", "bob@jalredex.local", 2, 3, -20.0, -15.0 },
                { 4, 4, 2, "bob@jalredex.local", "", 3, 1, -1.0, null },
                { 5, 2, 2, "bob@jalredex.local", "", 4, 4, 0.0, 2.0 },
                { 6, 2, 1, "alice@jalredex.local", "", 2, 2, -1.0, 6.0 },
            };
            for (var i = 0; i < tickets.GetLength(0); i++)
            {
                // Each row binds to @p0..@p9 in order, and RETURNING hands back the generated key.
                // The day offsets are unboxed with (double), which is why the table writes them as
                // -1.0 or 0.0 rather than integer literals. A null due offset, as for TK-4, is
                // stored as NULL. Example: row 2 is created and due two days before Now, so TK-2
                // is overdue.
                TicketIds[i + 1] = Scalar<int>(
                    "INSERT INTO TicketHeader (TicketNumber, Subject, StatusID, PriorityID, Owner, Followings, TicketTypeID, ContactModeID, CreatedDate, DueDate) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9) RETURNING TicketHeaderId",
                    "TK-" + tickets[i, 0], "Subject " + tickets[i, 0], tickets[i, 1], tickets[i, 2], tickets[i, 3], tickets[i, 4], tickets[i, 5], tickets[i, 6],
                    Now.AddDays((double)tickets[i, 7]), tickets[i, 8] == null ? null : (object)Now.AddDays((double)tickets[i, 8]));
            }
        }

        public string SignIn(string email, string password)
        {
            return (string)Send(HttpMethod.Post, "api/Token/Authenticate", null, new { email, password }).Body["token"];
        }

        public (HttpStatusCode Status, JToken Body) Get(string path, string token)
        {
            return Send(HttpMethod.Get, path, token, null);
        }

        public (HttpStatusCode Status, JToken Body) Send(HttpMethod method, string path, string token, object body)
        {
            var request = new HttpRequestMessage(method, path);
            if (token != null)
            {
                request.Headers.Add("Authorization", "Bearer " + token);
            }
            // Send attaches a body to each request it makes, GET included; with no body object,
            // that body is an empty string.
            request.Content = new StringContent(body == null ? "" : JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = _client.SendAsync(request).Result;
            var text = response.Content.ReadAsStringAsync().Result;
            // DateParseHandling.None keeps dates as the exact strings the server sent, so tests
            // can compare them as text. An empty response yields a null Body rather than a JToken.
            return (response.StatusCode, text.Length == 0 ? null : JsonConvert.DeserializeObject<JToken>(text, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None }));
        }

        public HttpResponseMessage Raw(HttpRequestMessage request)
        {
            // For tests that need headers or non-JSON content, the response is returned unparsed.
            return _client.SendAsync(request).Result;
        }

        public int Sql(string sql, params object[] values)
        {
            return Run("Ralteto_Database", sql, values, command => command.ExecuteNonQuery());
        }

        public T Scalar<T>(string sql, params object[] values)
        {
            return Run("Ralteto_Database", sql, values, command => (T)command.ExecuteScalar());
        }

        public T Erp<T>(string sql, params object[] values)
        {
            // ExecuteScalar gives null when a statement yields no row, as a DELETE does. Erp turns
            // that into default(T) instead of failing the cast, which lets Erp<object> run plain
            // statements.
            return Run("Intuitive", sql, values, command => { var value = command.ExecuteScalar(); return value == null ? default(T) : (T)value; });
        }

        public static string ReadLog(string name)
        {
            // FileShare.ReadWrite lets the log be read while the server still has it open for
            // writing.
            using (var stream = new FileStream(Path.Combine(Root, "run", name), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>
        /// Waits up to ten seconds for a condition that the server meets in the background.
        /// </summary>
        public static bool Eventually(Func<bool> condition)
        {
            // Stops waiting as soon as the condition holds. After the 50th pause, the final call
            // decides, so a condition met during the last wait still counts.
            for (var i = 0; i < 50 && !condition(); i++)
            {
                Thread.Sleep(200);
            }
            return condition();
        }

        private static T Run<T>(string database, string sql, object[] values, Func<NpgsqlCommand, T> execute)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=ticketing;Password=ticketing;Database=" + database))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                for (var i = 0; i < values.Length; i++)
                {
                    // Value i becomes parameter p{i}, matching @p0, @p1 in the SQL; null is sent
                    // as DBNull.Value, which is SQL NULL.
                    command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
                }
                return execute(command);
            }
        }

        private static string FindRoot()
        {
            var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Starts at the folder of the test binaries and climbs one parent at a time until a
            // folder contains start.sh.
            while (!File.Exists(Path.Combine(directory.FullName, "start.sh")))
            {
                directory = directory.Parent;
            }
            return directory.FullName;
        }
    }
}
