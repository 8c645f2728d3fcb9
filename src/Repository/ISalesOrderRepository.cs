/*
 * Contract for looking up sales order details by order id or by item serial number.
 */
using Jalredex.TicketingSystem.API.Models;

namespace Jalredex.TicketingSystem.API.Repository
{
    public interface ISalesOrderRepository
    {
        SalesOrderDto GetSaleOrderInfo(string salesOrderId);
        SalesOrderbySerialNoDto GetOrderInfobySerialNo(string serialNo);
    }
}
