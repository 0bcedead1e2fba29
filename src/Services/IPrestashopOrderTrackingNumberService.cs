/*
 * Sets an order's tracking number, with the email flag defaulting to false; returns a
 * PrestashopOrderCarrier.
 */
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Resources;

namespace RalteVex.Prestashop.Services;

public interface IPrestashopOrderTrackingNumberService
{
    Task<PrestashopOrderCarrier> UpdateAsync(int orderId, string trackingNumber, bool sendEmail = false, CancellationToken ct = default);
}
