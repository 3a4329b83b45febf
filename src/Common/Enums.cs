namespace Welvitor.OfficeAddin.Net.Common.Enums
{
    /// <summary>Office's major version numbers.</summary>
    public enum OfficeVersion
    {
        /// <summary>
        /// The values are the major number that Application.Version starts with; there is no 13.
        /// Code compares them with &lt;, so the order counts.
        /// </summary>
        Office2003 = 11,
        Office2007 = 12,
        Office2010 = 14,
        Office2013 = 15,
        Office2016 = 16
    }

    /// <summary>What a PDF is made of.</summary>
    public enum PDFDataSource
    {
        OpenDocument,
        SelectedText,
        FolderName,
        Attachments
    }

    /// <summary>PowerPoint's page layouts; the order is the ribbon drop-down's.</summary>
    public enum enSlidesLayout
    {
        /// <summary>
        /// The values index OutputTypes and SlidesPerPage in AddinManagerPowerPoint.
        /// </summary>
        SingleSlides,
        TwoSlideHandouts,
        SixSlideHandouts,
        Notes
    }
}

namespace Welvitor.PdfCommon.Net.Enums.Creator.Preprocessing
{
    /// <summary>What of a workbook goes into the PDF; the order is the ribbon drop-down's.</summary>
    public enum SheetsLayout
    {
        /// <summary>
        /// The values are the drop-down's item indexes: DropDownAction casts the index to this
        /// type, and the item IDs end in it.
        /// </summary>
        ActiveSheets,
        Workbook,
        Selection
    }
}
