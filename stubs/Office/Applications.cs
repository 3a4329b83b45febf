// Stand-in for Excel, Word, PowerPoint and Outlook (see Program.cs): just the members that NetOffice forwards to.
using System;
using System.Collections.Generic;
using System.Linq;
using Office;

namespace Office
{
    public class OfficeApplication
    {
        public string Version { get; set; }

        public CommandBars CommandBars { get; protected set; }
    }

    /// <summary>Office's object for the loaded add-in.</summary>
    public class COMAddIn
    {
        public object Object { get; set; }
    }

    /// <summary>An open document: its file's name and folder, and its parts.</summary>
    public class OfficeDocument
    {
        public OfficeDocument(string file)
        {
            Name = System.IO.Path.GetFileName(file);
            Path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file));
            Parts = Part.Read(file);
        }

        public string Name { get; }

        public string Path { get; }

        public List<Part> Parts { get; }
    }

    public class CommandBars : List<CommandBar>
    {
        public CommandBars(string menuBar)
        {
            base.Add(new CommandBar(this, menuBar));
        }

        public CommandBar this[object name] => this.First(bar => bar.Name == (string)name);

        /// <summary>
        /// Here Position, MenuBar and Temporary are ignored, and a name already in use gets a
        /// second bar; Office raises an error for a duplicate name.
        /// </summary>
        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            var bar = new CommandBar(this, (string)Name);
            base.Add(bar);
            return bar;
        }
    }

    public class CommandBar
    {
        private readonly CommandBars owner;

        public CommandBar(CommandBars owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public string Name { get; }

        public bool Visible { get; set; }

        public CommandBarControls Controls { get; } = new CommandBarControls();

        /// <summary>
        /// Only this bar's direct controls are searched, by tag alone; Office with Recursive true
        /// also looks inside pop-up menus.
        /// </summary>
        public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
        {
            return Controls.FirstOrDefault(control => control.Tag == (string)Tag);
        }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    public class CommandBarControls : List<CommandBarControl>
    {
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            var control = new CommandBarControl(this, Convert.ToInt32(Type));
            base.Add(control);
            return control;
        }
    }

    /// <summary>A button (1) or a pop-up menu (10).</summary>
    public class CommandBarControl
    {
        private readonly CommandBarControls owner;

        public CommandBarControl(CommandBarControls owner, int type)
        {
            this.owner = owner;
            Type = type;
        }

        public int Type { get; }

        public string Caption { get; set; }

        public string Tag { get; set; }

        public string TooltipText { get; set; }

        public bool Visible { get; set; }

        public object Style { get; set; }

        public object Picture { get; set; }

        public object Mask { get; set; }

        public CommandBarControls Controls { get; } = new CommandBarControls();

#pragma warning disable 67 // raised by a click, which Mono never reaches: the picture step fails first
        public event Action Click;
#pragma warning restore 67

        public void Delete()
        {
            owner.Remove(this);
        }
    }
}

namespace Excel
{
    public class Application : OfficeApplication
    {
        public Application()
        {
            CommandBars = new CommandBars("Worksheet Menu Bar");
        }

        public Workbook ActiveWorkbook { get; private set; }

        /// <summary>
        /// The first sheet with selected lines counts as active, else the first sheet; Excel
        /// returns the sheet the user is on.
        /// </summary>
        public Worksheet ActiveSheet => ActiveWorkbook?.Sheets.FirstOrDefault(sheet => sheet.Part.Selected.Any()) ?? ActiveWorkbook?.Sheets[0];

        /// <summary>The selected cells of the active sheet.</summary>
        public Range Selection => null == ActiveWorkbook ? null : new Range(ActiveSheet);

        public void Open(string file)
        {
            ActiveWorkbook = new Workbook(file);
        }
    }

    public class Workbook : OfficeDocument
    {
        public Workbook(string file) : base(file)
        {
            Sheets = Parts.Select(part => part.Is.Contains("chart") ? new Chart(part) : new Worksheet(part)).ToList();
        }

