/*
 * Holds what GetApiInfoAsync reads from the webservice root: the shop name, the version taken from
 * the PSWS-Version header, and, for each resource, its description and one flag per HTTP method
 * the key may use.
 */
namespace RalteVex.Prestashop.Services;

// Wynik `GET /api`: nazwa sklepu, wersja i uprawnienia klucza do zasobów.
public class PrestashopApiInfo
{
    public List<PrestashopApiResourceAccess> Resources { get; set; } = new();

    public string? ShopName { get; set; }

    public string? PrestashopVersion { get; set; }
}

public class PrestashopApiResourceAccess
{
    public string Name { get; set; } = "";

    public string? Description { get; set; }

    public bool Get { get; set; }

    public bool Post { get; set; }

    public bool Put { get; set; }

    public bool Patch { get; set; }

    public bool Delete { get; set; }

    public bool Head { get; set; }
}
