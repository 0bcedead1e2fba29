/*
 * Contract for checking PrestaShop connection input, returning a result view; cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using RalteVex.Prestashop.Models;

namespace RalteVex.Prestashop.Services;

public interface IPrestashopConnectionTestService
{
    Task<PrestashopConnectionTestVm> TestAsync(PrestashopConnectionTestIm im, CancellationToken ct = default);
}
