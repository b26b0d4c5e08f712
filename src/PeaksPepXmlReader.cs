/*
 * Reads peptide search hits from pepXML text by building a PepXmlReader with a fixed list of score
 * names and one of two hit sources, whichever the chosen constructor supplied.
 */
using System.Collections.Generic;
using System.IO;
using MsmsImportExport;

namespace LanveLor {
    public class PeaksPepXmlReader {
        readonly IPepXmlQueryTitleReader titleReader;
        readonly ICreatePeptideSearchHits searchHitCreator;

        public static PeaksPepXmlReader CreateReaderWhichAsksUserForMgfFiles(IInvokeOnParentThread invoker) {
            return new PeaksPepXmlReader(new MgfPepXmlQueryTitleReader(new UseFindMgfFileDialog(invoker)));
        }

        public PeaksPepXmlReader(IPepXmlQueryTitleReader titleReader) {
            this.titleReader = titleReader;
        }

        public PeaksPepXmlReader(ICreatePeptideSearchHits searchHitCreator) {
            this.searchHitCreator = searchHitCreator;
        }

        public IEnumerable<TitledPeptideSearchHit> ReadHits(TextReader reader) {
            var scoreNames = new[] { "PeaksDenovoScore", "PeaksScore", "xcorr", "Score (%)", "-10lgP" };
            // Each constructor sets only its own field, so a null creator means this instance was
            // built around a title reader.
            var pepXmlReader = searchHitCreator != null
                ? new PepXmlReader(reader, scoreNames, searchHitCreator)
                : new PepXmlReader(reader, scoreNames, titleReader);
            return pepXmlReader.ReadHits();
        }
    }
}
