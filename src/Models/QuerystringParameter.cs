/*
 * Grid request: named filters (each a text or date option), one sort column and direction, and the
 * start and end rows.
 */
using System.Collections.Generic;

namespace Jalredex.TicketingSystem.API.Models
{
    public class QuerystringParameter
    {
        public Dictionary<string, IFilterOption> filterModel { get; set; }
        public SortOption sortModel { get; set; }
        public int startRow { get; set; }
        public int endRow { get; set; }
    }
}
