// Stand-in for Aspose.Slides: a presentation is saved to PDF by LibreOffice.
using System.IO;
using Stubs;

namespace Aspose.Slides
{
    public class Presentation
    {
        private readonly string m_file;

        public Presentation(string file)
        {
            if (!File.Exists(ExternalPrograms.LocalPath(file)))
                throw new FileNotFoundException("Presentation not found", file);
            m_file = file;
        }

        public void Save(string fname, Export.SaveFormat format)
        {
            // The format argument is ignored and PDF is always written, whereas Aspose.Slides
            // writes the format it is given.
            ExternalPrograms.LibreOfficeToPdf(m_file, fname);
        }
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf
    }
}
