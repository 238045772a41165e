/*
 * Helper methods for a PDF export component. AddWatermark stamps one image on every page of a PDF
 * through iTextSharp, and the two path methods pick output file names that avoid existing files
 * and shorten paths that are too long. Other methods turn an HTML or RTF body into plain text,
 * write a CSS or HTML file, make temporary folders and build a file name from a contact's name
 * parts. The shown methods share no fields; they share only the logger on MessageClass. Nearly
 * every method catches its own exceptions, logs them and returns a fallback (false, null or its
 * input) instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using log4net;
using log4net.Config;
using System.IO;
using TORTEZA.SysMessagingItems;
using System.Text.RegularExpressions;
using TORTEZA.Writer;
using System.Runtime.InteropServices;
using MailBee.Mime;
using TORTEZA.Writer.SysWriterCommon;
using iTextSharp.text;
using iTextSharp.text.pdf;
using File = System.IO.File;

namespace PDFWriter
{
    internal partial class Methods
    {
        /// <summary>
        /// Raised elsewhere in the class when the export file name changes; subscribers attach
        /// before any export starts.
        /// </summary>
        public event ExportFileNameChanged onExportFileNameChanged;
        /// <summary>
        /// Event for reporting a full drive. The disk-full branch of the ref overload of
        /// GetShortFilePathIfExceedsLongPath calls raiseEvent.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// Per-instance lock object, while m_objLock below is static and so shared by every
        /// instance of the class.
        /// </summary>
        readonly object m_Lock = new object();
        public static object m_objLock = new object();
        private MailMessage oMail = null;

        /// <summary>
        /// Created unsignaled in the constructor, so the first WaitOne blocks until some thread
        /// calls Set; each Set releases one waiter and the event resets itself.
        /// </summary>
        public AutoResetEvent m_objAutoReset = null;
        public static string BatesNumberAcrossPDF;
        private object m_attach_object = new object();

        public static bool Create_SinglePDF = false;
        public static String PDF_Write_Mode;

        private List<string> Attachments = new List<string>();

        private List<string> f_objFilesLst = new List<string>();

        public static bool PDFWRITEWITHASPOSE = false;

        List<string> ProcessAttachments = new List<string>();
        public static PDFWriteMode pDFWriteMode = PDFWriteMode.None;

        /// <summary>
        /// Static, so one list of paths is shared by all instances and by all threads that use
        /// them.
        /// </summary>
        internal static List<string> m_DeleteFilePaths = new List<string>();
        private object officeLocker_mail = new object();
        private static int cnt;
        private static int Counter;

        /// <summary>
        /// Each new instance reloads the log4net settings from the application configuration and
        /// creates a fresh wait handle.
        /// </summary>
        public Methods()
        {
            try
            {
                // Reads the log4net section of the application configuration. If it fails, the
                // error is logged and m_objAutoReset stays null.
                log4net.Config.XmlConfigurator.Configure();
                m_objAutoReset = new System.Threading.AutoResetEvent(false);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->Methodsconstructor :: ", ex);
            }
        }

        /// <summary>
        /// Writes a stylesheet whose id selectors match the parts of a rendered mail header (from,
        /// to, cc, bcc, date, subject, attachments) and its body. Only body sets a font; every
        /// other rule is an empty placeholder.
        /// </summary>
        internal void createCSSFile(string path)
        {
            string strCss = "body {\r\n" +
         "  font-family: Calibri, Sans-serif;\r\n" +
         "}\r\n" +
         "hr {\r\n" +
         "  \r\n" +
         "}\r\n" +
         "#header_table, #image_table {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#empty_cell {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#from_row, #header_row_odd {\r\n" +
         "  \r\n" +
         "}\r\n" +
         "#to_row, #header_row_even {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#cc_row {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#bcc_row {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#date_row {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#subject_row {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#attach_row {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#from_caption, #to_caption, #cc_caption, #bcc_caption, #date_caption, #subject_caption, #attach_caption {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#from_text, #to_text, #cc_text, #bcc_text, #date_text, #subject_text, #attach_text {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#msg_body {\r\n" +
         "\r\n" +
         "}\r\n" +
         "#attach_table {\r\n" +
         "\r\n" +
         "}";

            // Overwrite is false, so a stylesheet already at path is kept and this call does
            // nothing.
            CreateFile(path, strCss, false);
        }
        /// <summary>
        /// Builds a display name for a contact, preferring FullName. Otherwise it joins Title,
        /// FirstName, MiddleName, LastName and Suffix, skipping empty parts. Example: Title "Dr",
        /// FirstName "Ann", LastName "Lee" gives "Dr Ann Lee". With no Title the result starts with
        /// a space (" Ann Lee"), and with every part empty it is "".
        /// </summary>
        internal string GetContactFileName(ContactItem contactObj)
        {
            string strFileName = null;
            try
            {
                if (string.IsNullOrEmpty(contactObj.FullName))
                {
                    string strFileNamePrt = "";
                    if (!string.IsNullOrEmpty(contactObj.Title))
                        strFileNamePrt += contactObj.Title;
                    if (!string.IsNullOrEmpty(contactObj.FirstName))
                        strFileNamePrt = strFileNamePrt + " " + contactObj.FirstName;
                    if (!string.IsNullOrEmpty(contactObj.MiddleName))
                        strFileNamePrt = strFileNamePrt + " " + contactObj.MiddleName;
                    if (!string.IsNullOrEmpty(contactObj.LastName))
                        strFileNamePrt = strFileNamePrt + " " + contactObj.LastName;
                    if (!string.IsNullOrEmpty(contactObj.Suffix))
                        strFileNamePrt = strFileNamePrt + " " + contactObj.Suffix;
                    strFileName = strFileNamePrt;
                }
                else
                {
                    // FullName is used as it stands, with no trimming or character filtering.
                    strFileName = contactObj.FullName;
                }
            }

            catch (Exception ex)
            {
                // A null contactObj throws here, and the method then returns null.
                MessageClass.ObjLogger.Error("Methods->GetContactFileName :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace ::" + ex.StackTrace);
            }
            finally
            {
                // Clears only the local parameter; the caller's reference is not affected.
                contactObj = null;
            }
            return strFileName;
        }

        /// <summary>
        /// Reads the source PDF, places one image at a position worked out from page 1, and draws
        /// it at the given opacity over every page into destinationPath. The file at
        /// destinationPath is replaced. Returns false if the details are null, if any page fails or
        /// if anything else throws.
        /// </summary>
        internal bool AddWatermark(WatermarkDetails p_WatermarkDetails)
        {
            PdfReader pdfReader = null;
            Rectangle psize = null;
            PdfStamper pdfStamper = null;
            FileStream fsDestination = null;
            bool bSuccess = true;

            try
            {
                if (p_WatermarkDetails == null)
                {
                    MessageClass.ObjLogger.Error("Methods->AddWatermark:: WatermarkDetails object is null.");
                    return false;
                }

                // Checks only that the three paths are non-empty. Whether the files exist is left
                // to PdfReader and Image.GetInstance, which throw into the outer catch.
                bool bValidateWatermarkDetailsParameters = ValidateWatermarkDetailsParameters(p_WatermarkDetails.sourcePath, p_WatermarkDetails.destinationPath, p_WatermarkDetails.ImagePath);

                if (bValidateWatermarkDetailsParameters)
                {
                    pdfReader = new PdfReader(p_WatermarkDetails.sourcePath);
                    psize = pdfReader.GetPageSize(1);

                    if (pdfReader != null)
                    {
                        // The rotated size of page 1 drives both scaling and position for every
                        // page. Pages of another size or rotation get the same absolute
                        // coordinates.
                        Rectangle psizeR = pdfReader.GetPageSizeWithRotation(1);
                        //We create a stream for writing the new pdf file; an existing file is replaced
                        fsDestination = new FileStream(p_WatermarkDetails.destinationPath, FileMode.Create);
                        pdfStamper = new PdfStamper(pdfReader, fsDestination);

                        //Create our watermark image using the passed image path
                        iTextSharp.text.Image imgWatermark = iTextSharp.text.Image.GetInstance(p_WatermarkDetails.ImagePath);

                        // With scaleTofit the image is capped at a third of the page in each
                        // direction, otherwise at the full page. ScaleToFit keeps the aspect
                        // ratio. Example: on a 612x792 page a 400x300 image is capped at 204x264;
                        // the factor is min(204/400, 264/300) = 0.51, so it becomes 204x153.
                        // Smaller images are never enlarged.
                        if (p_WatermarkDetails.scaleTofit)
                        {
                            if (imgWatermark.Width > psizeR.Width / 3 || imgWatermark.Height > psizeR.Height / 3)
                            {
                                imgWatermark.ScaleToFit(psizeR.Width / 3, psizeR.Height / 3);
                            }
                        }
                        else
                        {
                            if (imgWatermark.Width > psizeR.Width || imgWatermark.Height > psizeR.Height)
                            {
                                imgWatermark.ScaleToFit(psizeR.Width, psizeR.Height);
                            }
                        }

                        // PDF coordinates start at the bottom-left corner, so "Top" positions
                        // subtract the scaled height and Y_Position from the page height.
                        // X_Position and Y_Position are margins from the nearest edge; centered
                        // axes ignore them.
                        float WidthPosition;
                        float HeightPosition;

                        float PageWidth = psizeR.Width;
                        float PageHeight = psizeR.Height;

                        switch (p_WatermarkDetails.position)
                        {
                            // Example: page height 792, scaled height 153, Y_Position 10 gives a
                            // bottom edge at 792 - 153 - 10 = 629, so the image's top sits 10
                            // points below the page top.
                            case Position.TopLeft: WidthPosition = (p_WatermarkDetails.X_Position);
                                HeightPosition = PageHeight - imgWatermark.ScaledHeight - p_WatermarkDetails.Y_Position; break;
                            case Position.TopCenter: WidthPosition = (PageWidth - imgWatermark.ScaledWidth) / 2;
                                HeightPosition = PageHeight - imgWatermark.ScaledHeight - p_WatermarkDetails.Y_Position; break;
                            case Position.TopRight: WidthPosition = (PageWidth - imgWatermark.ScaledWidth - p_WatermarkDetails.X_Position);
                                HeightPosition = PageHeight - imgWatermark.ScaledHeight - p_WatermarkDetails.Y_Position; break;
                            case Position.MiddleLeft: WidthPosition = (p_WatermarkDetails.X_Position);
                                HeightPosition = (PageHeight - imgWatermark.ScaledHeight) / 2; break;
                            case Position.MiddleCenter: WidthPosition = (PageWidth - imgWatermark.ScaledWidth) / 2;
                                HeightPosition = (PageHeight - imgWatermark.ScaledHeight) / 2; break;
                            case Position.MiddleRight: WidthPosition = (PageWidth - imgWatermark.ScaledWidth - p_WatermarkDetails.X_Position);
                                HeightPosition = (PageHeight - imgWatermark.ScaledHeight) / 2; break;
                            case Position.BottomLeft: WidthPosition = (p_WatermarkDetails.X_Position);
                                HeightPosition = (p_WatermarkDetails.Y_Position); break;
                            case Position.BottomCenter: WidthPosition = (PageWidth - imgWatermark.ScaledWidth) / 2;
                                HeightPosition = (p_WatermarkDetails.Y_Position); break;
                            case Position.BottomRight: WidthPosition = (PageWidth - imgWatermark.ScaledWidth - p_WatermarkDetails.X_Position);
                                HeightPosition = (p_WatermarkDetails.Y_Position); break;
                            // Any position value not listed is centered, the same as MiddleCenter.
                            default: WidthPosition = (PageWidth - imgWatermark.ScaledWidth) / 2;
                                HeightPosition = (PageHeight - imgWatermark.ScaledHeight) / 2; break;
                        }




                        // The position is set once on the shared image object, so every page gets
                        // the same placement.
                        imgWatermark.SetAbsolutePosition(WidthPosition, HeightPosition);
                        // iTextSharp numbers pages from 1, so the loop runs 1..NumberOfPages
                        // inclusive.
                        for (int pageNumber = 1; pageNumber <= pdfReader.NumberOfPages; pageNumber++)
                        {
                            try
                            {
                                // GetOverContent draws above the existing page content, so the
                                // watermark is not hidden by page drawings.
                                PdfContentByte pdfContentByte = pdfStamper.GetOverContent(pageNumber);
                                // A fresh graphics state per page applies imageOpacity (0
                                // transparent to 1 opaque) to this page's over-content layer.
                                PdfGState gs = new PdfGState();
                                gs.FillOpacity = p_WatermarkDetails.imageOpacity;
                                pdfContentByte.SetGState(gs);
                                pdfContentByte.AddImage(imgWatermark);

                            }
                            catch (Exception)
                            {
                                // A failed page is logged and skipped, and the loop goes on with
                                // the next page. The output is still written, with the watermark
                                // missing on that page, and the method returns false.
                                bSuccess = false;
                                MessageClass.ObjLogger.Error("Methods->AddWatermark:: foreach->adding watermark image to page");
                                continue;
                            }
                        }
                    }
                    else
                    {
                        bSuccess = false;
                        MessageClass.ObjLogger.Error("Methods->AddWatermark:: pdfReader object is null.");
                    }
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                MessageClass.ObjLogger.Error("Methods->AddWatermark:: Message: '" + ex.Message + "'");
                MessageClass.ObjLogger.Error("Methods->AddWatermark:: StackTrace: '" + ex.StackTrace + "'");
            }
            finally
            {
                // The stamper must be closed before the reader: Close writes the finished PDF to
                // the stream, and it needs the reader still open.
                if (pdfStamper != null)
                    pdfStamper.Close();
                pdfStamper = null;
                if (pdfReader != null)
                    pdfReader.Close();
                pdfReader = null;
                // Closing the stamper closes the stream too; this closes it when the stamper was
                // never made.
                if (fsDestination != null)
                    fsDestination.Close();
                fsDestination = null;
            }
            return bSuccess;
        }
        /// <summary>
        /// Checks the source, destination and image paths for null or empty. All three are checked
        /// before returning, so each missing value gets its own log line.
        /// </summary>
        internal bool ValidateWatermarkDetailsParameters(string SourceFilePath, string DestinationFilePath, string ImageFilePath)
        {
            bool bSuccess = true;
            try
            {
                if (string.IsNullOrEmpty(SourceFilePath))
                {
                    bSuccess = false;
                    MessageClass.ObjLogger.Error("Methods->ValidateWatermarkDetailsParameters:: " + MessageClass.ErrMsg_SourceFileDoesNotExists);
                }
                if (string.IsNullOrEmpty(DestinationFilePath))
                {
                    bSuccess = false;
                    MessageClass.ObjLogger.Error("Methods->ValidateWatermarkDetailsParameters:: " + MessageClass.ErrMsg_DestinationFileDoesNotExists);
                }
                if (string.IsNullOrEmpty(ImageFilePath))
                {
                    bSuccess = false;
                    MessageClass.ObjLogger.Error("Methods->ValidateWatermarkDetailsParameters:: " + MessageClass.ErrMsg_ImageFileDoesNotExists);
                }
            }
            catch (Exception ex)
            {
                bSuccess = false;
                MessageClass.ObjLogger.Error("Methods->ValidateWatermarkDetailsParameters:: Message: '" + ex.Message + "'");
                MessageClass.ObjLogger.Error("Methods->ValidateWatermarkDetailsParameters:: StackTrace: '" + ex.StackTrace + "'");
            }

            return bSuccess;
        }

        /// <summary>
        /// Writes Contents to FilePath. If OverwriteFileIfExists is false and the file exists, it
        /// is left as is. Write errors, such as a missing folder, are logged and not rethrown, so
        /// callers cannot tell whether the file was written.
        /// </summary>
        internal void CreateFile(string FilePath, string Contents, bool OverwriteFileIfExists)
        {
            try
            {
                if (!OverwriteFileIfExists)
                {
                    if (!File.Exists(FilePath))
                    {
                        File.WriteAllText(FilePath, Contents);
                    }
                }
                else
                {
                    File.WriteAllText(FilePath, Contents);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CreateFile :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                FilePath = null;
                Contents = null;
            }
        }

        /// <summary>
        /// Returns DestinationFilePath, or a shortened path from ProcessLongPath. When
        /// SaveFileDirectlyInShortFolderPath is false and CheckIfFolderIsPresent accepts the
        /// destination, the path is rewritten only if it is longer than
        /// MessageClass.LongFilePathLimit. In every other case it always goes through
        /// ProcessLongPath. On an exception the original path is returned.
        /// </summary>
        internal string GetShortFilePathIfExceedsLongPath(string ShortFolderPath, string DestinationFilePath, bool SaveFileDirectlyInShortFolderPath)
        {
            bool fileExceedsLength = false;
            string resultFilePath = DestinationFilePath;
            string DestinationFileName = null;
            string DestinationFileExt = null;
            try
            {
                if (!string.IsNullOrEmpty(resultFilePath))
                {
                    if (!SaveFileDirectlyInShortFolderPath)
                    {
                        if (CheckIfFolderIsPresent(DestinationFilePath))
                        {
                            // These lines assume a backslash and a dot in the path. A name without
                            // a dot makes Substring throw, and the catch then returns the path
                            // unchanged.
                            DestinationFileName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf(@"\") + 1);
                            DestinationFileName = DestinationFileName.Substring(0, DestinationFileName.LastIndexOf(@"."));
                            DestinationFileExt = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf(@"."));

                            if (DestinationFilePath.Length > MessageClass.LongFilePathLimit)
                            {
                                fileExceedsLength = true;
                            }
                            if (fileExceedsLength)
                            {
                                // CreateIssueFileFolder's result replaces ShortFolderPath, so
                                // ProcessLongPath receives that folder and not the one passed in.
                                ShortFolderPath = CreateIssueFileFolder(ShortFolderPath, DestinationFilePath);
                                string DestinationFileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf("."));
                                bool UsePassedShortFolderPath = false;
                                resultFilePath = ProcessLongPath(ShortFolderPath, DestinationFilePath, DestinationFileExtension, UsePassedShortFolderPath);
                            }
                            else
                            {
                                resultFilePath = DestinationFilePath;
                            }
                        }
                        else
                        {
                            string DestinationFileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf("."));
                            bool UsePassedShortFolderPath = false;
                            resultFilePath = ProcessLongPath(ShortFolderPath, DestinationFilePath, DestinationFileExtension, UsePassedShortFolderPath);
                        }
                    }
                    else
                    {
                        string DestinationFileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf("."));
                        bool UsePassedShortFolderPath = false;
                        resultFilePath = ProcessLongPath(ShortFolderPath, DestinationFilePath, DestinationFileExtension, UsePassedShortFolderPath);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetShortFilePathIfExceedsLongPath :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }

            return resultFilePath;
        }

        /// <summary>
        /// Rewrites DestinationFilePath in place and returns whether the path, after any rename for
        /// an existing file, was longer than 242 characters. Too-long paths move into the
        /// IssueFileFolderName subfolder of ShortFolderPath, and the file name is cut until the
        /// path fits.
        /// </summary>
        internal bool GetShortFilePathIfExceedsLongPath(string ShortFolderPath, ref string DestinationFilePath)
        {
            bool fileExceedsLength = false;
            string resultFilePath = DestinationFilePath;
            string DestinationFileName = null;
            string DestinationFileExt = null;
            try
            {
                if (!string.IsNullOrEmpty(resultFilePath))
                {
                    // An existing file is never overwritten: the path is first renamed to a free
                    // "name(n).ext" variant, and that new path is the one measured.
                    if (File.Exists(resultFilePath))
                    {
                        DestinationFilePath = CreateNewFileIsFileExistAlready(resultFilePath);
                        resultFilePath = DestinationFilePath;
                    }
                    // The name and extension are split at the last backslash and the last dot. A
                    // file name with no dot makes Substring throw, and the catch leaves
                    // DestinationFilePath as it was after any rename.
                    DestinationFileName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf(@"\") + 1);
                    DestinationFileName = DestinationFileName.Substring(0, DestinationFileName.LastIndexOf(@"."));
                    DestinationFileExt = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf(@"."));

                    // 242 is the fixed limit here, separate from MessageClass.LongFilePathLimit
                    // used by the other overload.
                    if (DestinationFilePath.Length > 242)
                    {
                        fileExceedsLength = true;
                    }
                    if (fileExceedsLength)
                    {
                        // With no ShortFolderPath the file stays in its own folder, so only
                        // cutting the name can shorten the path.
                        if (string.IsNullOrEmpty(ShortFolderPath))
                        {
                            ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf(@"\"));
                        }
                        else
                        {
                            if (!System.IO.Directory.Exists(ShortFolderPath.TrimEnd('\\') + @"\" + MessageClass.IssueFileFolderName))
                            {
                                try
                                {
                                    System.IO.Directory.CreateDirectory(ShortFolderPath.TrimEnd('\\') + @"\" + MessageClass.IssueFileFolderName);
                                }
                                catch (IOException ex)
                                {
                                    // GetHRForException gives an HRESULT, and its low 16 bits hold
                                    // the Win32 error code that is compared below.
                                    int dwErrorCode = (Marshal.GetHRForException(ex) & 0xFFFF);
                                    // disk full error codes (39 and 112)
                                    if (dwErrorCode == 39 || dwErrorCode == (int)0x70)
                                    {
                                        raiseEvent();
                                    }
                                }
                                // The subfolder path is used even if creating it failed, so a
                                // later write to it can fail.
                                ShortFolderPath = ShortFolderPath.TrimEnd('\\') + @"\" + MessageClass.IssueFileFolderName;
                            }
                            else
                            {
                                ShortFolderPath = ShortFolderPath.TrimEnd('\\') + @"\" + MessageClass.IssueFileFolderName;
                            }
                        }
                        // The length is measured without the extension. Each pass drops one
                        // trailing character from the name and stops at length 242 or at a
                        // one-character name. Example: with the folder part at 230 characters and
                        // a 20-character name, the name is cut to 11 characters (230 + 1 + 11 =
                        // 242). The extension is added afterwards, so the final path can be longer
                        // than 242 by the extension's length.
                        resultFilePath = ShortFolderPath.TrimEnd('\\') + @"\" + DestinationFileName;
                        int DestinationFileNameLen = DestinationFileName.Length;
                        if (resultFilePath.Length > 242)
                        {
                            while (resultFilePath.Length > 242)
                            {
                                if (DestinationFileNameLen == 1)
                                {
                                    break;
                                }
                                resultFilePath = ShortFolderPath.TrimEnd('\\') + @"\" + DestinationFileName.Substring(0, DestinationFileNameLen - 1);
                                DestinationFileNameLen = DestinationFileNameLen - 1;
                            }
                        }
                        else
                        {
                            DestinationFilePath = resultFilePath + DestinationFileExt;
                        }
                        resultFilePath += DestinationFileExt;
                    }
                    else
                    {
                        resultFilePath = DestinationFilePath;
                    }
                }
                // Written back in every branch, so the caller's variable always holds the path to
                // use, renamed and/or shortened.
                DestinationFilePath = resultFilePath;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetShortFilePathIfExceedsLongPath :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }

            return fileExceedsLength;
        }

        /// <summary>
        /// Returns the first path that does not exist, trying the name with (1), (2), ... before
        /// the extension. Example: if "a.pdf" and "a(1).pdf" both exist, "a(2).pdf" is returned.
        /// Each try is built from the original base name, so names never nest like "a(1)(1)". A
        /// path that does not exist is returned unchanged.
        /// </summary>
        internal string CreateNewFileIsFileExistAlready(string p_strFilePath)
        {
            string strDirectory = string.Empty;
            string strFileName = string.Empty;
            string strExt = string.Empty;
            int iCount = 1;
            try
            {
                strFileName = Path.GetFileNameWithoutExtension(p_strFilePath);
                strDirectory = Path.GetDirectoryName(p_strFilePath);
                strExt = Path.GetExtension(p_strFilePath);
                // Another process can create the chosen file between this check and the caller's
                // write, so the name is free only at the moment of the check.
                while (File.Exists(p_strFilePath))
                {
                    p_strFilePath = strDirectory + "\\" + strFileName + "(" + iCount++ + ")" + strExt;
                }
            }
            catch (Exception) { }
            return p_strFilePath;
        }

        /// <summary>
        /// Turns an HTML body into plain text. Line breaks and tabs are first flattened to spaces.
        /// Then head, script and style blocks are removed, cell, row, paragraph and line tags
        /// become tabs and carriage returns, all remaining tags are stripped and a few entities are
        /// decoded. On any error the original source is returned.
        /// </summary>
        internal string GetTextFromHTMLScript(string source)
        {
            // Replace new lines and tabs
            try
            {
                string str;
                str = source.Replace("\r", " ");
                str = str.Replace("\n", " ");
                str = str.Replace("\t", string.Empty);

                // Remove multiple white spaces from HTML
                str = Regex.Replace(str, "( )+", " ");

                // Remove HEAD tag
                str = Regex.Replace(str, "<( )*head([^>])*>", "<head>", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(<( )*(/)( )*head( )*>)", "</head>", RegexOptions.IgnoreCase);
                // The greedy ".*" matches from the first opening head tag to the last closing
                // one. The script and style matches below are lazy (".*?"), so each block is
                // removed on its own and the text between two blocks stays. The tags are
                // normalised first so that these matches find them.
                str = Regex.Replace(str, "(<head>).*(</head>)", string.Empty, RegexOptions.IgnoreCase);

                // Remove any JavaScript
                str = Regex.Replace(str, "<( )*script([^>])*>", "<script>", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(<( )*(/)( )*script( )*>)", "</script>", RegexOptions.IgnoreCase);
                // Multiline is off, but line breaks were already turned into spaces above, so
                // ".*?" can reach a closing tag on what was a later line.
                str = Regex.Replace(str, "(<script>).*?(</script>)", string.Empty, RegexOptions.IgnoreCase);

                // Remove any CSS
                str = Regex.Replace(str, "<( )*style([^>])*>", "<style>", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(<( )*(/)( )*style( )*>)", "</style>", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(<style>).*?(</style>)", string.Empty, RegexOptions.IgnoreCase);

                // Insert tabs in spaces of <td> tags              
                str = Regex.Replace(str, "<( )*td([^>])*>", "\t", RegexOptions.IgnoreCase);

                // Insert line breaks in places of <BR> and <LI> tags              
                str = Regex.Replace(str, "<( )*br( )*>", "\r", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "<( )*li( )*>", "\r", RegexOptions.IgnoreCase);

                // Insert line paragraphs (double line breaks) in place
                // if <P>, <DIV> and <TR> tags
                str = Regex.Replace(str, "<( )*div([^>])*>", "\r\r", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "<( )*tr([^>])*>", "\r\r", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "<( )*p([^>])*>", "\r\r", RegexOptions.IgnoreCase);

                // Remove remaining tags like <a>, links, images,
                // comments etc - anything thats enclosed inside < >
                str = Regex.Replace(str, "<[^>]*>", string.Empty, RegexOptions.IgnoreCase);

                // Replace special characters:              
                str = Regex.Replace(str, " ", " ", RegexOptions.IgnoreCase);

                str = Regex.Replace(str, "&bull;", " * ", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&lsaquo;", "<", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&rsaquo;", ">", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&trade;", "(tm)", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&frasl;", "/", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&lt;", "<", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&gt;", ">", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&copy;", "(c)", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "&reg;", "(r)", RegexOptions.IgnoreCase);
                // Remove all other entities
                str = Regex.Replace(str, "&(.{2,6});", string.Empty, RegexOptions.IgnoreCase);

                // Make line breaks consistant
                str = str.Replace("\n", "\r");

                // Remove extra spaces after line breaks and/or tabs
                // so that there will be only line breaks/tabs instead of
                // breaks/tabs + space(s) + break/tab
                str = Regex.Replace(str, "(\r)( )+(\r)", "\r\r", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(\t)( )+(\t)", "\t\t", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(\t)( )+(\r)", "\t\r", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "(\r)( )+(\t)", "\r\t", RegexOptions.IgnoreCase);
                // Remove empty lines with spaces between them so that it
                // becomes regular pair of line breaks
                str = Regex.Replace(str, "(\r)(\t)+(\r)", "\r\r", RegexOptions.IgnoreCase);

                // Remove redundant tabs (caused by <table> <tr> <td> </td> </tr> </table> structure)
                str = Regex.Replace(str, "(\r)(\t)+", "\r\t", RegexOptions.IgnoreCase);

                // Remove any 3x (or more) spaced empty lines - replace it with
                // 2xempty double lines only
                string breaks = "\r\r\r";
                string tabs = "\t\t\t\t\t";
                // Each pass collapses runs one longer than the last pass (3 returns, then 4, and
                // so on) and likewise for runs of 5 or more tabs. Example: a run of five \r
                // becomes four on the pass for "\r\r\r\r\r", then two on a later pass for
                // "\r\r\r\r". The loop bound is the text length, which is at least as long as any
                // run.
                for (int index = 0; index < str.Length; index++)
                {
                    str = str.Replace(breaks, "\r\r");
                    str = str.Replace(tabs, "\t\t\t\t");
                    breaks += "\r";
                    tabs += "\t";
                }
                return str;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetTextFromHTMLScript :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
                return source;
            }
        }

        /// <summary>
        /// Writes HtmlFormat to FileNameWithoutExtension + ".html" inside HtmlFolderPath, replacing
        /// any existing file. WriteLine adds a trailing line break. Returns true only if the write
        /// and close both succeed.
        /// </summary>
        internal bool SaveHtmlFormatToHtmlFile(string HtmlFormat, string HtmlFolderPath, string FileNameWithoutExtension)
        {
            bool bSuccess = false;

            StreamWriter srHtmlFile = null;
            try
            {
                FileNameWithoutExtension += ".html";

                // TrimEnd keeps the path to one backslash whether or not the folder path ends with
                // one.
                srHtmlFile = new StreamWriter(HtmlFolderPath.TrimEnd('\\') + "\\" + FileNameWithoutExtension, false);
                srHtmlFile.WriteLine(HtmlFormat);
                srHtmlFile.Close();

                bSuccess = true;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->SaveHtmlFormatToHtmlFile :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                if (srHtmlFile != null)
                {
                    srHtmlFile.Close();
                    srHtmlFile = null;
                }
                HtmlFormat = null;
                HtmlFolderPath = null;
                FileNameWithoutExtension = null;
            }
            return bSuccess;
        }

        /// <summary>
        /// This function creates a folder in the temp storage path and 
        /// returns the full path to caller function.
        /// On failure it returns null
        /// </summary>
        /// <param name="TempStoragePath">Folder in which the new folder is created</param>
        /// <param name="FolderCreated">returns true or false</param>
        /// <returns></returns>
        internal string CreateFolderForTempStoringEmlFiles(string TempStoragePath, out bool FolderCreated)
        {
            string strPath = null;
            FolderCreated = false;
            try
            {
                strPath = CreateFolder(TempStoragePath, MessageClass.TempEmlFolderName, out FolderCreated);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CreateFolderForTempStoringEmlFiles :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                TempStoragePath = null;
            }
            return strPath;
        }

        /// <summary>
        /// This function creates a folder in the temp storage path and 
        /// returns the full path to caller function.
        /// On failure it returns null
        /// </summary>
        /// <param name="TempStoragePath">Folder in which the new folder is created</param>
        /// <param name="FolderCreated">returns true or false</param>
        /// <returns></returns>
        private string CreateFolderForTempStoringHtmlFiles(string TempStoragePath, out bool FolderCreated)
        {
            string strPath = null;
            FolderCreated = false;
            try
            {
                strPath = CreateFolder(TempStoragePath, MessageClass.TempHtmlFolderName, out FolderCreated);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CreateFolderForTempStoringHtmlFiles :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                TempStoragePath = null;
            }
            return strPath;
        }

        /// <summary>
        /// This function returns a string according to the passed Integer value, 
        /// </summary>
        /// <param name="Busy">1 means busy, anything else free</param>
        /// <returns></returns>
        internal string GetBusyString(int Busy)
        {
            switch (Busy.ToString())
            {
                case "1": return "Busy";
                default: return "Free";
            }
        }

        /// <summary>
        /// Uses a Windows Forms RichTextBox to parse the RTF and read back its plain text. If the
        /// RTF is invalid, setting Rtf throws, and the original RTF string is returned unchanged,
        /// so callers can get raw RTF back.
        /// </summary>
        internal string GetPlainTextFromRtfScript(string RtfScript)
        {
            string ReturnString = RtfScript;
            System.Windows.Forms.RichTextBox RTB1 = null;

            try
            {
                // RichTextBox is a Windows Forms control, so this needs the Windows Forms assembly
                // at run time and is normally called on an STA thread.
                RTB1 = new System.Windows.Forms.RichTextBox();
                RTB1.Rtf = RtfScript;
                ReturnString = RTB1.Text;
            }
             catch (Exception ex)
             {
                MessageClass.ObjLogger.Error("Methods->GetPlainTextFromRtfScript :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace ::" + ex.StackTrace);
            }
            finally
            {
                // If the RichTextBox constructor itself throws, RTB1 is still null here and there
                // is nothing to dispose.
                if (RTB1 != null)
                    RTB1.Dispose();
                RTB1 = null;
            }

            return ReturnString;
        }
    }
}
