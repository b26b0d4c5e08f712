/*
 * Turns pepXML search hits into peptide search hits by choosing, for each spectrum query, how to
 * map them back to data. SetContext must run before CreateSearchHits for each query, because it
 * stores in a field the mapper that CreateSearchHits then uses. A spectrum that names an .mgf file
 * is matched against that file's entries, which are fetched through a cache. Any other spectrum
 * falls back to matching by its query title.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MsmsImportExport;

namespace LanveLor
{
    public partial class PeaksPepXmlAndMgfSearchHitCreator : ICreatePeptideSearchHits
    {
        private readonly MgfFileCache mgfFiles;
        private IMapPeptideIdentificationsToDataInProgenesis searchHitMapper;

        public PeaksPepXmlAndMgfSearchHitCreator(IAskForMgfFile mgfFileSelector)
        {
            mgfFiles = new MgfFileCache(mgfFileSelector);
        }

        public void SetContext(IPepXmlSpectrumQuery spectrumQuery, IPepXmlSearchHit searchHit)
        {
            // For example, a spectrum value of "C:\data\run1.MGF" yields "run1.MGF", and a value
            // without an .mgf extension yields null.
            var expectedMgfFileName = GetExpectedMgfFileName(spectrumQuery.Spectrum);
            if (expectedMgfFileName == null)
            {
                searchHitMapper = new MapSearchHitsBySequestQueryTitle(spectrumQuery, searchHit);
                return;
            }

            var mgfFile = mgfFiles.GetFile(expectedMgfFileName);
            // Throws rather than falling back to title matching when the named MGF file cannot be
            // obtained.
            if (mgfFile == null) throw SkipFileException.CreateMissingMgfException();

            searchHitMapper = mgfFile.GetMatchingMgfEntries(spectrumQuery, searchHit);
        }

        private static string GetExpectedMgfFileName(string spectrumValue)
        {
            if (!StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(spectrumValue), ".mgf"))
                return null;

            return Path.GetFileName(spectrumValue);
        }

        public IEnumerable<PeptideSearchHit> CreateSearchHits(
            ProteinInformation protein,
            PeptideInformation peptide,
            double score)
        {
            // Throws if SetContext has not been called yet, because searchHitMapper is still null.
            return searchHitMapper.CreateSearchHitsFor(protein, peptide, score);
        }

        private partial class MapSearchHitsBySequestQueryTitle : IMapPeptideIdentificationsToDataInProgenesis
        {
            private readonly string sequestConventionQueryTitle;
            private readonly char previousAminoAcid;
            private readonly char followingAminoAcid;

            public MapSearchHitsBySequestQueryTitle(IPepXmlSpectrumQuery spectrumQuery, IPepXmlSearchHit searchHit)
            {
                sequestConventionQueryTitle = spectrumQuery.Spectrum;
                previousAminoAcid = searchHit.PreviousAminoAcid;
                followingAminoAcid = searchHit.FollowingAminoAcid;
            }
        }
    }
}
