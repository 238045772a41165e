// Stand-in for the host program's writer settings (TORTEZA.Writer.SysWriterCommon): PDF page,
// attachment, Bates-number and watermark options as plain data.
using System.Drawing;

namespace TORTEZA.Writer.SysWriterCommon
{
    public enum Position
    {
        TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight,
        topLeft, topCenter, topRight, bottomLeft, bottomCenter, bottomRight
    }

    public class PdfBatesNumber
    {
        public string BatesStartNo { get; set; }
        public string IncrementedBy { get; set; }
        public bool SameBatesNo { get; set; }
        public string BatesNoOfDigit { get; set; }
        public string BatesStartNoForFile { get; set; }
        public string BatesNoOfDigitForFile { get; set; }
        public string PrefixText { get; set; }
        public string SufixText { get; set; }
        public string PrefixTextForFile { get; set; }
        public string SufixTextForFile { get; set; }
        public string TextSeperator { get; set; }
        public bool BatesAcrossPDF { get; set; }
        public string _FontType { get; set; }
        public string FontSize { get; set; }
        public Color? ColorSelected { get; set; }
        public Position _BatesNumberPosition { get; set; }
        public bool ChkDateTime { get; set; }
        public string _DateTimeFormat { get; set; }
        public Position _DateStampPosition { get; set; }
    }

    public class PDFSettings
    {
        public string Paper_Size { get; set; }
        public string Paper_Orientation { get; set; }
        public string Top_Margin { get; set; }
        public string Bottom_Margin { get; set; }
        public string Left_Margin { get; set; }
        public string Right_Margin { get; set; }
        public string Font_Family { get; set; }
        public string Font_Size { get; set; }
        public string Font_Color { get; set; }
        public bool MIMEView { get; set; }
        public bool SaveAttachOnPin { get; set; }
        public bool SaveAttachAsAppend { get; set; }
        public bool SaveAttachAsOnDisk { get; set; }
        public bool SaveAttachNativeFormat { get; set; }
        public string SaveAttachNamingCon { get; set; }
        public bool createFolderforAttach { get; set; }
        public bool AppendAttachtoPdf { get; set; }
        public bool BatesNumbering { get; set; }
        public PdfBatesNumber PdfBatesNum { get; set; }
        public bool CreateSingle_PDF { get; set; }
        public string MergPDFFileName { get; set; }
    }

    public class PDFSettings2 : PDFSettings
    {
        public string PageHeaderText { get; set; }
        public string PageFooterText { get; set; }
    }

    public class WatermarkDetails
    {
        public string sourcePath { get; set; }
        public string destinationPath { get; set; }
        public string ImagePath { get; set; }
        public float X_Position { get; set; }
        public float Y_Position { get; set; }
        public float imageOpacity { get; set; }
        public Position position { get; set; }
        public bool scaleTofit { get; set; }
    }

    public class CustodianDetails
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
    }
}