        /// <summary>The worksheets and the chart sheets, in order.</summary>
        public List<Worksheet> Sheets { get; }

        /// <summary>The worksheets, hidden ones too; no chart sheets.</summary>
        public List<Worksheet> Worksheets => Sheets.Where(sheet => !(sheet is Chart)).ToList();

        /// <summary>The visible sheets.</summary>
        public void ExportAsFixedFormat(object Type, object Filename)
        {
            // Type is ignored, so this stub always writes a PDF; Excel writes XPS for type 1.
            ExportPage.Write(Filename, Sheets.Where(sheet => sheet.Visible == -1).SelectMany(sheet => sheet.Pages()).ToList(), new KeyValuePair<string, int>[0]);
        }
    }

    public class Worksheet
    {
        public Worksheet(Part part)
        {
            Part = part;
        }

        public Part Part { get; }

        public string Name => Part.Title;

        /// <summary>-1: visible, 0: hidden.</summary>
        public int Visible => Part.Is.Contains("hidden") ? 0 : -1;

        public PageSetup PageSetup => new PageSetup(Pages().Count);

        public virtual List<ExportPage> Pages()
        {
            return ExportPage.Paginate(Part.Lines);
        }

        public void ExportAsFixedFormat(object Type, object Filename)
        {
            ExportPage.Write(Filename, Pages(), new KeyValuePair<string, int>[0]);
        }
    }

    /// <summary>A chart sheet: its lines on one page.</summary>
    public class Chart : Worksheet
    {
        public Chart(Part part) : base(part)
        {
        }

        public override List<ExportPage> Pages()
        {
            return ExportPage.Paginate(Part.Lines).Take(1).ToList();
        }
    }

    public class PageSetup
    {
        public PageSetup(int pages)
        {
            Pages = Enumerable.Range(1, pages).ToList();
        }

        public List<int> Pages { get; }
    }

    public class Range
    {
        public Range(Worksheet worksheet)
        {
            Worksheet = worksheet;
        }

        public Worksheet Worksheet { get; }

        public void ExportAsFixedFormat(object Type, object Filename)
        {
            ExportPage.Write(Filename, ExportPage.Paginate(Worksheet.Part.Selected), new KeyValuePair<string, int>[0]);
        }
    }
}

namespace Word
{
    public class Application : OfficeApplication
    {
        public Application()
        {
            CommandBars = new CommandBars("Menu Bar");
        }

        public Document ActiveDocument { get; private set; }

        public void Open(string file)
        {
            ActiveDocument = new Document(file);
        }
    }

    public class Document : OfficeDocument
    {
        public Document(string file) : base(file)
        {
        }

        /// <summary>Range 1: the selection only. CreateBookmarks 1: a bookmark at each heading.</summary>
        public void ExportAsFixedFormat(string OutputFileName, object ExportFormat, object Range, object CreateBookmarks)
        {
            var lines = new List<string>();
            var bookmarks = new List<KeyValuePair<string, int>>();
            foreach (var part in Parts)
            {
                // Word's other ranges, such as the current page (2), export the whole document in
                // this stub.
                if (Convert.ToInt32(Range) == 1)
                {
                    lines.AddRange(part.Selected);
                    continue;
                }
                if (part.Title.Length > 0)
                {
                    bookmarks.Add(new KeyValuePair<string, int>(part.Title, lines.Count / ExportPage.LinesPerPage));
                    lines.Add(part.Title);
                }
                lines.AddRange(part.Lines);
            }
            // Word's CreateBookmarks 2, bookmarks from the document's own bookmarks, gives none
            // here.
            ExportPage.Write(OutputFileName, ExportPage.Paginate(lines), Convert.ToInt32(CreateBookmarks) == 1 ? bookmarks : new List<KeyValuePair<string, int>>());
        }
    }
}

namespace PowerPoint
{
    public class Application : OfficeApplication
    {
        public Application()
        {
            CommandBars = new CommandBars("Menu Bar");
        }

        public Presentation ActivePresentation { get; private set; }

