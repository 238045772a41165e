// Stand-in for Microsoft.Office.Interop.Excel (MS Excel automation): Workbooks.Open remembers the
// file and ExportAsFixedFormat converts it to PDF with LibreOffice.
using System;
using Stubs;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType { xlTypePDF }

    public class Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        /// <summary>
        /// Only the file name is kept: nothing is opened or checked here and the other arguments
        /// are ignored, whereas Excel opens the workbook.
        /// </summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            return new Workbook(Filename);
        }
    }

    public class Workbook
    {
        private string m_file;

        internal Workbook(string file)
        {
            m_file = file;
        }

        public void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties,
            object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr)
        {
            if (m_file == null)
                throw new InvalidOperationException("The workbook is closed");
            ExternalPrograms.LibreOfficeToPdf(m_file, Convert.ToString(Filename));
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            m_file = null;
        }
    }
}
