using System.Text.Json;
using RalteVex.Prestashop.Resources;
using RalteVex.Prestashop.Serialization;

namespace RalteVex.Prestashop.Tests;

public class PrestashopTranslationsTests
{
    [Fact]
    public void GetFallsBackOnlyToASingleUnnumberedValue()
    {
        // Language 0 marks an unnumbered value. It answers for any language only while it is the
        // sole entry, so several gives null for an unknown language.
        var plain = new PrestashopTranslations { new PrestashopTranslation(0, "Kubek") };
        var several = new PrestashopTranslations { new PrestashopTranslation(0, "Kubek"), new PrestashopTranslation(2, "Mug") };

        Assert.Equal("Kubek", plain.Get(5));
        Assert.Equal("Mug", several.Get(2));
        Assert.Null(several.Get(5));
        Assert.Equal("Kubek", several.ToString());
        Assert.Equal("", new PrestashopTranslations().ToString());
    }

    [Fact]
    public void SetReplacesOrAppends()
    {
        // Set replaces an existing language in place and appends a new one at the end.
        // ForLanguages with no ids yields an empty collection.
        var translations = PrestashopTranslations.ForLanguages("Kubek", 1, 2).Set(2, "Mug").Set(3, "Tasse");

        Assert.Equal(new[] { (1, "Kubek"), (2, "Mug"), (3, "Tasse") }, translations.Select(x => (x.LanguageId, x.Value)));
        Assert.Empty(PrestashopTranslations.ForLanguages("Kubek"));
    }

    [Fact]
    public void ConverterReadsBothShapesAndWritesIdValuePairs()
    {
        // Reading accepts string ids and turns a missing or non-numeric id into 0. Numeric values
        // become text and non-object entries are skipped. JSON null gives a null collection, and
        // writing emits the id as a number.
        var read = JsonSerializer.Deserialize<PrestashopTranslations>(
            """[{"id": "1", "value": "Kubek"}, {"value": 5}, {"id": "x", "value": null}, "skipped"]""", PrestashopJson.Options)!;
        Assert.Equal(new[] { (1, "Kubek"), (0, "5"), (0, null) }, read.Select(x => (x.LanguageId, x.Value)));
        Assert.Null(JsonSerializer.Deserialize<PrestashopTranslations>("null", PrestashopJson.Options));

        var written = JsonSerializer.Serialize(PrestashopTranslations.ForLanguages("Kubek", 1), PrestashopJson.Options);
        Assert.Equal("""[{"id":1,"value":"Kubek"}]""", written);
    }
}
