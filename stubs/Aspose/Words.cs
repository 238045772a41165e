// Stand-in for Aspose.Words: a .doc/.docx/.rtf file is converted to PDF by LibreOffice; an HTML
// document loaded from a stream is rendered by wkhtmltopdf with the section's PageSetup (paper size,
// orientation, margins) and the header/footer text written with DocumentBuilder stamped on each page.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Stubs;

namespace Aspose.Words
{
    public enum BreakType
    {
        LineBreak
    }

    public enum HeaderFooterType
    {
        HeaderFirst,
        HeaderEven,
        HeaderPrimary,
        FooterFirst,
        FooterEven,
        FooterPrimary
    }

    public enum Orientation
    {
        Portrait,
        Landscape
    }

    public enum PaperSize
    {
        A4,
        Letter,
        A3
    }

    public enum ParagraphAlignment
    {
        Left
    }

    public class Font
    {
        public string Name { get; set; }
        public bool Bold { get; set; }
        public double Size { get; set; } = 12;
    }

    public class ParagraphFormat
    {
        public ParagraphAlignment Alignment { get; set; }
    }

    public class PageSetup
    {
        // Sizes in points.
        public double TopMargin { get; set; } = 72;
        public double BottomMargin { get; set; } = 72;
        public double LeftMargin { get; set; } = 72;
        public double RightMargin { get; set; } = 72;
        public double HeaderDistance { get; set; } = 36;
        public double FooterDistance { get; set; } = 36;
        public bool DifferentFirstPageHeaderFooter { get; set; }
        public bool OddAndEvenPagesHeaderFooter { get; set; }
        public Orientation Orientation { get; set; }
        public PaperSize PaperSize { get; set; }
    }

    public class Node
    {
    }

    public class Section : Node
    {
        public PageSetup PageSetup { get; } = new PageSetup();

        internal readonly Dictionary<HeaderFooterType, StringBuilder> HeadersFooters = new Dictionary<HeaderFooterType, StringBuilder>();

        /// <summary>Text of the header or footer shown on the given page (1-based).</summary>
        internal string TextForPage(int page, bool header)
        {
            HeaderFooterType type = header ? HeaderFooterType.HeaderPrimary : HeaderFooterType.FooterPrimary;
            if (PageSetup.DifferentFirstPageHeaderFooter && page == 1)
                type = header ? HeaderFooterType.HeaderFirst : HeaderFooterType.FooterFirst;
            else if (PageSetup.OddAndEvenPagesHeaderFooter && page % 2 == 0)
                type = header ? HeaderFooterType.HeaderEven : HeaderFooterType.FooterEven;
            StringBuilder text;
            return HeadersFooters.TryGetValue(type, out text) ? text.ToString() : null;
        }
    }

    public class SectionCollection : IEnumerable<Node>
    {
        internal readonly List<Section> Items = new List<Section>();

        public IEnumerator<Node> GetEnumerator()
        {
            foreach (Section section in Items)
                yield return section;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Document
    {
        private readonly string m_sourceFile;
        private readonly string m_html;
        internal readonly StringBuilder BodyStart = new StringBuilder();
        internal Font HeaderFooterFont = new Font();

        public SectionCollection Sections { get; } = new SectionCollection();

        public Document(string fileName)
        {
            if (!File.Exists(ExternalPrograms.LocalPath(fileName)))
                throw new FileNotFoundException("Document not found", fileName);
            m_sourceFile = fileName;
            Sections.Items.Add(new Section());
        }

        public Document(Stream stream, Loading.LoadOptions loadOptions)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                m_html = reader.ReadToEnd();
            // The load options are ignored and the stream is read as UTF-8 text, whereas
            // Aspose.Words parses the HTML into a document model and honours the options.
            Sections.Items.Add(new Section());
        }

        public void Save(string fileName)
        {
            // PDF is always written, whatever the extension, whereas Aspose.Words chooses the
            // output format from the file name's extension.
            if (m_sourceFile != null)
            {
                // LibreOffice keeps the document's own page setup.
                ExternalPrograms.LibreOfficeToPdf(m_sourceFile, fileName);
                return;
            }

            Section section = Sections.Items[0];
            PageSetup ps = section.PageSetup;
            string htmlFile = Path.Combine(Path.GetTempPath(), "aw_" + Guid.NewGuid().ToString("N") + ".html");
            try
            {
                File.WriteAllText(htmlFile, InsertAtBodyStart(m_html, BodyStart.ToString()), new UTF8Encoding(false));
                ExternalPrograms.HtmlToPdf(htmlFile, fileName, ps.PaperSize.ToString(), ps.Orientation == Orientation.Landscape,
                    ToMm(ps.TopMargin), ToMm(ps.BottomMargin), ToMm(ps.LeftMargin), ToMm(ps.RightMargin));
            }
            finally
            {
                File.Delete(htmlFile);
            }

            if (section.HeadersFooters.Count > 0)
            {
                float size = (float)HeaderFooterFont.Size;
                // Headers and footers are stamped as plain text over pages that have already been
                // rendered, so body text is not moved to make room, unlike Aspose.Words, which
                // lays them out with the page.
                ExternalPrograms.StampHeaderFooter(fileName, p => section.TextForPage(p, true), p => section.TextForPage(p, false),
                    size, HeaderFooterFont.Bold, null, (float)ps.LeftMargin, (float)ps.HeaderDistance + size, (float)ps.FooterDistance);
            }
        }

        private static double ToMm(double points)
        {
            return points / 72.0 * 25.4;
        }

        private static string InsertAtBodyStart(string html, string text)
        {
            if (text.Length == 0)
                return html;
            int body = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            int end = body < 0 ? -1 : html.IndexOf('>', body);
            return end < 0 ? text + html : html.Insert(end + 1, text);
        }
    }

    public class DocumentBuilder
    {
        private readonly Document m_doc;
        private StringBuilder m_story;

        public DocumentBuilder(Document doc)
        {
            m_doc = doc;
        }

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public Font Font { get; } = new Font();

        public void InsertBreak(BreakType breakType)
        {
            if (m_story == null)
                m_doc.BodyStart.Append("<br>");
            else
                m_story.Append(' ');
        }

        public bool MoveToHeaderFooter(HeaderFooterType headerFooterType)
        {
            Section section = m_doc.Sections.Items[0];
            if (!section.HeadersFooters.TryGetValue(headerFooterType, out m_story))
            {
                m_story = new StringBuilder();
                section.HeadersFooters[headerFooterType] = m_story;
            }
            return true;
        }

        public void Write(string text)
        {
            if (m_story == null)
            {
                m_doc.BodyStart.Append(WebUtility.HtmlEncode(text));
                return;
            }
            m_story.Append(text);
            // The font of the most recent Write applies to every header and footer, whereas
            // Aspose.Words keeps formatting per run of text.
            m_doc.HeaderFooterFont = new Font { Name = Font.Name, Bold = Font.Bold, Size = Font.Size };
        }
    }
}

namespace Aspose.Words.Loading
{
    public class LoadOptions
    {
    }

    public class HtmlLoadOptions : LoadOptions
    {
    }
}
