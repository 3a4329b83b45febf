/*
 * Makes PowerPoint's PDF for AddinManagerBase. It exports the whole presentation or the selected
 * slides, with the frame and output layout taken from SettingsPowerPoint. When AddBookmarks is on,
 * it then lists one bookmark per slide that is not hidden, at the page that slide lands on given
 * how many slides the layout puts on a page. The base class adds those bookmarks to the PDF after
 * the export.
 */
using System.Collections;
using System.Collections.Generic;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi;
using NetOffice.PowerPointApi.Enums;
using Welvitor.OfficeAddin.Net.Common.Enums;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    public class AddinManagerPowerPoint : AddinManagerBase
    {
        /// <summary>Office's output type and the slides on a page, for each enSlidesLayout.</summary>
        internal static readonly PpPrintOutputType[] OutputTypes =
        {
            PpPrintOutputType.ppPrintOutputSlides, PpPrintOutputType.ppPrintOutputTwoSlideHandouts,
            PpPrintOutputType.ppPrintOutputSixSlideHandouts, PpPrintOutputType.ppPrintOutputNotesPages
        };
        /// <summary>
        /// Both arrays are indexed by (int)SlidesLayout, so their order must follow enSlidesLayout:
        /// SingleSlides is 1 per page, TwoSlideHandouts 2, SixSlideHandouts 6 and Notes 1. A new
        /// layout needs an entry in both arrays.
        /// </summary>
        internal static readonly int[] SlidesPerPage = { 1, 2, 6, 1 };

        private readonly ConnectPowerPoint connect;

        public AddinManagerPowerPoint(ConnectPowerPoint connect) : base(new SettingsPowerPoint())
        {
            this.connect = connect;
        }

        private Presentation Presentation => connect.PowerPointApplication.ActivePresentation;

        /// <summary>
        /// A null name means no open presentation; the base class then throws before
        /// Presentation.Path is read.
        /// </summary>
        protected override string DocumentName => Presentation?.Name;

        protected override string DocumentPath => Presentation.Path;

        /// <summary>The presentation or the selected slides; a bookmark per exported (not hidden) slide, titled with its title or else its name, at its page.</summary>
        protected override IList<KeyValuePair<string, int>> Export(string pdfPath)
        {
            var settings = (SettingsPowerPoint)SettingsCreatePDF;
            // Only SelectedText exports the selection; every other data source exports all slides.
            var selection = settings.PDFDataSource == PDFDataSource.SelectedText;
            Presentation.ExportAsFixedFormat(pdfPath, PpFixedFormatType.ppFixedFormatTypePDF,
                frameSlides: settings.FrameSlides ? MsoTriState.msoTrue : MsoTriState.msoFalse,
                outputType: OutputTypes[(int)settings.SlidesLayout],
                rangeType: selection ? PpPrintRangeType.ppPrintSelection : PpPrintRangeType.ppPrintAll);
            // The PDF is already written at this point; null only stops bookmarks from being
            // added.
            if (!settings.AddBookmarks)
                return null;

            var bookmarks = new List<KeyValuePair<string, int>>();
            // This is the same slide set the export's range type chose, so the bookmarks match the
            // exported pages.
            IEnumerable slides = selection ? (IEnumerable)connect.PowerPointApplication.ActiveWindow.Selection.SlideRange : Presentation.Slides;
            foreach (Slide slide in slides)
            {
                // Hidden slides get no bookmark. Because the page comes from bookmarks.Count, they
                // also take up no page position.
                if (slide.SlideShowTransition.Hidden == MsoTriState.msoTrue)
                    continue;
                // The page is the number of bookmarks already added divided by the slides per
                // page, using integer division. With six-slide handouts, the first six visible
                // slides land on page 0 and the seventh on 6 / 6 = page 1. The bookmark's title is
                // the slide's title text, or the slide's name when it has no title.
                bookmarks.Add(new KeyValuePair<string, int>(slide.Shapes.HasTitle == MsoTriState.msoTrue ? slide.Shapes.Title.TextFrame.TextRange.Text : slide.Name, bookmarks.Count / SlidesPerPage[(int)settings.SlidesLayout]));
            }
            return bookmarks;
        }
    }
}
