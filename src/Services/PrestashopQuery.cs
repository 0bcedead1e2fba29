/*
 * Builds the query string for PrestaShop webservice requests. Fluent methods fill the filter, sort
 * and parameter collections and scalar settings, and each returns the same instance for chaining.
 * ToQueryString then emits pairs in a fixed order: output_format, display, filters, sort, limit,
 * id_shop, id_group_shop, language, date, then extra parameters. Each key and value is
 * URI-escaped. Every filter value passes through Format, which rejects the characters the filter
 * syntax uses as delimiters.
 */
using System.Globalization;
using RalteVex.Prestashop.Serialization;

namespace RalteVex.Prestashop.Services;

/// <summary>
/// Buduje query string dla PrestaShop Webservice: filtry, sortowanie, stronicowanie,
/// sklep, język i dodatkowe parametry. Klucze i wartości są kodowane jak w adresie URL.
/// </summary>
public class PrestashopQuery
{
    private static readonly char[] ForbiddenFilterChars = { '[', ']', '|', ',' };

    /// <summary>
    /// There is one entry per field, so a second filter on the same field replaces the first.
    /// </summary>
    public Dictionary<string, string> Filters { get; } = new();
    public List<string> Sort { get; } = new();
    public Dictionary<string, string> Parameters { get; } = new();
    public List<string>? Display { get; set; }
    public int? Offset { get; set; }
    public int? Limit { get; set; }
    public int? ShopId { get; set; }
    public int? ShopGroupId { get; set; }
    public int? LanguageId { get; set; }
    public bool DateFilter { get; set; }

    public PrestashopQuery Fields(params string[] fields)
    {
        // Replaces any earlier field list; an empty list later renders as display=full.
        Display = fields.ToList();
        return this;
    }

    public PrestashopQuery FilterEquals(string field, object value)
    {
        // FilterEquals("id_order", 5) produces filter[id_order]=[5].
        Filters[field] = "[" + Format(value) + "]";
        return this;
    }

    /// <summary>Wartość z listy - wartości łączone znakiem | w jednym filtrze.</summary>
    public PrestashopQuery FilterAnyOf(string field, IEnumerable<object> values)
    {
        // Values 1, 2 and 3 give [1|2|3]; an empty sequence gives [].
        Filters[field] = "[" + string.Join("|", values.Select(Format)) + "]";
        return this;
    }

    public PrestashopQuery FilterBetween(string field, object from, object to)
    {
        Filters[field] = $"[{Format(from)},{Format(to)}]";
        // The flag only ever turns on, so a later non-date range does not clear a date filter set
        // earlier.
        DateFilter |= from is DateTime || to is DateTime;
        return this;
    }

    public PrestashopQuery FilterSince(string field, DateTime since)
    {
        // The far-future upper bound turns the range into an open-ended "since" filter, and the
        // DateTime bounds set DateFilter.
        return FilterBetween(field, since, new DateTime(2999, 12, 31, 23, 59, 59));
    }

    public PrestashopQuery FilterContains(string field, string text)
    {
        // The % marks around the brackets make this a substring match; FilterStartsWith puts %
        // only after the bracket.
        Filters[field] = "%[" + Format(text) + "]%";
        return this;
    }

    public PrestashopQuery FilterStartsWith(string field, string text)
    {
        Filters[field] = "[" + Format(text) + "]%";
        return this;
    }

    public PrestashopQuery SortBy(string field, bool descending = false)
    {
        // Sorts accumulate in call order, for example SortBy("id").SortBy("date_add", true) gives
        // [id_ASC,date_add_DESC].
        Sort.Add(field + "_" + (descending ? "DESC" : "ASC"));
        return this;
    }

    public PrestashopQuery Page(int offset, int limit)
    {
        Offset = offset;
        Limit = limit;
        return this;
    }

    public PrestashopQuery InShop(int shopId)
    {
        ShopId = shopId;
        return this;
    }

    public PrestashopQuery WithParameter(string name, string value)
    {
        Parameters[name] = value;
        return this;
    }

    /// <param name="defaultShopId">id_shop sklepu z konfiguracji - używany, gdy żądanie nie ma własnego ustawienia.</param>
    public string ToQueryString(int? defaultShopId)
    {
        var pairs = new List<KeyValuePair<string, string>>
        {
            new("output_format", "JSON"),
            new("display", Display is { Count: > 0 } ? "[" + string.Join(",", Display) + "]" : "full")
        };

        foreach (KeyValuePair<string, string> filter in Filters)
        {
            pairs.Add(new KeyValuePair<string, string>("filter[" + filter.Key + "]", filter.Value));
        }

        if (Sort.Count > 0)
        {
            pairs.Add(new KeyValuePair<string, string>("sort", "[" + string.Join(",", Sort) + "]"));
        }

        if (Limit != null)
        {
            // Offset is used only when Limit is set; Page(20, 10) gives limit=20,10, and Offset
            // without Limit emits nothing.
            pairs.Add(new KeyValuePair<string, string>("limit", Offset == null ? $"{Limit}" : $"{Offset},{Limit}"));
        }

        // The request's own ShopId takes precedence over the configured default.
        var shop = ShopId ?? defaultShopId;
        if (shop != null)
        {
            pairs.Add(new KeyValuePair<string, string>("id_shop", shop.Value.ToString(CultureInfo.InvariantCulture)));
        }

        if (ShopGroupId != null)
        {
            pairs.Add(new KeyValuePair<string, string>("id_group_shop", ShopGroupId.Value.ToString(CultureInfo.InvariantCulture)));
        }

        if (LanguageId != null)
        {
            pairs.Add(new KeyValuePair<string, string>("language", LanguageId.Value.ToString(CultureInfo.InvariantCulture)));
        }

        // date=1 włącza filtrowanie po datach - bez niego filtr na date_add/upd jest ignorowany
        if (DateFilter || Filters.Keys.Any(IsDateField)
            || Sort.Any(s => s.LastIndexOf('_') > 0 && IsDateField(s[..s.LastIndexOf('_')])))
        {
            pairs.Add(new KeyValuePair<string, string>("date", "1"));
        }

        // Extra parameters come last and are not checked against the keys already emitted.
        foreach (KeyValuePair<string, string> parameter in Parameters)
        {
            pairs.Add(parameter);
        }

        // Escaping turns the filter brackets into %5B and %5D; "filter[id_order]=[5]" becomes
        // "filter%5Bid_order%5D=%5B5%5D".
        return string.Join("&", pairs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
    }

    private static bool IsDateField(string field)
    {
        return field is "date_add" or "date_upd";
    }

    private static string Format(object value)
    {
        // The invariant culture keeps 1.5m as "1.5"; a Polish culture would give "1,5", which the
        // comma check would then reject. Booleans become 1 or 0, and dates use the shared
        // PrestashopJson format.
        string text = value switch
        {
            DateTime d => d.ToString(PrestashopJson.DateTimeFormat, CultureInfo.InvariantCulture),
            bool b => b ? "1" : "0",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString() ?? ""
        };

        // Rejects values containing the delimiters in ForbiddenFilterChars, since they would break
        // the bracket syntax of the filter.
        if (text.IndexOfAny(ForbiddenFilterChars) >= 0)
        {
            throw new ArgumentException($"Filter value \"{text}\" contains [ ] | or , - the PrestaShop webservice cannot filter by it.");
        }

        return text;
    }
}
