/*
 * Makes Excel's PDF for AddinManagerBase. Export picks what to export by
 * SettingsExcel.PrintingView and has Excel write it to the given path. It then lists a bookmark
 * for each exported sheet as a pair of sheet name and zero-based page index, and the base class
 * adds these to the PDF's outline after the export. When ConvertSheetsToBookmarks is off, Export
 * returns null and the base adds no bookmarks. Every property reads through the connect object, so
 * the workbook, sheet and selection are whatever is active at the moment of the call.
 */
using System.Collections.Generic;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    public class AddinManagerExcel : AddinManagerBase
    {
        private readonly ConnectExcel connect;

        public AddinManagerExcel(ConnectExcel connect) : base(new SettingsExcel())
        {
            this.connect = connect;
        }

        /// <summary>
        /// Read again on each access, so it follows the active workbook; it is null when no
        /// workbook is open.
        /// </summary>
        private Workbook Workbook => connect.ExcelApplication.ActiveWorkbook;

        /// <summary>
        /// The null-conditional lets the base class detect "no workbook" through a null name and
        /// throw its no-document error before anything else reads Workbook.
        /// </summary>
        protected override string DocumentName => Workbook?.Name;

        /// <summary>
        /// There is no null check here: the base class reads the path only after DocumentName has
        /// turned out non-null, and it does not read it at all for a mail attachment.
        /// </summary>
        protected override string DocumentPath => Workbook.Path;

        /// <summary>The active sheet, the workbook or the selection, by PrintingView; a bookmark at each exported sheet's first page (a chart sheet prints on one).</summary>
        protected override IList<KeyValuePair<string, int>> Export(string pdfPath)
        {
            // The cast holds because the constructor passes a SettingsExcel, and both Load and the
            // settings dialog's Clone keep the runtime type.
            var settings = (SettingsExcel)SettingsCreatePDF;
            var bookmarks = new List<KeyValuePair<string, int>>();
            switch (settings.PrintingView)
            {
                case SheetsLayout.Workbook:
                    Workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, pdfPath);
                    // Running page index: each visible sheet's bookmark points at its first page,
                    // which is the sum of the pages of the visible sheets before it. For example,
                    // sheets A (3 pages), B (hidden) and C (a chart) give A at 0 and C at 3.
                    var page = 0;
                    foreach (dynamic sheet in Workbook.Sheets)
                    {
                        // Hidden and very hidden sheets get no bookmark and do not advance the
                        // page index.
                        if (sheet.Visible != XlSheetVisibility.xlSheetVisible)
                            continue;
                        bookmarks.Add(new KeyValuePair<string, int>(sheet.Name, page));
                        // A chart sheet counts as one page; a worksheet adds the page count of its
                        // PageSetup.
                        page += sheet is Chart ? 1 : sheet.PageSetup.Pages.Count;
                    }
                    break;
                case SheetsLayout.Selection:
                    // The selection must be a cell range for this cast; its bookmark is named
                    // after the range's sheet and sits on page 0.
                    var range = (Range)connect.ExcelApplication.Selection;
                    range.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, pdfPath);
                    bookmarks.Add(new KeyValuePair<string, int>(range.Worksheet.Name, 0));
                    break;
                default:
                    // The active sheet is held as dynamic because it can be a Worksheet or a
                    // Chart, and both have Name and ExportAsFixedFormat. This default branch also
                    // covers ActiveSheets and any other PrintingView value.
                    var activeSheet = (dynamic)connect.ExcelApplication.ActiveSheet;
                    activeSheet.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, pdfPath);
                    bookmarks.Add(new KeyValuePair<string, int>(activeSheet.Name, 0));
                    break;
            }
            // The list is built either way; null tells the base class to add no outline entries.
            return settings.ConvertSheetsToBookmarks ? bookmarks : null;
        }
    }
}
