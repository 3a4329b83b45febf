// Replacement for NetOffice's ExcelApi (see Core.cs).
using System.Collections;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi;

namespace NetOffice.ExcelApi.Enums
{
    public enum XlFixedFormatType { xlTypePDF = 0, xlTypeXPS = 1 }

    public enum XlSheetVisibility { xlSheetVisible = -1, xlSheetHidden = 0, xlSheetVeryHidden = 2 }
}

namespace NetOffice.ExcelApi
{
    public class Application : COMObject
    {
        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Version => Com.Version;

        public Workbook ActiveWorkbook => Wrap<Workbook>(Com.ActiveWorkbook);

        public object ActiveSheet => Workbook.Sheet(this, Com.ActiveSheet);

        /// <summary>
        /// This stub wraps whatever Excel has selected as a Range, unlike NetOffice, which wraps
        /// the selection as the type it really has.
        /// </summary>
        public object Selection => Wrap<Range>(Com.Selection);

        public CommandBars CommandBars => Wrap<CommandBars>(Com.CommandBars);
    }

    public class Workbook : COMObject
    {
        public Workbook(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Name => Com.Name;

        public string Path => Com.Path;

        public COMCollection<Worksheet> Worksheets => Wrap<COMCollection<Worksheet>>(Com.Worksheets);

        /// <summary>The worksheets and chart sheets.</summary>
        public IEnumerable Sheets
        {
            get
            {
                foreach (object sheet in Com.Sheets)
                    yield return Sheet(this, sheet);
            }
        }

        /// <summary>A sheet wrapped as what it is: a Chart for a chart sheet, else a Worksheet.</summary>
        internal static object Sheet(COMObject parentObject, object comProxy)
        {
            return null == comProxy ? null : comProxy.GetType().Name == "Chart" ? new Chart(parentObject, comProxy) : (object)new Worksheet(parentObject, comProxy);
        }

        public void ExportAsFixedFormat(object type, object filename)
        {
            Com.ExportAsFixedFormat(type, filename);
        }
    }

    public class Worksheet : COMObject
    {
        public Worksheet(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Name => Com.Name;

        public XlSheetVisibility Visible => (XlSheetVisibility)Com.Visible;

        public PageSetup PageSetup => Wrap<PageSetup>(Com.PageSetup);

        public void ExportAsFixedFormat(object type, object filename)
        {
            Com.ExportAsFixedFormat(type, filename);
        }
    }

    public class Chart : COMObject
    {
        public Chart(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Name => Com.Name;

        public XlSheetVisibility Visible => (XlSheetVisibility)Com.Visible;

        public void ExportAsFixedFormat(object type, object filename)
        {
            Com.ExportAsFixedFormat(type, filename);
        }
    }

    public class Range : COMObject
    {
        public Range(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public Worksheet Worksheet => Wrap<Worksheet>(Com.Worksheet);

        public void ExportAsFixedFormat(object type, object filename)
        {
            Com.ExportAsFixedFormat(type, filename);
        }
    }

    public class PageSetup : COMObject
    {
        public PageSetup(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public COMCollection<COMObject> Pages => Wrap<COMCollection<COMObject>>(Com.Pages);
    }
}
