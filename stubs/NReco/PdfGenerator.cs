// Stand-in for NReco.PdfGenerator (a wrapper around wkhtmltopdf): runs Debian's wkhtmltopdf with the
// page size, orientation and margins; the header/footer HTML is reduced to its text and stamped on
// every page with iTextSharp, because Debian's wkhtmltopdf ignores --header-html/--footer-html.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using iTextSharp.text;
using Stubs;

namespace NReco.PdfGenerator
{
    public enum PageSize
    {
        Default,
        A4,
        Letter,
        A3
    }

    public enum PageOrientation
    {
        Default,
        Portrait,
        Landscape
    }

    public class PageMargins
    {
        // Millimetres; null keeps wkhtmltopdf's default (10 mm).
        public float? Top { get; set; }
        public float? Bottom { get; set; }
        public float? Left { get; set; }
        public float? Right { get; set; }
    }

    public class HtmlToPdfConverter
    {
        private const float DefaultMarginMm = 10;
        private const float PointsPerMm = 72f / 25.4f;
        // Point sizes of HTML <font size=1..7>.
        private static readonly float[] s_fontSizes = { 7.5f, 10, 12, 13.5f, 18, 24, 36 };

        public PageSize Size { get; set; }
        public PageOrientation Orientation { get; set; }
        public PageMargins Margins { get; set; } = new PageMargins();
        public string PageHeaderHtml { get; set; }
        public string PageFooterHtml { get; set; }

        public byte[] GeneratePdf(string htmlContent)
        {
            string pdf = Path.Combine(Path.GetTempPath(), "nreco_" + Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                GeneratePdf(htmlContent, null, pdf);
                return File.ReadAllBytes(pdf);
            }
            finally
            {
                File.Delete(pdf);
            }
        }

        public void GeneratePdf(string htmlContent, string coverHtml, string outputPdfFilePath)
        {
            // The cover is made the first page of the same HTML document rather than passed to
            // wkhtmltopdf as a separate cover object, as NReco does.
            if (!string.IsNullOrEmpty(coverHtml))
                htmlContent = "<div style=\"page-break-after: always\">" + coverHtml + "</div>" + htmlContent;
            string htmlFile = Path.Combine(Path.GetTempPath(), "nreco_" + Guid.NewGuid().ToString("N") + ".html");
            try
            {
                File.WriteAllText(htmlFile, htmlContent ?? string.Empty, new UTF8Encoding(false));
                ExternalPrograms.HtmlToPdf(htmlFile, outputPdfFilePath, Size == PageSize.Default ? null : Size.ToString(),
                    Orientation == PageOrientation.Landscape, Margins?.Top, Margins?.Bottom, Margins?.Left, Margins?.Right);
            }
            finally
            {
                File.Delete(htmlFile);
            }

            string header = TextOf(PageHeaderHtml);
            string footer = TextOf(PageFooterHtml);
            if (header.Length == 0 && footer.Length == 0)
                return;
            float size = FontSizeOf(PageHeaderHtml + PageFooterHtml);
            float top = (Margins?.Top ?? DefaultMarginMm) * PointsPerMm;
            float bottom = (Margins?.Bottom ?? DefaultMarginMm) * PointsPerMm;
            // Every page gets the same plain text, so page-number elements end up empty, whereas
            // wkhtmltopdf fills elements of class page and topage in header and footer HTML.
            ExternalPrograms.StampHeaderFooter(outputPdfFilePath, p => header, p => footer, size, false,
                ColorOf(PageHeaderHtml + PageFooterHtml), (Margins?.Left ?? DefaultMarginMm) * PointsPerMm,
                Math.Max(size + 2, top / 2 + size / 3), Math.Max(4, bottom / 2 - size / 3));
        }

        private static string TextOf(string html)
        {
            if (string.IsNullOrEmpty(html))
                return string.Empty;
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", " ")).Trim();
        }

        private static float FontSizeOf(string html)
        {
            Match m = Regex.Match(html ?? "", @"<font[^>]*\ssize\s*=\s*[""']?(\d)", RegexOptions.IgnoreCase);
            int n = m.Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 3;
            return s_fontSizes[Math.Min(7, Math.Max(1, n)) - 1];
        }

        private static BaseColor ColorOf(string html)
        {
            Match m = Regex.Match(html ?? "", @"<font[^>]*\scolor\s*=\s*[""']?([#\w]+)", RegexOptions.IgnoreCase);
            if (!m.Success)
                return BaseColor.Black;
            try
            {
                System.Drawing.Color c = System.Drawing.ColorTranslator.FromHtml(m.Groups[1].Value);
                return new BaseColor(c.R, c.G, c.B);
            }
            catch (Exception)
            {
                return BaseColor.Black;
            }
        }
    }
}
