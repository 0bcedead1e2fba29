using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// Base class of every Prestashop webservice resource.
/// </summary>
public abstract class PrestashopResource
{
    /// <summary>
    /// Id is a plain int, so a new resource not yet saved reads as 0.
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; set; }
}
