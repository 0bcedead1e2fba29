// Stand-in for a PrestaShop shop's webservice: the list parameters that the module's PrestashopQuery
// writes (filter[field], sort, limit, display).
using System.Globalization;
using System.Text.Json.Nodes;

namespace PrestashopShop;

public static class ShopQuery
{
    private static readonly string[] DateFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" };

    public static IEnumerable<JsonObject> Apply(IEnumerable<JsonObject> records, IQueryCollection query)
    {
        foreach (var (key, value) in query.Where(p => p.Key.StartsWith("filter[") && p.Key.EndsWith(']')))
        {
            string field = key["filter[".Length..^1];
            string filter = value.ToString();
            records = records.Where(record => Matches(Texts(record[field]), filter)).ToList();
        }

        var sort = List(query["sort"]).Select(s => (Field: s[..Math.Max(s.LastIndexOf('_'), 0)],
            Descending: s.EndsWith("_DESC", StringComparison.OrdinalIgnoreCase))).ToList();
        if (sort.Count > 0)
        {
            records = records.OrderBy(r => r, Comparer<JsonObject>.Create((a, b) => sort
                .Select(s => Compare(Texts(a[s.Field]).First(), Texts(b[s.Field]).First()) * (s.Descending ? -1 : 1))
                .FirstOrDefault(c => c != 0)));
        }

        string[] limit = query["limit"].ToString().Split(',', StringSplitOptions.TrimEntries);
        if (limit is [var offset, var count])
        {
            records = records.Skip(int.Parse(offset, CultureInfo.InvariantCulture)).Take(int.Parse(count, CultureInfo.InvariantCulture));
        }
        else if (limit is [var only] && only != "")
        {
            records = records.Take(int.Parse(only, CultureInfo.InvariantCulture));
        }

        return records.Select(r => Display(r, query));
    }

    /// <summary>
    /// display=full (or none) keeps the whole record, display=[f1,f2] only those fields.
    /// </summary>
    public static JsonObject Display(JsonObject record, IQueryCollection query)
    {
        string display = query["display"].ToString();
        // With no display parameter the whole record comes back, whereas a PrestaShop shop lists
        // only each record's id unless display is given.
        if (display is "" or "full")
        {
            return record;
        }

        var shown = new JsonObject();
        foreach (string field in List(display).Where(record.ContainsKey))
        {
            shown[field] = record[field]?.DeepClone();
        }

        return shown;
    }

    /// <summary>
    /// The forms [v], [a|b], [from,to], %[text]% and [text]%, compared case-insensitively, ranges
    /// and equality taking numbers and dates as such. A translated field matches through any of its values.
    /// </summary>
    private static bool Matches(List<string> texts, string filter)
    {
        if (filter.StartsWith("%[") && filter.EndsWith("]%"))
        {
            return texts.Any(t => t.Contains(filter[2..^2], StringComparison.OrdinalIgnoreCase));
        }

        if (filter.StartsWith('[') && filter.EndsWith("]%"))
        {
            return texts.Any(t => t.StartsWith(filter[1..^2], StringComparison.OrdinalIgnoreCase));
        }

        string inner = filter.StartsWith('[') && filter.EndsWith(']') ? filter[1..^1] : filter;
        return inner.Split(',') is [var from, var to]
            ? texts.Any(t => Compare(t, from) >= 0 && Compare(t, to) <= 0)
            : inner.Split('|').Any(v => texts.Any(t => Compare(t, v) == 0));
    }

    private static List<string> Texts(JsonNode? value) => value switch
    {
        null => new List<string> { "" },
        JsonArray translations => translations.Select(t => t?["value"]?.ToString() ?? "").DefaultIfEmpty("").ToList(),
        _ => new List<string> { value.ToString() }
    };

    private static int Compare(string a, string b)
    {
        if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal x)
            && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal y))
        {
            return x.CompareTo(y);
        }

        if (DateTime.TryParseExact(a, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            && DateTime.TryParseExact(b, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var e))
        {
            return d.CompareTo(e);
        }

        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    private static IEnumerable<string> List(string? value) =>
        (value ?? "").Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
