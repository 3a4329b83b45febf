// Stand-in for Office (see Program.cs): documents read from small plain-text files, and the PDF that
// ExportAsFixedFormat writes.
//
// The text format: "# Title" starts a part (a sheet, a heading, a slide); every other line is content,
// selected when it starts with "> "; "notes: ..." gives a slide's notes; "is: ..." marks the part hidden, a chart
// sheet or a slide with no title placeholder (hidden, chart, untitled). Words starting with "http" are links.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Office
{
    public class Part
    {
        public string Title = string.Empty;
        public string Notes;
        public readonly List<string> Lines = new List<string>();
        public readonly List<string> Selected = new List<string>();
        public readonly HashSet<string> Is = new HashSet<string>();

        public static List<Part> Read(string file)
        {
            var parts = new List<Part>();
            foreach (var line in File.ReadAllLines(file))
            {
                if (line.StartsWith("# ") || parts.Count == 0)
                    parts.Add(new Part());
                var part = parts.Last();
                if (line.StartsWith("# "))
                    part.Title = line.Substring(2);
                else if (line.StartsWith("notes: "))
                    part.Notes = line.Substring(7);
                else if (line.StartsWith("is: "))
                    part.Is.UnionWith(line.Substring(4).Split(' '));
                else if (line.StartsWith("> "))
                {
                    part.Lines.Add(line.Substring(2));
                    part.Selected.Add(line.Substring(2));
                }
                else
                    part.Lines.Add(line);
            }
            return parts;
        }
    }

    /// <summary>A page of the PDF: blocks of lines, each in one of the page's slots; the first Framed blocks framed.</summary>
    public class ExportPage
    {
        public const int LinesPerPage = 40;
        public int Slots = 1;
        public int Framed;
        public readonly List<List<string>> Blocks = new List<List<string>>();

        public static List<ExportPage> Paginate(List<string> lines)
        {
            var pages = new List<ExportPage>();
            for (var i = 0; i == 0 || i < lines.Count; i += LinesPerPage)
            {
                var page = new ExportPage();
                page.Blocks.Add(lines.Skip(i).Take(LinesPerPage).ToList());
                pages.Add(page);
            }
            return pages;
        }

        /// <summary>Writes the pages' text (Helvetica), a link annotation for each link, the frames and the bookmarks.</summary>
        public static void Write(object fileName, List<ExportPage> pages, IEnumerable<KeyValuePair<string, int>> bookmarks)
        {
            const double margin = 36, lineHeight = 14;
            using (var document = new PdfDocument())
            {
                foreach (var source in pages)
                {
                    var page = document.AddPage();
                    var content = new StringBuilder();
                    var slotHeight = (page.Height.Point - 2 * margin) / source.Slots;
                    for (var slot = 0; slot < source.Blocks.Count; slot++)
                    {
                        var y = page.Height.Point - margin - slot * slotHeight;
                        if (slot < source.Framed)
                            content.AppendFormat(CultureInfo.InvariantCulture, "{0} {1} {2} {3} re S\n", margin, y - slotHeight, page.Width.Point - 2 * margin, slotHeight);
                        foreach (var line in source.Blocks[slot])
                        {
                            y -= lineHeight;
                            // Encoding.ASCII turns every non-ASCII character into '?', and the
                            // standard Helvetica is only named, not embedded. Office's export
                            // embeds its fonts and keeps all text.
                            content.AppendFormat(CultureInfo.InvariantCulture, "BT /F1 10 Tf {0} {1} Td ({2}) Tj ET\n", margin + 6, y,
                                line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)"));
                            foreach (var url in line.Split(' ').Where(w => w.StartsWith("http")))
                                page.AddWebLink(new PdfRectangle(new XRect(margin, page.Height.Point - y - lineHeight, 300, lineHeight)), url);
                        }
                    }
                    var font = new PdfDictionary(document);
                    font.Elements.SetName("/Type", "/Font");
                    font.Elements.SetName("/Subtype", "/Type1");
                    font.Elements.SetName("/BaseFont", "/Helvetica");
                    var fonts = new PdfDictionary(document);
                    fonts.Elements["/F1"] = font;
                    page.Resources.Elements["/Font"] = fonts;
                    page.Contents.AppendContent().CreateStream(Encoding.ASCII.GetBytes(content.ToString()));
                }
                foreach (var bookmark in bookmarks)
                    document.Outlines.Add(bookmark.Key, document.Pages[bookmark.Value]);
                document.Save(fileName.ToString());
            }
        }
    }
}
