// Stand-in for Aspose.Pdf: opens a PDF, collects text stamps per page and writes them with
// iTextSharp (Helvetica) on Save.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Stubs;

namespace Aspose.Pdf
{
    public enum HorizontalAlignment
    {
        Left
    }

    public enum VerticalAlignment
    {
        Top,
        Bottom
    }

    public class Stamp
    {
        public double TopMargin { get; set; }
        public double BottomMargin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }

    public class TextStamp : Stamp
    {
        internal readonly string Value;

        public TextStamp(string value)
        {
            Value = value;
        }
    }

    public class Page
    {
        internal readonly List<Stamp> Stamps = new List<Stamp>();

        public void AddStamp(Stamp stamp)
        {
            Stamps.Add(stamp);
        }
    }

    public class PageCollection : IEnumerable<Page>
    {
        internal readonly List<Page> Items = new List<Page>();

        public IEnumerator<Page> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Document
    {
        private const float FontSize = 14;
        private readonly byte[] m_source;

        public Document(string filename)
        {
            m_source = File.ReadAllBytes(ExternalPrograms.LocalPath(filename));
            PdfReader reader = new PdfReader(m_source);
            for (int i = 0; i < reader.NumberOfPages; i++)
                Pages.Items.Add(new Page());
            reader.Close();
        }

        public PageCollection Pages { get; } = new PageCollection();

        public void Save(string outputFileName)
        {
            BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
            PdfReader reader = new PdfReader(m_source);
            using (FileStream output = new FileStream(ExternalPrograms.LocalPath(outputFileName), FileMode.Create, FileAccess.Write))
            {
                PdfStamper stamper = new PdfStamper(reader, output);
                for (int i = 0; i < Pages.Items.Count; i++)
                {
                    Rectangle size = reader.GetPageSize(i + 1);
                    PdfContentByte canvas = stamper.GetOverContent(i + 1);
                    foreach (Stamp stamp in Pages.Items[i].Stamps)
                    {
                        TextStamp text = stamp as TextStamp;
                        if (text == null || string.IsNullOrEmpty(text.Value))
                            continue;
                        float y = stamp.VerticalAlignment == VerticalAlignment.Top
                            ? size.Top - (float)stamp.TopMargin - FontSize
                            : size.Bottom + (float)stamp.BottomMargin;
                        canvas.BeginText();
                        canvas.SetFontAndSize(font, FontSize);
                        // Text always starts 10 points in from the left edge in 14-point
                        // Helvetica, and HorizontalAlignment is not read, unlike Aspose.Pdf, which
                        // places and styles a stamp by its own settings.
                        canvas.ShowTextAligned(Element.ALIGN_LEFT, text.Value, size.Left + 10, y, 0);
                        canvas.EndText();
                    }
                }
                stamper.Close();
            }
            reader.Close();
        }
    }
}
