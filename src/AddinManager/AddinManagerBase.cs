using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.IO;
using Welvitor.OfficeAddin.Net.Common.PDFSettings;

namespace Welvitor.OfficeAddin.Net.AddinManager
{
    /// <summary>
    /// Makes the PDF of the active document through Office's own export, then does on the PDF what the
    /// export has no switch for: bookmarks, link removal and security.
    /// </summary>
    public abstract class AddinManagerBase
    {
        protected AddinManagerBase(SettingsBase settings)
        {
            SettingsCreatePDF = settings;
        }

        public SettingsBase SettingsCreatePDF { get; set; }

        /// <summary>The active document's file name; null when no document is open.</summary>
        protected abstract string DocumentName { get; }

        /// <summary>The active document's folder; empty when it was never saved.</summary>
        protected abstract string DocumentPath { get; }

        /// <summary>Exports the document as the settings say; returns the bookmarks to add (title, page index), or null.</summary>
        protected abstract IList<KeyValuePair<string, int>> Export(string pdfPath);

        /// <summary>Makes the PDF beside the document (the Documents folder for one never saved).</summary>
        public void CreatePDF()
        {
            CreatePDF(false);
        }

        /// <summary>Makes the PDF in a temporary folder and shows a new mail with it attached.</summary>
        public void CreatePDFAndAttach()
        {
            // Display shows the mail for the user to send; nothing is sent from here.
            var pdfPath = CreatePDF(true);
            using (var outlook = new NetOffice.OutlookApi.Application())
            {
                var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
                mail.Subject = DocumentName;
                mail.Attachments.Add(pdfPath);
                mail.Display();
            }
        }

        /// <summary>The modal settings dialog.</summary>
        public void ShowAdvancedSettingsDialog()
        {
            using (var dialog = new SettingsDialog(this))
                dialog.ShowDialog();
        }

        /// <summary>
        /// Returns the PDF's full path. The name is checked before DocumentPath is read, because
        /// the subclasses read the path from the active document with no null check.
        /// </summary>
        private string CreatePDF(bool forMail)
        {
            var name = DocumentName;
            if (null == name)
                throw new InvalidOperationException(UI.Properties.strings.Msg_Error_NoDocument);
            // A mail gets a fresh folder under the temp path, so two documents of the same name
            // never share an attachment path. An unsaved document has an empty path and goes to
            // Documents.
            var folder = forMail
                ? Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName
                : string.IsNullOrEmpty(DocumentPath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : DocumentPath;
            var pdfPath = Path.Combine(folder, Path.GetFileNameWithoutExtension(name) + ".pdf");
            Logger.Log(Logger.Level.Debug, "Creating {0}", pdfPath);

            // Export writes the file first; everything below edits that file in place and saves it
            // over itself.
            var bookmarks = Export(pdfPath);
            using (var pdf = PdfReader.Open(pdfPath, PdfDocumentOpenMode.Modify))
            {
                if (null != bookmarks)
                {
                    // Page indexes are zero-based into the exported PDF; an index past its last
                    // page throws.
                    foreach (var bookmark in bookmarks)
                        pdf.Outlines.Add(bookmark.Key, pdf.Pages[bookmark.Value]);
                }
                if (!SettingsCreatePDF.ConvertLinks)
                    RemoveLinks(pdf);
                // Security is set last, just before Save, since the encryption is applied when the
                // document is saved.
                if (SettingsCreatePDF.CreationSecure)
                    Secure(pdf);
                pdf.Save(pdfPath);
            }
            return pdfPath;
        }

        private static void RemoveLinks(PdfDocument pdf)
        {
            foreach (var page in pdf.Pages)
            {
                // ToList copies the links first, so removing them does not change the collection
                // being enumerated.
                foreach (var link in page.Annotations.OfType<PdfAnnotation>().Where(a => a.Elements.GetName("/Subtype") == "/Link").ToList())
                    page.Annotations.Remove(link);
            }
        }

        /// <summary>An owner password no one knows: the PDF opens, but cannot be edited or copied from.</summary>
        private static void Secure(PdfDocument pdf)
        {
            // Only an owner password is set, so opening asks for none. A new Guid each time means
            // the password is kept nowhere.
            pdf.SecuritySettings.OwnerPassword = Guid.NewGuid().ToString("N");
            pdf.SecuritySettings.PermitModifyDocument = false;
            pdf.SecuritySettings.PermitExtractContent = false;
            pdf.SecuritySettings.PermitAnnotations = false;
            pdf.SecuritySettings.PermitAssembleDocument = false;
        }
    }
}
