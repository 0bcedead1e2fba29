/*
 * Holds multilingual field values as a list of language id/value pairs and converts them to and
 * from JSON. Reading accepts a bare string, stored under language id 0, or an array of objects
 * with id and value; writing always emits the array form. Get falls back to a lone id-0 entry, so
 * a field read from a plain string still answers a lookup for any language.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RalteVex.Prestashop.Resources;

/// <summary>
/// One language id/value pair; id 0 is what a plain JSON string, or an array object without a
/// usable id, is stored under.
/// </summary>
public class PrestashopTranslation
{
    public PrestashopTranslation()
    {
    }

    public PrestashopTranslation(int languageId, string value)
    {
        LanguageId = languageId;
        Value = value;
    }

    public int LanguageId { get; set; }

    public string Value { get; set; }
}

/// <summary>
/// Multilingual webservice field (e.g. name, description): one value per
/// language id.
/// </summary>
[JsonConverter(typeof(PrestashopTranslationsConverter))]
public class PrestashopTranslations : List<PrestashopTranslation>
{
    public PrestashopTranslations()
    {
    }

    public PrestashopTranslations(IEnumerable<PrestashopTranslation> translations) : base(translations)
    {
    }

    /// <summary>Value for a language id; single unnumbered entries match any language.</summary>
    public string Get(int languageId)
    {
        // An exact id match wins, even over a lone id-0 entry.
        PrestashopTranslation hit = this.FirstOrDefault(x => x.LanguageId == languageId);
        if (hit != null)
        {
            return hit.Value;
        }
        // Fallback only for a single unnumbered entry: [(0,"Shirt")] gives "Shirt" for Get(2), but
        // [(0,"a"),(1,"b")] gives null for Get(2).
        if (Count == 1 && this[0].LanguageId == 0)
        {
            return this[0].Value;
        }
        return null;
    }

    /// <summary>
    /// Overwrites the first entry with that id in place, or appends one; returning the list lets
    /// calls chain, as in Set(1,"a").Set(2,"b"). Later duplicates of the id are left untouched.
    /// </summary>
    public PrestashopTranslations Set(int languageId, string value)
    {
        PrestashopTranslation hit = this.FirstOrDefault(x => x.LanguageId == languageId);
        if (hit == null)
        {
            Add(new PrestashopTranslation(languageId, value));
        }
        else
        {
            hit.Value = value;
        }
        return this;
    }

    /// <summary>Same value posted to several languages (shop language ids).</summary>
    public static PrestashopTranslations ForLanguages(string value, params int[] languageIds)
    {
        // One entry per id in the order given: ForLanguages("x", 1, 2) gives [(1,"x"),(2,"x")].
        // Repeated ids give repeated entries, and no ids give an empty list.
        return new PrestashopTranslations(languageIds.Select(id => new PrestashopTranslation(id, value)));
    }

    public override string ToString()
    {
        // The first entry's value, or "" for an empty list or a null first value.
        return this.FirstOrDefault()?.Value ?? "";
    }
}

/// <summary>
/// De/serialize a PrestashopTranslations list as JSON: read from a plain
/// string or an array of id/value objects, written as an array of id/value
/// objects.
/// </summary>
public class PrestashopTranslationsConverter : JsonConverter<PrestashopTranslations>
{
    public override PrestashopTranslations Read(ref Utf8JsonReader reader, System.Type typeToConvert,
        JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.String:
                return new PrestashopTranslations {new PrestashopTranslation(0, reader.GetString())};

            case JsonTokenType.StartArray:
                var translations = new PrestashopTranslations();
                // ParseValue moves the reader past the whole array, which a converter must do
                // before returning.
                using (JsonDocument array = JsonDocument.ParseValue(ref reader))
                {
                    foreach (JsonElement element in array.RootElement.EnumerateArray())
                    {
                        // Elements that are not objects are skipped without error.
                        if (element.ValueKind == JsonValueKind.Object)
                        {
                            // An id of 3 or "3" gives 3; a missing or unparsable id gives 0.
                            int id = element.TryGetProperty("id", out JsonElement idElement) ? ReadInt(idElement) : 0;
                            // Non-string values are kept as text via ToString, so a value of 5
                            // becomes "5"; a null or missing value stays null.
                            string value = element.TryGetProperty("value", out JsonElement valueElement)
                                           && valueElement.ValueKind != JsonValueKind.Null
                                ? valueElement.ToString()
                                : null;
                            translations.Add(new PrestashopTranslation(id, value));
                        }
                    }
                }
                return translations;

            case JsonTokenType.Null:
                return null;

            default:
                // Numbers, booleans and objects are rejected here, so a malformed field fails the
                // whole deserialization.
                throw new JsonException($"Multilingual field: unexpected token {reader.TokenType}.");
        }
    }

    public override void Write(Utf8JsonWriter writer, PrestashopTranslations value,
        JsonSerializerOptions options)
    {
        writer.WriteStartArray();
        foreach (PrestashopTranslation translation in value)
        {
            writer.WriteStartObject();
            writer.WriteNumber("id", translation.LanguageId);
            writer.WriteString("value", translation.Value);
            writer.WriteEndObject();
        }
        writer.WriteEndArray();
    }

    /// <summary>
    /// GetInt32 throws for a number that is not a whole Int32, such as 3.5; any other kind, like
    /// true, gives 0.
    /// </summary>
    private static int ReadInt(JsonElement element)
    {
        return element.ValueKind switch
        {
            JsonValueKind.Number => element.GetInt32(),
            JsonValueKind.String => int.TryParse(element.GetString(), out int result) ? result : 0,
            _ => 0,
        };
    }
}
