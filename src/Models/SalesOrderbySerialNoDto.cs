/*
 * Sales order line found by serial number: order, customer, date and status, plus the item's
 * serial number, model number and description.
 */
using System;

namespace Jalredex.TicketingSystem.API.Models
{
    public class SalesOrderbySerialNoDto
    {
        public string SalesOrderID { get; set; }
        public int CustomerID { get; set; }
        public string CustomerName { get; set; }
        public DateTime? OrderDate { get; set; }
        public string Status { get; set; }
        public string SerialNo { get; set; }
        public string ModelNo { get; set; }
        public string ItemDescription { get; set; }
    }
}
