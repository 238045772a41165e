namespace PDFWriter
{
    /// <summary>
    /// Constant class for PDFWriter
    /// </summary>
    internal class Constants
    {
    }
}
