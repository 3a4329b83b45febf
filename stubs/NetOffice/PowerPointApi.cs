// Replacement for NetOffice's PowerPointApi (see Core.cs).
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;
using NetOffice.PowerPointApi.Enums;

namespace NetOffice.PowerPointApi.Enums
{
    public enum PpFixedFormatType { ppFixedFormatTypeXPS = 1, ppFixedFormatTypePDF = 2 }

    public enum PpPrintOutputType
    {
        ppPrintOutputSlides = 1,
        ppPrintOutputTwoSlideHandouts = 2,
        ppPrintOutputSixSlideHandouts = 4,
        ppPrintOutputNotesPages = 5
    }

    public enum PpPrintRangeType { ppPrintAll = 1, ppPrintSelection = 2 }
}

namespace NetOffice.PowerPointApi
{
    public class Application : COMObject
    {
        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Version => Com.Version;

        public Presentation ActivePresentation => Wrap<Presentation>(Com.ActivePresentation);

        public DocumentWindow ActiveWindow => Wrap<DocumentWindow>(Com.ActiveWindow);

        public CommandBars CommandBars => Wrap<CommandBars>(Com.CommandBars);
    }

    public class Presentation : COMObject
    {
        public Presentation(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Name => Com.Name;

        public string Path => Com.Path;

        public COMCollection<Slide> Slides => Wrap<COMCollection<Slide>>(Com.Slides);

        public void ExportAsFixedFormat(string path, PpFixedFormatType fixedFormatType, object frameSlides, object outputType, object rangeType)
        {
            Com.ExportAsFixedFormat(path, fixedFormatType, FrameSlides: frameSlides, OutputType: outputType, RangeType: rangeType);
        }
    }

    public class DocumentWindow : COMObject
    {
        public DocumentWindow(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public Selection Selection => Wrap<Selection>(Com.Selection);
    }

    public class Selection : COMObject
    {
        public Selection(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        /// <summary>
        /// This stub returns the selected slides as a plain collection of Slide, unlike NetOffice,
        /// which returns a SlideRange object; enumerating either one yields the slides.
        /// </summary>
        public COMCollection<Slide> SlideRange => Wrap<COMCollection<Slide>>(Com.SlideRange);
    }

    public class Slide : COMObject
    {
        public Slide(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Name => Com.Name;

        public SlideShowTransition SlideShowTransition => Wrap<SlideShowTransition>(Com.SlideShowTransition);

        public Shapes Shapes => Wrap<Shapes>(Com.Shapes);
    }

    public class SlideShowTransition : COMObject
    {
        public SlideShowTransition(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public MsoTriState Hidden => (MsoTriState)Com.Hidden;
    }

    public class Shapes : COMObject
    {
        public Shapes(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public MsoTriState HasTitle => (MsoTriState)Com.HasTitle;

        public Shape Title => Wrap<Shape>(Com.Title);
    }

    public class Shape : COMObject
    {
        public Shape(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public TextFrame TextFrame => Wrap<TextFrame>(Com.TextFrame);
    }

    public class TextFrame : COMObject
    {
        public TextFrame(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public TextRange TextRange => Wrap<TextRange>(Com.TextRange);
    }

    public class TextRange : COMObject
    {
        public TextRange(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
        }

        public string Text => Com.Text;
    }
}
