/*
 * Sets an order's state by id, with the email flag defaulting to true; returns a
 * PrestashopOrderHistory.
 */
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services;

public interface IPrestashopOrderStatusService
{
    Task<PrestashopOrderHistory> UpdateAsync(int orderId, int orderStateId, bool sendEmail = true, CancellationToken ct = default);
}
