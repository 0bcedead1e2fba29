namespace RalteVex.Prestashop.Services;

/// <summary>
/// Dane logowania do jednego sklepu PrestaShop. Tworzone albo z ustawień
/// integracji (<see cref="IPrestashopIntegrationSettingsService.GetEnabledConnectionOrNull"/>),
/// albo bezpośrednio - do testu połączenia z formularza, zanim klucz w ogóle trafi do bazy.
/// </summary>
public record PrestashopConnection(string ShopUrl, string ApiKey, int? ShopId = null);
