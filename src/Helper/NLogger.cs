/*
 * Web API trace writer that forwards each trace to NLog, prefixed with the user name given at
 * construction. Each call builds a TraceRecord, lets the caller's action fill it in, then logs one
 * message with the record's exception attached.
 */
using System;
using System.Net.Http;
using System.Web.Http.Tracing;
using NLog;

namespace Jalredex.TicketingSystem.API.Helper
{
    /// <summary>
    /// Trace writer that writes the Web API traces of the signed-in user through NLog.
    /// </summary>
    public class NLogger : ITraceWriter
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly string _userName;

        public NLogger(string userName)
        {
            _userName = userName;
        }

        public void Trace(HttpRequestMessage request, string category, TraceLevel level, Action<TraceRecord> traceAction)
        {
            // Off must return here, because its ordinal 0 would otherwise map to NLog's Trace
            // level.
            if (level == TraceLevel.Off)
            {
                return;
            }

            var record = new TraceRecord(request, category, level);
            traceAction(record);
            // The layout is "User : name", a newline, the category, a newline, then the message,
            // the HTTP method and the URI. A null request leaves the last two blank.
            var message = string.Format("User : {0}{1}{2}{1}{3} {4} {5}", _userName, Environment.NewLine, record.Category, record.Message, request?.Method, request?.RequestUri);
            // Web API TraceLevel Debug through Fatal have ordinals 1 to 5, the same as NLog's
            // Debug through Fatal, so the cast maps them one to one.
            _logger.Log(LogLevel.FromOrdinal((int)level), record.Exception, message);
        }
    }
}
