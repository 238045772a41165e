using TORTEZA.Writer;

namespace PDFWriter
{
    /// <summary>
    /// Creates the PDF writer for the host, for the destination folder that the parameters carry.
    /// </summary>
    public class PDFWriterFactory : IWriterFactory
    {
        public IWriter CreateInstance(CreateWriterParams p_objParams)
        {
            return new PDFManager(p_objParams.DestinationFolderPath);
        }
    }
}