        public Application ActiveWindow => this;

        public Application Selection => this;

        /// <summary>The slides that hold selected text.</summary>
        public List<Slide> SlideRange => ActivePresentation.Slides.Where(slide => slide.Part.Selected.Any()).ToList();

        public void Open(string file)
        {
            ActivePresentation = new Presentation(this, file);
        }
    }

    public class Presentation : OfficeDocument
    {
        private readonly Application application;

        public Presentation(Application application, string file) : base(file)
        {
            this.application = application;
            Slides = Parts.Select((part, index) => new Slide(part, index)).ToList();
        }

        public List<Slide> Slides { get; }

        /// <summary>OutputType 1: slides, 2 and 4: handouts of two and six, 5: notes pages. RangeType 2: the selection. No hidden slides.</summary>
        public void ExportAsFixedFormat(string Path, object FixedFormatType, object FrameSlides, object OutputType, object RangeType)
        {
            var outputType = Convert.ToInt32(OutputType);
            // Other output types, such as three-slide handouts (3), give one slide per page here,
            // unlike PowerPoint.
            var perPage = outputType == 2 ? 2 : outputType == 4 ? 6 : 1;
            // Any RangeType but 2 exports all slides, whereas PowerPoint's 3 exports only the
            // current slide.
            var slides = (Convert.ToInt32(RangeType) == 2 ? application.SlideRange : Slides).Where(slide => slide.Hidden == 0).ToList();
            var pages = new List<ExportPage>();
            for (var i = 0; i < slides.Count; i += perPage)
            {
                var page = new ExportPage { Slots = outputType == 5 ? 2 : perPage };
                foreach (var slide in slides.Skip(i).Take(perPage))
                    page.Blocks.Add((slide.HasTitle == 0 ? slide.Part.Lines : new[] { slide.Part.Title }.Concat(slide.Part.Lines)).ToList());
                page.Framed = Convert.ToInt32(FrameSlides) != 0 ? page.Blocks.Count : 0;
                if (outputType == 5)
                    page.Blocks.Add(new List<string> { slides[i].Part.Notes ?? string.Empty });
                pages.Add(page);
            }
            ExportPage.Write(Path, pages, new KeyValuePair<string, int>[0]);
        }
    }

    public class Slide
    {
        public Slide(Part part, int index)
        {
            Part = part;
            Name = "Slide" + (index + 1);
        }

        public Part Part { get; }

        public string Name { get; }

        /// <summary>SlideShowTransition.Hidden: -1 for a hidden slide, else 0.</summary>
        public Slide SlideShowTransition => this;

        public int Hidden => Part.Is.Contains("hidden") ? -1 : 0;

        /// <summary>Shapes.HasTitle, and Shapes.Title.TextFrame.TextRange.Text: the slide's title.</summary>
        public Slide Shapes => this;

        public int HasTitle => Part.Is.Contains("untitled") ? 0 : -1;

        public Slide Title => HasTitle == 0 ? throw new System.Runtime.InteropServices.COMException("Shapes.Title: this slide has no title") : this;

        public Slide TextFrame => this;

        public Slide TextRange => this;

        public string Text => Part.Title;
    }
}

namespace Outlook
{
    public class Application
    {
        /// <summary>
        /// ItemType is ignored: any type gives a mail item here, unlike Outlook.
        /// </summary>
        public object CreateItem(object ItemType)
        {
            return new MailItem();
        }
    }

    public class MailItem
    {
        /// <summary>The mails shown, newest last.</summary>
        public static readonly List<MailItem> Displayed = new List<MailItem>();

        public string Subject { get; set; }

        public List<object> Attachments { get; } = new List<object>();

        /// <summary>
        /// No window opens here: the mail is only recorded in Displayed and printed to the console.
        /// </summary>
        public void Display()
        {
            Displayed.Add(this);
            Console.WriteLine("Mail shown: subject \"{0}\", attached: {1}", Subject, string.Join(", ", Attachments));
        }
    }
}
