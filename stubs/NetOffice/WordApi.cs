// Replacement for NetOffice's WordApi (see Core.cs).
using NetOffice.OfficeApi;
using NetOffice.WordApi.Enums;

namespace NetOffice.WordApi.Enums
{
    public enum WdExportFormat { wdExportFormatPDF = 17, wdExportFormatXPS = 18 }

    public enum WdExportRange { wdExportAllDocument = 0, wdExportSelection = 1 }

    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks = 0, wdExportCreateHeadingBookmarks = 1 }
}

namespace NetOffice.WordApi
{
    public class Application : COMObject
    {
        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Version => Com.Version;

        public Document ActiveDocument => Wrap<Document>(Com.ActiveDocument);

        public CommandBars CommandBars => Wrap<CommandBars>(Com.CommandBars);
    }

    public class Document : COMObject
    {
        public Document(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Name => Com.Name;

        public string Path => Com.Path;

        /// <summary>
        /// The third and fourth arguments go to Range and CreateBookmarks here, whereas NetOffice's
        /// four-argument overload takes OpenAfterExport and OptimizeFor in those places.
        /// </summary>
        public void ExportAsFixedFormat(string outputFileName, WdExportFormat exportFormat, object range, object createBookmarks)
        {
            Com.ExportAsFixedFormat(outputFileName, exportFormat, Range: range, CreateBookmarks: createBookmarks);
        }
    }
}
