/*
 * Turns a pepXML spectrum query into candidate spectrum titles. If the query's spectrum attribute
 * value does not name an .mgf file, that value itself is the only title. Otherwise the MGF headers
 * for that file are looked up by name, and the titles of entries matching the query's start scan,
 * charge and precursor m/z are returned. An InvalidOperationException raised while setting this up
 * yields no titles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using MsmsImportExport;

namespace LanveLor
{
    public class MgfPepXmlQueryTitleReader : IPepXmlQueryTitleReader
    {
        private static readonly XName startScanAttribute = "start_scan";
        private static readonly XName precursorNeutralMassAttribute = "precursor_neutral_mass";
        private static readonly XName assumedChargeAttribute = "assumed_charge";
        private readonly MascotGenericFormatFiles mgfFiles;
        private readonly SpectrumAttributePepXmlQueryTitleReader spectrumAttributeReader = new SpectrumAttributePepXmlQueryTitleReader();

        public MgfPepXmlQueryTitleReader(IAskForMgfFile mgfFinder)
        {
            mgfFiles = new MascotGenericFormatFiles(mgfFinder);
        }

        public IEnumerable<string> PossibleTitles(XElement spectrumQuery)
        {
            string fileName = spectrumAttributeReader.SpectrumAttributeValue(spectrumQuery);
            // The comparison ignores case, so ".MGF" also takes the MGF path.
            if (!StringComparer.OrdinalIgnoreCase.Equals(Path.GetExtension(fileName), ".mgf"))
            {
                return new[] {fileName};
            }
            try
            {
                // Only the file-name part is passed on, so "C:\data\run1.mgf" is looked up as
                // "run1.mgf".
                return TitleFromMgf(Path.GetFileName(fileName), spectrumQuery);
            }
            catch (InvalidOperationException)
            {
                return Enumerable.Empty<string>();
            }
        }

        private IEnumerable<string> TitleFromMgf(string mgfFileName, XElement spectrumQuery)
        {
            int startScan = (int) spectrumQuery.RequiredAttributeAsNumber(startScanAttribute);
            int assumedCharge = (int) spectrumQuery.RequiredAttributeAsNumber(assumedChargeAttribute);
            double precursorNeutralMass =
                spectrumQuery.RequiredAttributeAsNumber(precursorNeutralMassAttribute);
            // Neutral mass and charge give the m/z that is compared with each MGF entry's m/z.
            MassCharge precursor = MassCharge.FromMolecularMass(precursorNeutralMass, assumedCharge);
            MascotGenericFormatHeaderReader mgfHeaders = mgfFiles.File(mgfFileName);
            if (mgfHeaders == null)
            {
                throw SkipFileException.CreateMissingMgfException();
            }
            // An entry must match scan and charge exactly, and m/z within 0.001. These filters run
            // only when the caller enumerates the result.
            return mgfHeaders.Entries.Where(mgf => mgf.ScanNumber == startScan && mgf.Charge == assumedCharge).
                Where(mgf => Math.Abs(mgf.Mz - precursor.MZ) < 0.001).
                Select(mgf => mgf.SequestConventionTitle);
        }
    }
}
