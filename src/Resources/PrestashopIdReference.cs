using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>Reference to another resource by its id.</summary>
public class PrestashopIdReference
{
    /// <summary>
    /// Parameterless constructor so the JSON serializer can create instances.
    /// </summary>
    public PrestashopIdReference()
    {
    }

    public PrestashopIdReference(int id)
    {
        Id = id;
    }

    [JsonPropertyName("id")]
    public int Id { get; set; }
}
