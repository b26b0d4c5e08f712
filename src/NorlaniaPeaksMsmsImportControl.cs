/*
 * Exposes an exported import method that lets the user pick one or more pepXML files and turns
 * them into imported search hits. It builds a reader that pairs pepXML hits with MGF spectra
 * before showing the dialog, then passes the chosen file names to the importer.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using MsmsImportExport;

namespace LanveLor
{
    public static class NorlaniaPeaksMsmsImportControl
    {
        [Export("Nonlinear.Rothbury.Lcms.ProteinIdImportMethod2")]
        [ExportMetadata("Title", "Peaks (.mgf & pepXml)")]
        [ExportMetadata("Identifier", "NorlaniaPeaksStudioPepXml")]
        [ExportMetadata("MsmsExportMethod", "MgfFileBuiltIn")]
        public static IEnumerable<IDictionary<string, object>> ImportPepXml()
        {
            var fileDialog = new OpenFileDialog
            {
                Filter = "Peaks pepXML (*.xml) | *.xml|All files (*.*)|*.*",
                Title = "Import search results",
                Multiselect = true,
                SupportMultiDottedExtensions = true
            };

            var pepXmlReader = new PeaksPepXmlReader(
                new PeaksPepXmlAndMgfSearchHitCreator(
                    new MgfFileOpener(new TrustWeWillRemainOnTheUiThread())));

            // Returns null, not an empty sequence, when the user cancels, so callers must handle
            // null.
            if (fileDialog.ShowDialog() != DialogResult.OK) return null;

            return new HitsImporter(pepXmlReader).Import(fileDialog.FileNames);
        }
    }
}
