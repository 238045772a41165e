// Stand-in for Microsoft.Office.Interop.Word (MS Word automation): Documents.Open remembers the
// file and ExportAsFixedFormat converts it to PDF with LibreOffice.
using System;
using Stubs;

namespace Microsoft.Office.Interop.Word
{
    public enum WdExportFormat { wdExportFormatPDF }
    public enum WdExportOptimizeFor { wdExportOptimizeForPrint }
    public enum WdExportRange { wdExportAllDocument }
    public enum WdExportItem { wdExportDocumentContent }
    public enum WdExportCreateBookmarks { wdExportCreateNoBookmarks }
    public enum WdSaveFormat { wdFormatPDF }
    public enum WdSaveOptions { wdDoNotSaveChanges }

    public class Application
    {
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public Documents Documents { get; } = new Documents();

        /// <summary>
        /// Does nothing here, unlike Word, which exits.
        /// </summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
        }
    }

    public class Documents
    {
        /// <summary>
        /// Only FileName is used and nothing is read here, unlike Word, which opens the file and
        /// fails if it is missing.
        /// </summary>
        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair,
            ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            return new Document(Convert.ToString(FileName));
        }
    }

    public class Document
    {
        private string m_file;

        internal Document(string file)
        {
            m_file = file;
        }

        public void Activate()
        {
        }

        /// <summary>
        /// Every option but OutputFileName is ignored, unlike Word, which applies them.
        /// </summary>
        public void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport,
            WdExportOptimizeFor OptimizeFor, WdExportRange Range, int From, int To, WdExportItem Item, bool IncludeDocProps,
            bool KeepIRM, WdExportCreateBookmarks CreateBookmarks, bool DocStructureTags, bool BitmapMissingFonts,
            bool UseISO19005_1, ref object FixedFormatExtClassPtr)
        {
            if (m_file == null)
                throw new InvalidOperationException("The document is closed");
            ExternalPrograms.LibreOfficeToPdf(m_file, OutputFileName);
        }

        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            m_file = null;
        }
    }
}
