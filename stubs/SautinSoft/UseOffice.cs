// Stand-in for SautinSoft.UseOffice (converts documents by driving MS Office): converts through
// LibreOffice instead. Init* report whether LibreOffice is installed (0 = yes), ConvertFile returns
// 0 on success; Access databases cannot be converted here. Only processes it started are ended.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Stubs;

namespace SautinSoft
{
    public class UseOffice : IDisposable
    {
        public enum eDirection
        {
            DocToPdf,
            DocxToPdf,
            ExcelToPdf,
            ExcelxToPdf,
            PowerPointToPdf,
            PptxToPdf,
            TxtToPdf,
            HtmlToPdf,
            OfficeToPdf,
            AccessToPdf,
            DOC_to_PDF,
            DOCX_to_PDF,
            RTF_to_PDF,
            XLS_to_PDF,
            XLSX_to_PDF,
            PPT_to_PDF,
            PPTX_to_PDF,
            TXT_to_PDF,
            UNICODE_TEXT_to_PDF,
            ACCDB_to_PDF
        }

        public class CPageSize
        {
            // Null means automatic (the document's own size).
            internal string Name;

            public void Auto() { Name = null; }
            public void Letter() { Name = "Letter"; }
            public void A3() { Name = "A3"; }
            public void A4() { Name = "A4"; }
        }

        public class CPageOrientation
        {
            internal bool IsLandscape;

            public void Landscape() { IsLandscape = true; }
            public void Portrait() { IsLandscape = false; }
        }

        public class CPageStyle
        {
            public CPageSize PageSize { get; } = new CPageSize();
            public CPageOrientation PageOrientation { get; } = new CPageOrientation();
        }

        private const int Success = 0;
        private const int NotConvertible = 1;
        private const int ConversionFailed = 2;
        private readonly List<int> m_running = new List<int>();

        /// <summary>
        /// Ignored here, whereas the library takes it as its licence key.
        /// </summary>
        public string Serial { get; set; }

        // LibreOffice prints with each document's own page style; the style is kept for callers.
        public CPageStyle PageStyle { get; set; } = new CPageStyle();

        /// <summary>Ids of the LibreOffice processes this instance started that are still running.</summary>
        public List<int> ProcessesID
        {
            get
            {
                lock (m_running)
                    return new List<int>(m_running);
            }
        }

        public int InitWord() { return Ready(); }
        public int InitExcel() { return Ready(); }
        public int InitPowerPoint() { return Ready(); }
        public int InitAccess() { return Ready(); }
        public int InitOffice() { return Ready(); }

        /// <summary>
        /// Each Close method here ends every LibreOffice process this instance started, whichever
        /// application it names, unlike the library, which closes only the named Office
        /// application.
        /// </summary>
        public void CloseWord() { EndOwnProcesses(); }
        public void CloseExcel() { EndOwnProcesses(); }
        public void ClosePowerPoint() { EndOwnProcesses(); }
        public void CloseAccess() { EndOwnProcesses(); }
        public void CloseOffice() { EndOwnProcesses(); }

        /// <summary>
        /// Apart from refusing Access, the direction is not passed on here, unlike the library,
        /// which uses it to choose the Office application that converts.
        /// </summary>
        public int ConvertFile(string inputFileName, string outputFileName, eDirection direction)
        {
            if (direction == eDirection.AccessToPdf || direction == eDirection.ACCDB_to_PDF)
                return NotConvertible;
            if (Ready() != 0 || inputFileName == null || !File.Exists(ExternalPrograms.LocalPath(inputFileName)))
                return NotConvertible;
            try
            {
                ExternalPrograms.LibreOfficeToPdf(inputFileName, outputFileName, Started, Ended);
                return Success;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("UseOffice.ConvertFile: " + ex.Message);
                return ConversionFailed;
            }
        }

        public byte[] ConvertBytes(byte[] input, eDirection direction)
        {
            if (input == null)
                return null;
            string name = Path.Combine(Path.GetTempPath(), "uo_" + Guid.NewGuid().ToString("N"));
            string source = name + ExtensionOf(direction);
            string pdf = name + ".pdf";
            try
            {
                File.WriteAllBytes(source, input);
                return ConvertFile(source, pdf, direction) == Success ? File.ReadAllBytes(pdf) : null;
            }
            finally
            {
                File.Delete(source);
                File.Delete(pdf);
            }
        }

        /// <summary>Ends the processes this instance started; the name is not needed for that.</summary>
        public void KillProcesses(string processName)
        {
            EndOwnProcesses();
        }

        public void Dispose()
        {
            EndOwnProcesses();
        }

        private static int Ready()
        {
            return ExternalPrograms.IsLibreOfficeInstalled() ? 0 : 1;
        }

        private static string ExtensionOf(eDirection direction)
        {
            switch (direction)
            {
                case eDirection.DocToPdf:
                case eDirection.DOC_to_PDF:
                    return ".doc";
                case eDirection.DocxToPdf:
                case eDirection.DOCX_to_PDF:
                    return ".docx";
                case eDirection.RTF_to_PDF:
                case eDirection.OfficeToPdf:
                    return ".rtf";
                case eDirection.ExcelToPdf:
                case eDirection.XLS_to_PDF:
                    return ".xls";
                case eDirection.ExcelxToPdf:
                case eDirection.XLSX_to_PDF:
                    return ".xlsx";
                case eDirection.PowerPointToPdf:
                case eDirection.PPT_to_PDF:
                    return ".ppt";
                case eDirection.PptxToPdf:
                case eDirection.PPTX_to_PDF:
                    return ".pptx";
                case eDirection.HtmlToPdf:
                    return ".html";
                case eDirection.AccessToPdf:
                case eDirection.ACCDB_to_PDF:
                    return ".accdb";
                default:
                    return ".txt";
            }
        }

        private void Started(int pid)
        {
            lock (m_running)
                m_running.Add(pid);
        }

        private void Ended(int pid)
        {
            lock (m_running)
                m_running.Remove(pid);
        }

        private void EndOwnProcesses()
        {
            foreach (int pid in ProcessesID)
            {
                ExternalPrograms.KillTree(pid);
                Ended(pid);
            }
        }
    }
}
