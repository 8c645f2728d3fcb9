/*
 * Looks up sales order details by sales order ID or by serial number, for JWT-authenticated
 * callers only. Both actions pass the query value straight to a repository the controller creates
 * itself, and they return its result unchanged.
 */
using System.Web.Http;
using Jalredex.TicketingSystem.API.Filters;
using Jalredex.TicketingSystem.API.Repository;
using Jalredex.TicketingSystem.API.Models;
using System.Data.Entity.Validation;
using NLog;

namespace Jalredex.TicketingSystem.API.Controllers
{
   [JwtAuthentication]
   public class SalesOrderController : ApiController
    {
        private readonly ISalesOrderRepository _salesRepo = new SalesOrderRepository();

        [HttpGet, ActionName("SalesOrder")]
        public SalesOrderDto SalesOrderInfo(string salesOrderId)
        {
            return _salesRepo.GetSaleOrderInfo(salesOrderId);
        }

        [ActionName("SalesOrderInfobySerialNo"), HttpGet]
        public SalesOrderbySerialNoDto OrderInfobySerialNo(string serialNo)
        {
            return _salesRepo.GetOrderInfobySerialNo(serialNo);
        }
    }
}
