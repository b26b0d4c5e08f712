using System.Collections.Generic;
using System.IO;
using MsmsImportExport;

namespace LanveLor {
    public class PeaksPepXmlReader {
        readonly IPepXmlQueryTitleReader titleReader;

        /// <summary>
        /// Title lookup goes through MGF files, which the user is asked to locate via the invoker.
        /// </summary>
        public static PeaksPepXmlReader CreateReaderWhichAsksUserForMgfFiles(IInvokeOnParentThread invoker) {
            return new PeaksPepXmlReader(new MgfPepXmlQueryTitleReader(new UseFindMgfFileDialog(invoker)));
        }

        public PeaksPepXmlReader(IPepXmlQueryTitleReader titleReader) {
            this.titleReader = titleReader;
        }

        public IEnumerable<TitledPeptideSearchHit> ReadHits(TextReader reader) {
            // The array lists the score field names PepXmlReader may take as a hit's score; a name
            // missing here is not picked up as a score.
            var t = new PepXmlReader(reader, new[] { "PeaksDenovoScore", "PeaksScore", "xcorr", "Score (%)", "-10lgP" },
                titleReader);
            return t.ReadHits();
        }
    }
}
