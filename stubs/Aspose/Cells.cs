// Stand-in for Aspose.Cells: a workbook is saved to PDF by LibreOffice. The page setup is kept
// for the callers but LibreOffice prints each sheet with its own settings.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Stubs;

namespace Aspose.Cells
{
    public enum PageOrientationType
    {
        Portrait,
        Landscape
    }

    public enum PaperSizeType
    {
        PaperA4,
        PaperA3,
        PaperLetter
    }

    public class PageSetup
    {
        public double LeftMargin { get; set; }
        public double RightMargin { get; set; }
        public PageOrientationType Orientation { get; set; }
        public PaperSizeType PaperSize { get; set; }
    }

    public class Worksheet
    {
        public PageSetup PageSetup { get; } = new PageSetup();
    }

    public class WorksheetCollection : IEnumerable<Worksheet>
    {
        internal readonly List<Worksheet> Items = new List<Worksheet>();

        public IEnumerator<Worksheet> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Workbook
    {
        private readonly string m_file;

        public Workbook(string file)
        {
            if (!File.Exists(ExternalPrograms.LocalPath(file)))
                throw new FileNotFoundException("Workbook not found", file);
            m_file = file;
            // Only one worksheet is listed, whatever the file holds, unlike Aspose.Cells, which
            // lists every sheet in the workbook.
            Worksheets.Items.Add(new Worksheet());
        }

        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public void Save(string fileName)
        {
            // Always writes PDF, whereas Aspose.Cells picks the output format from the file name's
            // extension.
            ExternalPrograms.LibreOfficeToPdf(m_file, fileName);
        }
    }
}
