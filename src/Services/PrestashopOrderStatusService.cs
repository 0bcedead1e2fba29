/*
 * Changes an order's state by creating an order_histories record. It first reads the order's
 * current state and returns null without writing anything when the order is already in the target
 * state. Otherwise it returns the created history entry, optionally asking the shop to email the
 * customer.
 */
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services;

public class PrestashopOrderStatusService : IPrestashopOrderStatusService
{
    private readonly IPrestashopWebservice _prestashopWebservice;

    public PrestashopOrderStatusService(IPrestashopWebservice prestashopWebservice)
    {
        _prestashopWebservice = prestashopWebservice;
    }

    public async Task<PrestashopOrderHistory?> UpdateAsync(int orderId, int orderStateId, bool sendEmail = true,
        CancellationToken ct = default)
    {
        // Both ids are checked before any request is made.
        if (orderId <= 0 || orderStateId <= 0)
        {
            throw new ArgumentException("Order id and order state id must be greater than zero.");
        }

        // Only id and current_state are requested, which is all the comparison below needs.
        PrestashopOrder order = await _prestashopWebservice.GetAsync<PrestashopOrder>(
            orderId, new PrestashopQuery().Fields("id", "current_state"), ct);

        // This lets a repeated call with the same state add no second history row.
        if (order.CurrentStateId == orderStateId)
        {
            return null;
        }

        var query = new PrestashopQuery();
        if (sendEmail)
        {
            // sendEmail defaults to true here, so the customer is emailed unless the caller opts
            // out.
            query.WithParameter("sendemail", "1");
        }

        return await _prestashopWebservice.CreateAsync(new PrestashopOrderHistory
        {
            OrderId = orderId,
            OrderStateId = orderStateId
        }, query, ct);
    }
}
