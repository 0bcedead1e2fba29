using System.Xml.Linq;
using RalteVex.Prestashop.Resources;
using RalteVex.Prestashop.Serialization;

namespace RalteVex.Prestashop.Tests;

public class PrestashopXmlTests
{
    /// <summary>
    /// Quantity and the stock_availables association are set here only to show they are never
    /// written. Description holds a single unnumbered translation.
    /// </summary>
    private static PrestashopProduct Product() => new()
    {
        Id = 12,
        Name = PrestashopTranslations.ForLanguages("Kubek", 1, 2).Set(2, "Mug"),
        Reference = "KUB-1",
        Price = 12.50m,
        Active = true,
        AvailableDate = new DateTime(2024, 5, 1),
        Description = new PrestashopTranslations { new PrestashopTranslation(0, "Opis") },
        Quantity = 40,
        Associations = new PrestashopProductAssociations
        {
            Categories = new List<PrestashopIdReference> { new(2), new(5) },
            StockAvailables = new List<PrestashopStockAvailableReference> { new() { Id = 3 } }
        }
    };

    [Fact]
    public void CreateLeavesOutTheIdAndUpdateWritesIt()
    {
        // A create leaves out the id so the shop assigns one. An update must carry it.
        var created = XDocument.Parse(PrestashopXml.WriteResource(Product(), "product", includeId: false));
        var updated = XDocument.Parse(PrestashopXml.WriteResource(Product(), "product", includeId: true));

        Assert.Equal("prestashop", created.Root!.Name.LocalName);
        Assert.Null(created.Root.Element("product")!.Element("id"));
        Assert.Equal("12", updated.Root!.Element("product")!.Element("id")!.Value);
    }

    [Fact]
    public void WritesValuesTranslationsAndAssociationsAndLeavesOutReadOnlyAndNullFields()
    {
        var product = XDocument.Parse(PrestashopXml.WriteResource(Product(), "product", includeId: false)).Root!.Element("product")!;

        // 12.50m is written as 12.5, true as 1, and dates as yyyy-MM-dd HH:mm:ss.
        Assert.Equal("12.5", product.Element("price")!.Value);
        Assert.Equal("1", product.Element("active")!.Value);
        Assert.Equal("2024-05-01 00:00:00", product.Element("available_date")!.Value);
        Assert.Equal(
            new[] { ("1", "Kubek"), ("2", "Mug") },
            product.Element("name")!.Elements("language").Select(x => (x.Attribute("id")!.Value, x.Value)));
        // A lone unnumbered translation is written as plain text, with no language elements.
        Assert.Equal("Opis", product.Element("description")!.Value);
        // Quantity is left out although set, and the null ean13 is left out as well.
        Assert.Null(product.Element("quantity"));
        Assert.Null(product.Element("ean13"));
        var associations = product.Element("associations")!;
        Assert.Equal(new[] { "2", "5" }, associations.Element("categories")!.Elements("category").Select(x => x.Element("id")!.Value));
        // Stock availables are not written even though set, and null images are not written
        // either.
        Assert.Null(associations.Element("stock_availables"));
        Assert.Null(associations.Element("images"));
    }

    [Fact]
    public void PatchWritesTheIdFirstAndOnlyTheNamedFields()
    {
        // The id argument 4 overrides the dictionary's 99 and is written first. The other fields
        // keep dictionary order, and a null value becomes an empty element.
        var fields = new Dictionary<string, object> { ["id"] = 99, ["quantity"] = 7, ["note"] = null };
        var node = XDocument.Parse(PrestashopXml.WriteFields("stock_available", 4, fields)).Root!.Element("stock_available")!;

        Assert.Equal(new[] { "id", "quantity", "note" }, node.Elements().Select(x => x.Name.LocalName));
        Assert.Equal("4", node.Element("id")!.Value);
        Assert.Equal("7", node.Element("quantity")!.Value);
        Assert.Equal("", node.Element("note")!.Value);
    }

    /// <summary>
    /// Reading the id never throws. A missing id, another resource name, a non-numeric id or a body
    /// that is not XML all give null.
    /// </summary>
    [Theory]
    [InlineData("<prestashop><product><id>42</id></product></prestashop>", 42)]
    [InlineData("<prestashop><product><name>x</name></product></prestashop>", null)]
    [InlineData("<prestashop><order><id>42</id></order></prestashop>", null)]
    [InlineData("<prestashop><product><id>abc</id></product></prestashop>", null)]
    [InlineData("not xml", null)]
    public void ReadsTheResourceId(string body, int? expected)
    {
        Assert.Equal(expected, PrestashopXml.ReadResourceId(body, "product"));
    }

    [Fact]
    public void ReadsErrorMessages()
    {
        // Messages are trimmed and empty ones dropped. HTML or JSON bodies give an empty list
        // rather than an exception.
        Assert.Equal(
            new[] { "Bad field", "Other" },
            PrestashopXml.ReadErrorMessages(
                "<prestashop><errors><error><code>1</code><message> Bad field </message></error><error><message/></error><error><message>Other</message></error></errors></prestashop>"));
        Assert.Empty(PrestashopXml.ReadErrorMessages("<html><body>500</body></html>"));
        Assert.Empty(PrestashopXml.ReadErrorMessages("{\"errors\": []}"));
    }
}
