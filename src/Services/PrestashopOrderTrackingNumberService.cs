/*
 * Sets the tracking number on an order's carrier record. It lists the order_carriers rows for the
 * order, sorted by id, and takes the first one. It then PATCHes only tracking_number on that
 * record, adding sendemail=1 when asked. An order with no carrier row ends in a 404
 * PrestashopApiException.
 */
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services;

public class PrestashopOrderTrackingNumberService : IPrestashopOrderTrackingNumberService
{
    private readonly IPrestashopWebservice _prestashopWebservice;

    public PrestashopOrderTrackingNumberService(IPrestashopWebservice prestashopWebservice)
    {
        _prestashopWebservice = prestashopWebservice;
    }

    public async Task<PrestashopOrderCarrier> UpdateAsync(int orderId, string trackingNumber, bool sendEmail = false,
        CancellationToken ct = default)
    {
        // Only the tracking number is checked; orderId is passed to the filter as given.
        if (string.IsNullOrWhiteSpace(trackingNumber))
        {
            throw new ArgumentException("Tracking number is required.", nameof(trackingNumber));
        }

        // When an order has several carrier rows, the one with the lowest id is updated.
        PrestashopOrderCarrier? carrier = (await _prestashopWebservice.GetAllAsync<PrestashopOrderCarrier>(
                new PrestashopQuery().FilterEquals("id_order", orderId).SortBy("id"), ct))
            .FirstOrDefault();

        if (carrier == null)
        {
            // This uses the API exception type with status 404 so callers handle it like a
            // webservice not-found response.
            throw new PrestashopApiException("not_found", $"Zamówienie {orderId} nie ma przewoźnika (order_carriers).", 404);
        }

        var query = new PrestashopQuery();
        if (sendEmail)
        {
            query.WithParameter("sendemail", "1");
        }

        // The PATCH body carries only the trimmed tracking number, so other carrier fields are
        // left untouched.
        return await _prestashopWebservice.PatchAsync<PrestashopOrderCarrier>(
            carrier.Id,
            new Dictionary<string, object?> { ["tracking_number"] = trackingNumber.Trim() },
            query,
            ct);
    }
}
