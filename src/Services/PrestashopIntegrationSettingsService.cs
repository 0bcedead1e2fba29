/*
 * Keeps the PrestaShop integration settings in a single repository row. Get and
 * GetEnabledConnectionOrNull read whichever row the repository returns first. Update validates the
 * address, key and shop id before it touches the repository, then inserts the row if none exists
 * or updates the existing one by Id. Validation failures become FasApiErrorException with status
 * 400.
 */
using System.Linq.Expressions;
using RalteVex.Interfaces.Repository;
using RalteVex.Prestashop.Entities;
using RalteVex.Prestashop.Models;
using RalteVex.RestfulApiControllers.Exceptions;

namespace RalteVex.Prestashop.Services;

public class PrestashopIntegrationSettingsService : IPrestashopIntegrationSettingsService
{
    public const int ApiKeyLength = 32;

    private readonly IReadOnlyRepository<PrestashopIntegrationSettings> _settingsRoRepo;
    private readonly IWriteOnlyRepository<PrestashopIntegrationSettings> _settingsWoRepo;
    private readonly PrestashopApiOptions _options;

    public PrestashopIntegrationSettingsService(
        IReadOnlyRepository<PrestashopIntegrationSettings> settingsRoRepo,
        IWriteOnlyRepository<PrestashopIntegrationSettings> settingsWoRepo,
        PrestashopApiOptions? options = null)
    {
        _settingsRoRepo = settingsRoRepo;
        _settingsWoRepo = settingsWoRepo;
        _options = options ?? new PrestashopApiOptions();
    }

    public PrestashopIntegrationSettingsVm Get()
    {
        // No ordering is applied, so this relies on there being a single settings row.
        var entity = _settingsRoRepo.GetData(x => true).FirstOrDefault();
        return entity == null ? new PrestashopIntegrationSettingsVm() : new PrestashopIntegrationSettingsVm(entity);
    }

    public PrestashopIntegrationSettingsVm Update(PrestashopIntegrationSettingsUm um, Guid? modifiedByGuid = null)
    {
        // All three validations run first, so invalid input throws before anything is written.
        string shopUrl = ValidateShopUrl(um.ShopUrl);
        string apiKey = ValidateApiKey(um.ApiKey);
        int? shopId = ValidateShopId(um.ShopId);

        var existing = _settingsRoRepo.GetData(x => true).FirstOrDefault();
        if (existing == null)
        {
            return new PrestashopIntegrationSettingsVm(_settingsWoRepo.InsertData(new PrestashopIntegrationSettings
            {
                Enabled = um.Enabled,
                ShopUrl = shopUrl,
                ApiKey = apiKey,
                ShopId = shopId,
                Modified = DateTime.Now,
                ModifiedByGuid = modifiedByGuid
            }));
        }

        // UpdateData is matched on the existing Id, and First() takes the updated entity it
        // returns.
        return new PrestashopIntegrationSettingsVm(_settingsWoRepo.UpdateData(x => x.Id == existing.Id, x =>
        {
            x.Enabled = um.Enabled;
            x.ShopUrl = shopUrl;
            x.ApiKey = apiKey;
            x.ShopId = shopId;
            // DateTime.Now records local time, not UTC.
            x.Modified = DateTime.Now;
            x.ModifiedByGuid = modifiedByGuid;
        }).First());
    }

    public PrestashopConnection? GetEnabledConnectionOrNull()
    {
        var entity = _settingsRoRepo.GetData(x => true).FirstOrDefault();
        // A disabled integration yields null even when both the address and key are stored.
        if (entity == null || !entity.Enabled || string.IsNullOrWhiteSpace(entity.ShopUrl) || string.IsNullOrWhiteSpace(entity.ApiKey))
        {
            return null;
        }

        // The values are trimmed here but not validated again.
        return new PrestashopConnection(entity.ShopUrl.Trim(), entity.ApiKey.Trim(), entity.ShopId);
    }

    private string ValidateShopUrl(string? shopUrl)
    {
        // A blank address is accepted and stored as "", which clears the address.
        string value = shopUrl?.Trim() ?? "";
        if (value == "")
        {
            return "";
        }

        try
        {
            return PrestashopApiUrl.EnsureAllowed(value, _options);
        }
        catch (PrestashopApiException e)
        {
            // The API-layer exception is rethrown as a 400 error so the message reaches the caller
            // as a bad request.
            throw new FasApiErrorException(e.Message, 400);
        }
    }

    private static string ValidateApiKey(string? apiKey)
    {
        string value = apiKey?.Trim() ?? "";
        // An empty key is allowed and clears the key. Otherwise it must be exactly ApiKeyLength
        // ASCII letters or digits, so a 31-character key or one containing '-' is rejected.
        if (value != "" && (value.Length != ApiKeyLength || !value.All(char.IsAsciiLetterOrDigit)))
        {
            throw new FasApiErrorException(
                $"Klucz API PrestaShop ma dokładnie {ApiKeyLength} znaki (litery i cyfry) - skopiuj go z panelu "
                + "sklepu: Zaawansowane -> API.",
                400);
        }

        return value;
    }

    private static int? ValidateShopId(int? shopId)
    {
        // The pattern lets null through and rejects 0 and negative ids.
        if (shopId is <= 0)
        {
            throw new FasApiErrorException("Identyfikator sklepu (id_shop) musi być większy od zera albo pusty.", 400);
        }

        return shopId;
    }
}
