// Stands in for the host program and its MS/MS import library, which can't be had here:
// only what the plug-in calls, and a Main that plays the host's part.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace MsmsImportExport
{
    public interface IInvokeOnParentThread { TResult InvokeIfRequired<TResult>(Func<TResult> action); }

    public interface IAskForMgfFile { string FindMgfFile(string mgfFileName); }

    public interface IPepXmlQueryTitleReader { IEnumerable<string> PossibleTitles(XElement spectrumQuery); }

    public interface IPepXmlSpectrumQuery { string Spectrum { get; } int StartScan { get; } int AssumedCharge { get; } double PrecursorNeutralMass { get; } }

    public interface IPepXmlSearchHit { char PreviousAminoAcid { get; } char FollowingAminoAcid { get; } }

    public interface ICreatePeptideSearchHits
    {
        void SetContext(IPepXmlSpectrumQuery spectrumQuery, IPepXmlSearchHit searchHit);
        IEnumerable<PeptideSearchHit> CreateSearchHits(ProteinInformation protein, PeptideInformation peptide, double score);
    }

    public interface IMapPeptideIdentificationsToDataInProgenesis
    {
        IEnumerable<PeptideSearchHit> CreateSearchHitsFor(ProteinInformation protein, PeptideInformation peptide, double score);
    }

    public class ProteinInformation { public string Accession { get; set; } }

    public class PeptideInformation { public string Sequence { get; set; } }

    public class TitledPeptideSearchHit
    {
        public string Title { get; set; }
        public ProteinInformation Protein { get; set; }
        public PeptideInformation Peptide { get; set; }
        public double Score { get; set; }
        public char PreviousAminoAcid { get; set; }
        public char FollowingAminoAcid { get; set; }
    }

    public class PeptideSearchHit : TitledPeptideSearchHit { }

    public class SkipFileException : Exception
    {
        public static SkipFileException CreateMissingMgfException() => new SkipFileException();
    }

    public class MassCharge
    {
        public double MZ { get; private set; }

        public static MassCharge FromMolecularMass(double mass, int charge) => new MassCharge { MZ = mass / charge + 1.007276467 };
    }

    public static class XElementExtensions
    {
        public static double RequiredAttributeAsNumber(this XElement element, XName name) => double.Parse(
            (element.Attribute(name) ?? throw new InvalidOperationException("Missing attribute " + name)).Value, CultureInfo.InvariantCulture);
    }

    public class SpectrumAttributePepXmlQueryTitleReader
    {
        public string SpectrumAttributeValue(XElement spectrumQuery) => (string) spectrumQuery.Attribute("spectrum");
    }

    public class MascotGenericFormatEntry
    {
        public string SequestConventionTitle { get; set; }
        public int ScanNumber { get; set; }
        public int Charge { get; set; }
        public double Mz { get; set; }
    }

    public class MascotGenericFormatHeaderReader
    {
        public List<MascotGenericFormatEntry> Entries { get; } = new List<MascotGenericFormatEntry>();

        public MascotGenericFormatHeaderReader(string path)
        {
            MascotGenericFormatEntry entry = null;
            foreach (string line in File.ReadLines(path).Select(line => line.Trim()))
            {
                int split = line.IndexOf('=');
                if (line == "BEGIN IONS") Entries.Add(entry = new MascotGenericFormatEntry());
                else if (line == "END IONS") entry = null;
                else if (entry != null && split > 0)
                {
                    string value = line.Substring(split + 1);
                    switch (line.Substring(0, split))
                    {
                        case "TITLE": entry.SequestConventionTitle = value; break;
                        case "SCANS": entry.ScanNumber = int.Parse(value); break;
                        case "CHARGE": entry.Charge = int.Parse(value.TrimEnd('+')); break;
                        case "PEPMASS": entry.Mz = double.Parse(value.Split(' ', '\t')[0], CultureInfo.InvariantCulture); break;
                    }
                }
            }
        }
    }

    public class MascotGenericFormatFiles
    {
        private readonly IAskForMgfFile mgfFinder;
        private readonly Dictionary<string, MascotGenericFormatHeaderReader> files = new Dictionary<string, MascotGenericFormatHeaderReader>();

        public MascotGenericFormatFiles(IAskForMgfFile mgfFinder) => this.mgfFinder = mgfFinder;

        public MascotGenericFormatHeaderReader File(string mgfFileName)
        {
            if (!files.TryGetValue(mgfFileName, out MascotGenericFormatHeaderReader headers))
            {
                string path = mgfFinder.FindMgfFile(mgfFileName);
                files[mgfFileName] = headers = path == null ? null : new MascotGenericFormatHeaderReader(path);
            }
            return headers;
        }
    }

    public class MgfFileOpener : IAskForMgfFile
    {
        private readonly IInvokeOnParentThread invoker;

        public MgfFileOpener(IInvokeOnParentThread invoker) => this.invoker = invoker;

        public string FindMgfFile(string mgfFileName) => invoker.InvokeIfRequired(() =>
        {
            using (var dialog = new OpenFileDialog { Title = "Find " + mgfFileName })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        });
    }

    public class UseFindMgfFileDialog : MgfFileOpener
    {
        public UseFindMgfFileDialog(IInvokeOnParentThread invoker) : base(invoker) { }
    }

    public class PepXmlReader
    {
        private readonly TextReader reader;
        private readonly string[] scoreNames;
        private readonly IPepXmlQueryTitleReader titleReader;
        private readonly ICreatePeptideSearchHits searchHitCreator;

        public PepXmlReader(TextReader reader, string[] scoreNames, IPepXmlQueryTitleReader titleReader) =>
            (this.reader, this.scoreNames, this.titleReader) = (reader, scoreNames, titleReader);

        public PepXmlReader(TextReader reader, string[] scoreNames, ICreatePeptideSearchHits searchHitCreator)
            : this(reader, scoreNames, (IPepXmlQueryTitleReader) null) => this.searchHitCreator = searchHitCreator;

        public IEnumerable<TitledPeptideSearchHit> ReadHits()
        {
            XElement root = XDocument.Load(reader).Root;
            XNamespace ns = root.Name.Namespace;
            var hits = new List<TitledPeptideSearchHit>();
            foreach (XElement hit in root.Descendants(ns + "search_hit"))
            {
                XElement query = hit.Ancestors(ns + "spectrum_query").First();
                XElement score = hit.Elements(ns + "search_score").FirstOrDefault(s => scoreNames.Contains((string) s.Attribute("name")));
                if (score == null) continue;
                var context = new Context(query, hit);
                var protein = new ProteinInformation { Accession = (string) hit.Attribute("protein") };
                var peptide = new PeptideInformation { Sequence = (string) hit.Attribute("peptide") };
                double value = score.RequiredAttributeAsNumber("value");
                if (searchHitCreator == null)
                {
                    hits.AddRange(titleReader.PossibleTitles(query).Select(title => new TitledPeptideSearchHit
                    {
                        Title = title, Protein = protein, Peptide = peptide, Score = value,
                        PreviousAminoAcid = context.PreviousAminoAcid, FollowingAminoAcid = context.FollowingAminoAcid
                    }));
                    continue;
                }
                searchHitCreator.SetContext(context, context);
                hits.AddRange(searchHitCreator.CreateSearchHits(protein, peptide, value));
            }
            return hits;
        }

        private class Context : IPepXmlSpectrumQuery, IPepXmlSearchHit
        {
            private readonly XElement query, hit;

            public Context(XElement query, XElement hit) => (this.query, this.hit) = (query, hit);

            public string Spectrum => (string) query.Attribute("spectrum");
            public int StartScan => (int) query.RequiredAttributeAsNumber("start_scan");
            public int AssumedCharge => (int) query.RequiredAttributeAsNumber("assumed_charge");
            public double PrecursorNeutralMass => query.RequiredAttributeAsNumber("precursor_neutral_mass");
            public char PreviousAminoAcid => ((string) hit.Attribute("peptide_prev_aa") ?? "").FirstOrDefault();
            public char FollowingAminoAcid => ((string) hit.Attribute("peptide_next_aa") ?? "").FirstOrDefault();
        }
    }

    public static class Host
    {
        [STAThread]
        public static void Main()
        {
            using (var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory)))
            {
                foreach (var export in container.GetExports<Func<IEnumerable<IDictionary<string, object>>>, IDictionary<string, object>>(
                    "Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2"))
                {
                    Console.WriteLine(export.Metadata["Title"]);
                    foreach (IDictionary<string, object> hit in export.Value() ?? new IDictionary<string, object>[0])
                    {
                        Console.WriteLine(string.Join("; ", hit.Select(field => field.Key + "=" + field.Value)));
                    }
                }
            }
        }
    }
}
