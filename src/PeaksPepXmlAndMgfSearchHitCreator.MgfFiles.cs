/*
 * Links pepXML search hits to entries in MGF peak-list files. The cache object gets an MGF file's
 * headers by name. The file object picks the entries that match one spectrum query. The mapper
 * then turns each matched title into a PeptideSearchHit once protein, peptide and score are
 * supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MsmsImportExport;

namespace LanveLor
{
    public partial class PeaksPepXmlAndMgfSearchHitCreator
    {
        private class MgfFileCache
        {
            private readonly MascotGenericFormatFiles mgfFiles;

            public MgfFileCache(IAskForMgfFile mgfFileSelector)
            {
                mgfFiles = new MascotGenericFormatFiles(mgfFileSelector);
            }

            /// <summary>
            /// Gives null rather than an MgfFile when MascotGenericFormatFiles returns no headers
            /// for the name.
            /// </summary>
            public MgfFile GetFile(string mgfFileName)
            {
                MascotGenericFormatHeaderReader mgfHeaders = mgfFiles.File(mgfFileName);
                return mgfHeaders == null ? null : new MgfFile(mgfHeaders);
            }
        }

        private class MgfFile
        {
            private readonly MascotGenericFormatHeaderReader mgfHeaders;

            public MgfFile(MascotGenericFormatHeaderReader mgfHeaders)
            {
                this.mgfHeaders = mgfHeaders;
            }

            public IMapPeptideIdentificationsToDataInProgenesis GetMatchingMgfEntries(
                IPepXmlSpectrumQuery spectrumQuery,
                IPepXmlSearchHit searchHit)
            {
                // With a proton mass added per charge, a neutral mass of 999.494 at charge 2 gives
                // about 500.7543 m/z.
                MassCharge precursor =
                    MassCharge.FromMolecularMass(spectrumQuery.PrecursorNeutralMass, spectrumQuery.AssumedCharge);
                // An entry matches only when its scan equals the start scan, its charge equals the
                // assumed charge, and its m/z is strictly within 0.001. So 500.7543 passes and
                // 500.7555 fails. ToList means no match gives an empty list, never null.
                return new MapSearchHitsBySequestQueryTitle(
                    mgfHeaders.Entries.Where(mgf => mgf.ScanNumber == spectrumQuery.StartScan &&
                                                    mgf.Charge == spectrumQuery.AssumedCharge &&
                                                    Math.Abs(mgf.Mz - precursor.MZ) < 0.001).
                        Select(mgf => mgf.SequestConventionTitle).ToList(),
                    searchHit);
            }
        }

        private partial class MapSearchHitsBySequestQueryTitle
        {
            private readonly IEnumerable<string> matchedTitles;

            public MapSearchHitsBySequestQueryTitle(IEnumerable<string> matchedTitles, IPepXmlSearchHit searchHit)
            {
                this.matchedTitles = matchedTitles;
                previousAminoAcid = searchHit.PreviousAminoAcid;
                followingAminoAcid = searchHit.FollowingAminoAcid;
            }

            public IEnumerable<PeptideSearchHit> CreateSearchHitsFor(
                ProteinInformation protein,
                PeptideInformation peptide,
                double score)
            {
                // Only a null title list falls back to the single query title; an empty list gives
                // no hits. Each enumeration builds new hit objects.
                return (matchedTitles ?? new[] {sequestConventionQueryTitle}).Select(title => new PeptideSearchHit
                {
                    Title = title, Protein = protein, Peptide = peptide, Score = score,
                    PreviousAminoAcid = previousAminoAcid, FollowingAminoAcid = followingAminoAcid
                });
            }
        }
    }
}
