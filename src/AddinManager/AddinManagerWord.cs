/*
 * Makes Word's PDF for AddinManagerBase by exporting the document or the selection, depending on
 * the data source. Word itself writes the heading bookmarks into the PDF when
 * ConvertHeadingStylesToBookmarks is set. Export returns null so that the base class adds no
 * outline entries of its own, yet still removes links and applies security as the settings say.
 */
using System.Collections.Generic;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    public class AddinManagerWord : AddinManagerBase
    {
        private readonly ConnectWord connect;

        public AddinManagerWord(ConnectWord connect) : base(new SettingsWord())
        {
            this.connect = connect;
        }

        private Document Document => connect.WordApplication.ActiveDocument;

        protected override string DocumentName => Document?.Name;

        /// <summary>
        /// This is read only after DocumentName has come back non-null, so Document is not null
        /// here.
        /// </summary>
        protected override string DocumentPath => Document.Path;

        /// <summary>The document or the selection; Word makes the heading bookmarks itself.</summary>
        protected override IList<KeyValuePair<string, int>> Export(string pdfPath)
        {
            var settings = (SettingsWord)SettingsCreatePDF;
            // Only SelectedText exports the selection; every other data source exports the whole
            // document.
            Document.ExportAsFixedFormat(pdfPath, WdExportFormat.wdExportFormatPDF,
                range: settings.PDFDataSource == PDFDataSource.SelectedText ? WdExportRange.wdExportSelection : WdExportRange.wdExportAllDocument,
                createBookmarks: settings.ConvertHeadingStylesToBookmarks ? WdExportCreateBookmarks.wdExportCreateHeadingBookmarks : WdExportCreateBookmarks.wdExportCreateNoBookmarks);
            // null keeps the base class from adding a second set of bookmarks on top of Word's.
            return null;
        }
    }
}
