// Stand-in for Microsoft.Office.Interop.PowerPoint (MS PowerPoint automation): Presentations.Open
// remembers the file and ExportAsFixedFormat converts it to PDF with LibreOffice.
using System;
using Microsoft.Office.Core;
using Stubs;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpFixedFormatType { ppFixedFormatTypePDF }
    public enum PpFixedFormatIntent { ppFixedFormatIntentScreen }
    public enum PpPrintHandoutOrder { ppPrintHandoutHorizontalFirst }
    public enum PpPrintOutputType { ppPrintOutputSlides }
    public enum PpPrintRangeType { ppPrintAll }

    public class Application
    {
        public Presentations Presentations { get; } = new Presentations();

        public void Quit()
        {
        }
    }

    public class Presentations
    {
        public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
        {
            return new Presentation(FileName);
        }
    }

    public class Presentation
    {
        private string m_file;

        internal Presentation(string file)
        {
            m_file = file;
        }

        /// <summary>
        /// Every argument but Path is ignored and LibreOffice converts the whole file, whereas
        /// PowerPoint applies the range, output type, hidden-slide and intent options.
        /// </summary>
        public void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, PpFixedFormatIntent Intent,
            MsoTriState FrameSlides, PpPrintHandoutOrder HandoutOrder, PpPrintOutputType OutputType, MsoTriState PrintHiddenSlides,
            object PrintRange, PpPrintRangeType RangeType, string SlideShowName, bool IncludeDocProperties, bool KeepIRMSettings,
            bool DocStructureTags, bool BitmapMissingFonts, bool UseISO19005_1, object ExternalExporter)
        {
            if (m_file == null)
                throw new InvalidOperationException("The presentation is closed");
            ExternalPrograms.LibreOfficeToPdf(m_file, Path);
        }

        public void Close()
        {
            m_file = null;
        }
    }
}
