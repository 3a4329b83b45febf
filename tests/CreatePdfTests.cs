/*
 * Drives PDF creation in each host and opens the written PDF to check it. Actions go either
 * through Run, as a user would, or by setting the manager's settings and calling CreatePDF
 * directly. Checks cover the text, bookmarks given as "Title@pageIndex", comma-joined, link
 * annotations, page count and security flags. Further tests cover the mail of Create PDF and
 * Email, the refusal with no open document, and the settings dialog, which edits a copy of the
 * settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Outlook;
using Welvitor.OfficeAddin.Net.AddinManager;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;
using Welvitor.OfficeAddin.Net.Connect;
using Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing;
using Xunit;

namespace Welvitor.Tests
{
    /// <summary>The PDFs, the mail and the settings dialog.</summary>
    public class CreatePdfTests : OfficeTest
    {
        [Theory]
        [InlineData(0, "(Interest 20)", "Rent", "Income@0")]
        [InlineData(1, "(Rent 1000)", "-", "Income@0,Costs@1")]
        [InlineData(2, "(Interest 20)", "Salary", "Income@0")]
        public void ExcelMakesThePdfOfWhatTheIncludeDropDownSays(int include, string present, string absent, string bookmarks)
        {
            // Expected text is in parentheses because each line sits in the PDF content as a
            // "(...)" string operand, so "(Interest 20)" matches one whole line.
            Run("excel", "Budget.txt", "select:Excel_Settings_Include_ComboBox=" + include, "click:Button_CreatePDF");
            using (var pdf = Pdf("Budget.pdf"))
            {
                Assert.Contains(present, Text(pdf));
                Assert.DoesNotContain(absent, Text(pdf));
                Assert.Equal(bookmarks, Bookmarks(pdf));
            }
        }

        [Theory]
        [InlineData(SheetsLayout.Workbook, "Chart@0,Income@1")]
        [InlineData(SheetsLayout.ActiveSheets, "Chart@0")]
        public void ExcelBookmarksChartSheetsAndSkipsHiddenSheets(SheetsLayout layout, string bookmarks)
        {
            // Three sheets: a chart sheet, a hidden sheet and a worksheet, with no selected line;
            // the active sheet is therefore the first one, Chart. With Workbook the two visible
            // sheets give Chart@0 and Income@1, since a chart takes one page; ActiveSheets gives
            // only Chart@0.
            File.WriteAllText(Path.Combine(Folder, "Sales.txt"), "# Chart\nis: chart\nSales by month\n# Hidden\nis: hidden\nSecret\n# Income\nSalary 3000\n");
            var manager = ((ConnectExcel)Start("excel", "Sales.txt").AddIn).AddinManager;
            ((SettingsExcel)manager.SettingsCreatePDF).PrintingView = layout;
            manager.CreatePDF();
            using (var pdf = Pdf("Sales.pdf"))
            {
                Assert.Equal(bookmarks, Bookmarks(pdf));
                Assert.DoesNotContain("Secret", Text(pdf));
            }
        }

        [Fact]
        public void WordMakesThePdfOfTheDocumentWithHeadingBookmarksAndLinks()
        {
            Run("word", "Report.txt", "click:Button_CreatePDF");
            using (var pdf = Pdf("Report.pdf"))
            {
                Assert.Contains("(Sales grew.)", Text(pdf));
                Assert.Equal("Introduction@0,Results@0", Bookmarks(pdf));
                // Exactly one link annotation is expected on the first page.
                Assert.Equal(1, pdf.Pages[0].Annotations.Count);
            }
        }

        [Fact]
        public void LinksAreRemovedWhenConvertLinksIsOff()
        {
            Run("word", "Report.txt", "check:Office_Settings_Links_CheckBox", "click:Button_CreatePDF");
            using (var pdf = Pdf("Report.pdf"))
            {
                // With links off, the address stays as text but gets no annotation.
                Assert.Contains("https://example.org/report", Text(pdf));
                Assert.Equal(0, pdf.Pages[0].Annotations.Count);
            }
        }

        [Theory]
        [InlineData("excel", "Budget", "check:Excel_Settings_SheetsToBookmarks_CheckBox")]
        [InlineData("word", "Report", "check:Word_Settings_HeadingToBookmarks_CheckBox")]
        [InlineData("powerpoint", "Talk", "check:PowerPoint_Settings_AddBookmarks_CheckBox")]
        public void ABookmarkSettingTurnedOffLeavesThePdfWithoutBookmarks(string application, string document, string action)
        {
            Run(application, document + ".txt", action, "click:Button_CreatePDF");
            using (var pdf = Pdf(document + ".pdf"))
                Assert.Equal("", Bookmarks(pdf));
        }

        [Theory]
        [InlineData(0, 3, "Welcome@0,Plans@1,Questions@2")]
        [InlineData(1, 2, "Welcome@0,Plans@0,Questions@1")]
        [InlineData(2, 1, "Welcome@0,Plans@0,Questions@0")]
        [InlineData(3, 3, "Welcome@0,Plans@1,Questions@2")]
        public void PowerPointLaysTheSlidesOutAsTheLayoutDropDownSays(int layout, int pages, string bookmarks)
        {
            // Layout 0 gives one slide per page, 1 two per page, 2 six per page and 3 notes pages;
            // with three slides and two per page, pages start at slides 0 and 2, hence 2 pages and
            // Questions@1.
            Run("powerpoint", "Talk.txt", "select:PowerPoint_Settings_Layout_ComboBox=" + layout, "click:Button_CreatePDF");
            using (var pdf = Pdf("Talk.pdf"))
            {
                Assert.Equal(pages, pdf.PageCount);
                Assert.Equal(bookmarks, Bookmarks(pdf));
                // Only notes pages carry the slide's notes text.
                Assert.Equal(layout == 3, Text(pdf).Contains("(Greet the audience.)"));
                // " re S" is the rectangle stroke written for a frame; frames are off by default.
                Assert.DoesNotContain(" re S", Text(pdf));
            }
        }

        [Fact]
        public void PowerPointBookmarksTheShownSlidesAndNamesThoseWithoutATitle()
        {
            // Four slides: Draft is hidden, and Photo has no title placeholder.
            File.WriteAllText(Path.Combine(Folder, "Deck.txt"), "# Welcome\n# Draft\nis: hidden\nNot yet\n# Photo\nis: untitled\n# Questions\n");
            var manager = ((ConnectPowerPoint)Start("powerpoint", "Deck.txt").AddIn).AddinManager;
            manager.CreatePDF();
            using (var pdf = Pdf("Deck.pdf"))
            {
                Assert.Equal(3, pdf.PageCount);
                // Draft is dropped, so three pages; Photo has no title, so its bookmark is its
                // slide name, Slide3, counted in the full slide list, Draft included.
                Assert.Equal("Welcome@0,Slide3@1,Questions@2", Bookmarks(pdf));
            }
        }

        [Theory]
        [InlineData("word", "Report", "click:Button_CreatePDFFromTextSelected", "(This sentence is selected.)", "Sales")]
        [InlineData("powerpoint", "Talk", "click:ContextMenuTextCreatePDFFromSelectedText", "(Next year's plans)", "Welcome")]
        public void FromSelectedTextOnlyTheSelectionGoesIntoThePdf(string application, string document, string action, string present, string absent)
        {
            var host = Run(application, document + ".txt", "check:" + (application == "word" ? "Office_Settings_Links_CheckBox" : "PowerPoint_Settings_FrameSlides_CheckBox"), action);
            // After a selection export, the main button's text mentions the selection.
            Assert.Contains("from selected text", host.Shown["Button_CreatePDF"]);
            using (var pdf = Pdf(document + ".pdf"))
            {
                Assert.Contains(present, Text(pdf));
                Assert.DoesNotContain(absent, Text(pdf));
                Assert.Equal(application == "powerpoint", Text(pdf).Contains(" re S"));
            }
        }

        [Fact]
        public void CreatePdfAndEmailShowsAMailWithThePdfAttached()
        {
            Run("excel", "Budget.txt", "click:Button_CreatePDFAndEmail");
            var mail = MailItem.Displayed.Last();
            Assert.Equal("Budget.txt", mail.Subject);
            // The only attachment is the path of the PDF, as a string.
            var attached = (string)mail.Attachments.Single();
            Assert.Equal("Budget.pdf", Path.GetFileName(attached));
            // The PDF goes to a folder other than the document's.
            Assert.NotEqual(Folder, Path.GetDirectoryName(attached));
            Assert.True(File.Exists(attached));
        }

        [Fact]
        public void ASecurePdfForbidsEditingAndCopying()
        {
            var manager = ((ConnectWord)Start("word", "Report.txt").AddIn).AddinManager;
            // Set directly on the settings; the PDF must then forbid editing and copying but still
            // allow printing.
            manager.SettingsCreatePDF.CreationSecure = true;
            manager.CreatePDF();
            using (var pdf = Pdf("Report.pdf"))
            {
                Assert.False(pdf.SecuritySettings.PermitModifyDocument);
                Assert.False(pdf.SecuritySettings.PermitExtractContent);
                Assert.True(pdf.SecuritySettings.PermitPrint);
            }
        }

        [Fact]
        public void WithNoOpenDocumentTheManagerRefusesAndWritesNothing()
        {
            // A null document means the host starts with nothing open.
            var manager = ((ConnectPowerPoint)Start("powerpoint", null).AddIn).AddinManager;
            Assert.Throws<InvalidOperationException>(() => manager.CreatePDF());
            Assert.Empty(Directory.GetFiles(Folder, "*.pdf"));
        }

        [Fact]
        public void TheSettingsDialogAppliesItsCopyOnOkAndDropsItOnCancel()
        {
            var manager = ((ConnectExcel)Start("excel", "Budget.txt").AddIn).AddinManager;
            var original = manager.SettingsCreatePDF;
            // Cancel runs first while the original is still in place; OK then swaps in the
            // dialog's copy, so the original is never edited.
            foreach (var ok in new[] { false, true })
            {
                using (var dialog = new SettingsDialog(manager))
                {
                    dialog.Show();
                    // The grid edits the dialog's copy, not the manager's settings.
                    var copy = (SettingsExcel)dialog.Controls.OfType<PropertyGrid>().Single().SelectedObject;
                    copy.ConvertLinks = false;
                    (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                    Assert.Same(ok ? copy : original, manager.SettingsCreatePDF);
                }
            }
            // The original is unchanged, while the applied copy carries the edit.
            Assert.True(original.ConvertLinks);
            Assert.False(manager.SettingsCreatePDF.ConvertLinks);
        }
    }
}
