// Stand-in for Itenso.Rtf (interpreter and HTML converter): the RTF document is the checked RTF
// text, and the converter hands it to RtfPipe to produce HTML.
using System;
using Itenso.Rtf.Support;

namespace Itenso.Rtf
{
    public interface IRtfDocument
    {
    }
}

namespace Itenso.Rtf.Support
{
    public static class RtfInterpreterTool
    {
        public static IRtfDocument BuildDoc(string rtfText)
        {
            if (rtfText == null || !rtfText.TrimStart().StartsWith("{\\rtf", StringComparison.Ordinal))
                throw new ArgumentException("Not RTF text", "rtfText");
            return new RtfTextDocument(rtfText);
        }
    }

    internal class RtfTextDocument : IRtfDocument
    {
        internal RtfTextDocument(string p_strRtf)
        {
            Rtf = p_strRtf;
        }

        internal string Rtf { get; private set; }
    }
}

namespace Itenso.Rtf.Converter.Html
{
    public enum RtfHtmlConvertScope
    {
        All
    }

    public class RtfHtmlConvertSettings
    {
        public RtfHtmlConvertScope ConvertScope { get; set; }
    }

    public class RtfHtmlConverter
    {
        private readonly RtfTextDocument m_objDocument;
        private readonly RtfHtmlConvertSettings m_objSettings;

        public RtfHtmlConverter(IRtfDocument rtfDocument, RtfHtmlConvertSettings settings)
        {
            m_objDocument = (RtfTextDocument)rtfDocument;
            m_objSettings = settings;
        }

        public string Convert()
        {
            RtfPipe.RtfHtmlSettings objSettings = new RtfPipe.RtfHtmlSettings();
            // Scope All: a whole HTML document, not only the body content.
            if (m_objSettings.ConvertScope == RtfHtmlConvertScope.All)
                objSettings = objSettings.WithFullDocument();
            return RtfPipe.Rtf.ToHtml(m_objDocument.Rtf, objSettings);
        }
    }
}
