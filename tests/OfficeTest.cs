/*
 * Base for tests that each get a fresh temporary folder holding copies of the .txt examples and a
 * config location of their own, then start an Office host on a document there and inspect the PDFs
 * it writes. Parallel runs are disabled because the constructor sets a process-wide environment
 * variable. Dispose deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Office;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welvitor.Tests
{
    /// <summary>Runs the add-in in the Office stand-in, on copies of the examples, with settings of its own.</summary>
    public abstract class OfficeTest : IDisposable
    {
        /// <summary>
        /// The GUID makes the folder unique per test instance, and the field initializer creates it
        /// before the constructor runs.
        /// </summary>
        protected readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welvitor-" + Guid.NewGuid().ToString("N"))).FullName;

        protected OfficeTest()
        {
            // Settings written under the XDG config location land inside this test's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Folder, "config"));
            // Every .txt beside the test binaries is copied, so tests change copies rather than
            // the originals.
            foreach (var example in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.txt"))
                File.Copy(example, Path.Combine(Folder, Path.GetFileName(example)));
        }

        protected Host Start(string application, string document, string version = "16")
        {
            // A null document stays null, and the version gains ".0", so "16" becomes "16.0".
            var host = new Host(application, null == document ? null : Path.Combine(Folder, document), version + ".0");
            host.Start();
            return host;
        }

        /// <summary>Starts the host, does the actions and shuts the add-in down.</summary>
        protected Host Run(string application, string document, params string[] actions)
        {
            var host = Start(application, document);
            foreach (var action in actions)
                host.Do(action);
            host.Stop();
            return host;
        }

        protected PdfDocument Pdf(string name)
        {
            return PdfReader.Open(Path.Combine(Folder, name), PdfDocumentOpenMode.Import);
        }

        /// <summary>The content streams of all pages.</summary>
        protected static string Text(PdfDocument pdf)
        {
            // UnfilteredValue decodes each stream, and the ASCII decoding turns any non-ASCII byte
            // into '?'.
            return string.Concat(pdf.Pages.Cast<PdfPage>().SelectMany(page => page.Contents.Elements)
                .Select(item => Encoding.ASCII.GetString(((PdfDictionary)((PdfReference)item).Value).Stream.UnfilteredValue)));
        }

        /// <summary>Each bookmark as title@page index.</summary>
        protected static string Bookmarks(PdfDocument pdf)
        {
            var pages = pdf.Pages.Cast<PdfPage>().ToList();
            // Only top-level outlines are listed, for example "Intro@0,Summary@2". A destination
            // outside the page list gives -1.
            return string.Join(",", pdf.Outlines.Select(outline => outline.Title + "@" + pages.IndexOf(outline.DestinationPage)));
        }

        protected class Control : NetOffice.OfficeApi.IRibbonControl
        {
            public string Id => "Unknown";
        }

        public void Dispose()
        {
            // The delete is recursive, so it also removes the config folder and any output.
            Directory.Delete(Folder, true);
        }
    }
}
