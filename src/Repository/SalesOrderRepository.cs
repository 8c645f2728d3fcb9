/*
 * Reads one sales order from the Intuitive database context, either by order id or through an
 * order item's serial number, and joins in the customer name; each query returns null when no row
 * matches.
 */
using Dapper;
using Jalredex.TicketingSystem.API.Models;
using Jalredex.TicketingSystem.EntityModel;

namespace Jalredex.TicketingSystem.API.Repository
{
    /// <summary>
    /// Sales orders of the Intuitive ERP.
    /// </summary>
    public class SalesOrderRepository : ISalesOrderRepository
    {
        private readonly IntuitiveEntities _db = new IntuitiveEntities();

        public SalesOrderDto GetSaleOrderInfo(string salesOrderId)
        {
            // The LEFT JOIN keeps orders whose customer row is missing, leaving CustomerName null.
            return _db.Connection.QueryFirstOrDefault<SalesOrderDto>(
                @"SELECT o.SalesOrderID, o.CustomerID, c.CustomerName, o.OrderDate, o.Status, o.TotalAmount
                  FROM SalesOrder o LEFT JOIN Customer c ON c.CustomerID = o.CustomerID WHERE o.SalesOrderID = @salesOrderId",
                new { salesOrderId });
        }

        public SalesOrderbySerialNoDto GetOrderInfobySerialNo(string serialNo)
        {
            // If several items share the serial number, QueryFirstOrDefault takes the first row,
            // and without an ORDER BY which row that is can vary.
            return _db.Connection.QueryFirstOrDefault<SalesOrderbySerialNoDto>(
                @"SELECT o.SalesOrderID, o.CustomerID, c.CustomerName, o.OrderDate, o.Status, i.SerialNo, i.ModelNo, i.Description AS ItemDescription
                  FROM SalesOrderItem i JOIN SalesOrder o ON o.SalesOrderID = i.SalesOrderID
                  LEFT JOIN Customer c ON c.CustomerID = o.CustomerID WHERE i.SerialNo = @serialNo",
                new { serialNo });
        }
    }
}
