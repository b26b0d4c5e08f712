/*
 * Reads pepXML result files one after another through a PeaksPepXmlReader and flattens every hit
 * into a name-to-value dictionary with six fields, all collected in one list that is returned only
 * after the last file. A file whose reading throws SkipFileException adds nothing further, and the
 * import goes on with the next file.
 */
using System.Collections.Generic;
using System.IO;
using MsmsImportExport;

namespace LanveLor
{
    public class HitsImporter
    {
        private readonly PeaksPepXmlReader pepXmlReader;

        public HitsImporter(PeaksPepXmlReader pepXmlReader)
        {
            this.pepXmlReader = pepXmlReader;
        }

        public IEnumerable<IDictionary<string, object>> Import(IEnumerable<string> fileNames)
        {
            var hits = new List<IDictionary<string, object>>();
            foreach (string fileName in fileNames)
            {
                // Only SkipFileException is caught. A missing file, a read error or any other
                // exception from ReadHits stops the whole import. Hits added from a file before
                // the exception stay in the list.
                try
                {
                    using (var reader = new StreamReader(fileName))
                    {
                        foreach (TitledPeptideSearchHit hit in pepXmlReader.ReadHits(reader))
                        {
                            hits.Add(new Dictionary<string, object>
                            {
                                {"Title", hit.Title}, {"Accession", hit.Protein.Accession}, {"Sequence", hit.Peptide.Sequence},
                                {"Score", hit.Score}, {"PreviousAminoAcid", hit.PreviousAminoAcid},
                                {"FollowingAminoAcid", hit.FollowingAminoAcid}
                            });
                        }
                    }
                }
                catch (SkipFileException)
                {
                }
            }
            return hits;
        }
    }
}
