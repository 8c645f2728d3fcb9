/*
 * Sales order summary: the order id as a string, the customer, order date, status and a nullable
 * total.
 */
using System;

namespace Jalredex.TicketingSystem.API.Models
{
    public class SalesOrderDto
    {
        public string SalesOrderID { get; set; }
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public DateTime? OrderDate { get; set; }
        public string Status { get; set; }
        public decimal? TotalAmount { get; set; }
    }
}
