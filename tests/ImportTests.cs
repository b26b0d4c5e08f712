/*
 * Runs the import end to end on small generated pepXML files, with the test class itself answering
 * MGF file requests. Each test instance writes its files into a new random folder under the system
 * temp path.
 */
using System.IO;
using System.Linq;
using LanveLor;
using MsmsImportExport;
using Xunit;

public class ImportTests : IAskForMgfFile
{
    private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    /// <summary>
    /// Any name starting with "run1.", including "run1.MGF", gets a freshly written two-entry file
    /// whose second entry lies 0.0012 m/z further out; every other name gets null.
    /// </summary>
    public string FindMgfFile(string mgfFileName) => mgfFileName.StartsWith("run1.") ? Write("run1.mgf",
        "BEGIN IONS\nTITLE=match\nSCANS=1201\nCHARGE=2+\nPEPMASS=500.7543 80\nEND IONS\n" +
        "BEGIN IONS\nTITLE=too far\nSCANS=1201\nCHARGE=2+\nPEPMASS=500.7555\nEND IONS") : null;

    private string Write(string name, string text)
    {
        string path = Path.Combine(folder, name);
        File.WriteAllText(path, text);
        return path;
    }

    /// <summary>
    /// The first query carries the MGF name, scan, charge and optional mass, with one PeaksScore
    /// hit and one hit under an unlisted score name. The second query, titled plain, has none of
    /// these attributes.
    /// </summary>
    private static string PepXml(string mgfName, string mass = "precursor_neutral_mass='999.494'") =>
        $"<a xmlns='pepXML'><spectrum_query spectrum='{mgfName}' start_scan='1201' assumed_charge='2' {mass}>" +
        "<search_hit protein='P1' peptide='PEPK' peptide_prev_aa='K' peptide_next_aa='A'><search_score name='PeaksScore' value='55'/></search_hit>" +
        "<search_hit protein='P2' peptide='R'><search_score name='unlisted' value='9'/></search_hit></spectrum_query>" +
        "<spectrum_query spectrum='plain'><search_hit protein='P3' peptide='Q'><search_score name='xcorr' value='2'/></search_hit></spectrum_query></a>";

    [Fact]
    public void ImportGivesMgfAndPlainTitlesAndSkipsFileWithoutItsMgf()
    {
        var pepXmlReader = new PeaksPepXmlReader(new PeaksPepXmlAndMgfSearchHitCreator(this));
        var hits = new HitsImporter(pepXmlReader).Import(new[] { Write("a.xml", PepXml("run1.MGF")), Write("b.xml", PepXml("run2.mgf")) });
        // b.xml, whose MGF is not found, adds no hits at all; the unlisted-score hit never
        // appears, and missing flanking residues show as '\0'.
        Assert.Equal(new[] { "match P1 PEPK 55 K A", "plain P3 Q 2 \0 \0" }, hits.Select(hit => string.Join(" ", hit.Values)));
    }

    [Fact]
    public void TitleReadingGivesMgfTitleAndNoneForQueryWithoutPrecursorMass()
    {
        var pepXmlReader = new PeaksPepXmlReader(new MgfPepXmlQueryTitleReader(this));
        Assert.Equal(new[] { "match", "plain" }, pepXmlReader.ReadHits(new StringReader(PepXml("run1.mgf"))).Select(hit => hit.Title));
        Assert.Equal(new[] { "plain" }, pepXmlReader.ReadHits(new StringReader(PepXml("run1.mgf", ""))).Select(hit => hit.Title));
    }
}
