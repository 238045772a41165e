/*
 * Checks conversion inputs, turns output file paths into usable and short enough ones, and
 * converts mail items into PDF files on disk. ValidateParameters checks the arguments.
 * GetValidPathName runs a path through RemoveInvalidCharsFromFilePath and CheckIfFolderIsPresent,
 * and sends long or unplaced paths to ProcessLongPath, which records the chosen location in the
 * shared MessageClass.IssueFilePath. convertToPDF and ConvertEmailToPDF each build a temporary PDF
 * and pass it through optional steps such as the MIME header view and attachment handling. They
 * then copy or watermark it into the destination folder. When that folder cannot be created for a
 * reason other than an IOException, both fall back to the folder held in
 * MessageClass.IssueFilePath, and disk-full errors are reported through raiseEvent.
 */
using log4net;
using MailBee.Mime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HtmlWriter2;
using Itenso.Rtf;
using Itenso.Rtf.Support;
using System.Diagnostics;
using System.Threading;
using System.IO.Compression;
using System.Management;
using System.Diagnostics.CodeAnalysis;


using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using iTextSharp.text;
using System.Linq;
using Aspose.Slides;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using NReco.PdfGenerator;

using Aspose.Cells;
using iTextSharp.text.pdf;
using TORTEZA.Writer.SysWriterCommon;

namespace PDFWriter
{
    partial class Methods
    {
        /// <summary>
        /// Checks a conversion's arguments and gives one combined result: a missing folder path or
        /// a null message item makes it return false, and every failing check is logged rather than
        /// only the first. An empty file name is not an error in this overload; the ref parameter
        /// is set to "No subject" and the caller goes on with that name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ValidateParameters(string DestinationFolderPath, ref string DestinationFileName, GenericMessageItem objGenericMsgItem)
        {
            bool blnIsValidParameter = true;
            try
            {
                if (string.IsNullOrEmpty(DestinationFolderPath))
                {
                    MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_DestinationFolderPath_Is_Null);
                    blnIsValidParameter = false;
                }

                if (string.IsNullOrEmpty(DestinationFileName))
                {
                    DestinationFileName = "No subject";
                }

                if (objGenericMsgItem == null)
                {
                    MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_AppointmentObj_Is_Null);
                    blnIsValidParameter = false;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Nreco Third Party Dll Problem!!!");
                MessageClass.ObjLogger.Error("Methods->ValidateParameters :: ", ex);
                MessageClass.ObjLogger.Error("Stack Trace :: " + ex.StackTrace);
            }
            finally
            {
                // Clearing these parameters only affects this method's own copies, so the caller's
                // folder path and item stay as they were. DestinationFileName is passed by ref and
                // is not cleared, so its "No subject" default reaches the caller.
                DestinationFolderPath = null;
                objGenericMsgItem = null;
            }

            return blnIsValidParameter;
        }
        /// <summary>
        /// Stricter overload that also needs a temp storage path. Here an empty file name is an
        /// error instead of being defaulted, and all four checks run, so each missing value is
        /// logged before false is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ValidateParameters(string DestinationFolderPath, string DestinationFileName, GenericMessageItem objGenericMsgItem, string TempStoragePath)
        {
            bool blnIsValidParameter = true;
            try
            {
                if (string.IsNullOrEmpty(DestinationFolderPath))
                {
                    MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_DestinationFolderPath_Is_Null);
                    blnIsValidParameter = false;
                }

                if (string.IsNullOrEmpty(DestinationFileName))
                {
                    MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_DestFileName_Is_Null);
                    blnIsValidParameter = false;
                }

                if (objGenericMsgItem == null)
                {
                    MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_AppointmentObj_Is_Null);
                    blnIsValidParameter = false;
                }

                if (string.IsNullOrEmpty(TempStoragePath))
                {
                    MessageClass.ObjLogger.Error("Methods->ValidateParameters :: " + MessageClass.ErrMsg_TempStoragePath_Is_Null);
                    blnIsValidParameter = false;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ValidateParameters :: ", ex);
                MessageClass.ObjLogger.Error("Stack Trace :: " + ex.StackTrace);
            }
            finally
            {
                // All three parameters are passed by value, so clearing them leaves the caller's
                // values intact.
                DestinationFolderPath = null;
                DestinationFileName = null;
                objGenericMsgItem = null;
            }

            return blnIsValidParameter;
        }

        /// <summary>
        /// Splits the path at its first backslash and cleans only the part after it, so the drive's
        /// colon survives. Example: "C:\Out\Re: a?b.pdf" gives directorypath "C:" and the rest
        /// "\Out\Re: a?b.pdf". The rest becomes "\Out\Re_ a_b.pdf", and the result is "C:\Out\Re_
        /// a_b.pdf". Backslashes are never replaced, so folder separators stay intact.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RemoveInvalidCharsFromFilePath(string p_strFilePath)
        {
            string strParsedFilePath = p_strFilePath;
            string strParsedFileName = null;
            string directorypath = null;
            try
            {
                // With no backslash in the path, IndexOf returns -1 and Substring throws. The
                // catch then leaves both parts null, and the method returns an empty string.
                directorypath = p_strFilePath.Substring(0, p_strFilePath.IndexOf("\\", 0));
                strParsedFileName = p_strFilePath.Substring(p_strFilePath.IndexOf("\\", 0));

                foreach (char chrInvalidPathChar in Path.GetInvalidPathChars())
                {
                    strParsedFileName = strParsedFileName.Replace(chrInvalidPathChar, '_');
                }
                // Wildcards, quotes, angle brackets, the forward slash and the colon are forbidden
                // in Windows file names. They are replaced one by one here, whether or not the
                // invalid-path list above already covered them.
                strParsedFileName = strParsedFileName.Replace("*", "_");
                strParsedFileName = strParsedFileName.Replace("\"", "_");
                strParsedFileName = strParsedFileName.Replace("?", "_");
                strParsedFileName = strParsedFileName.Replace("/", "_");
                strParsedFileName = strParsedFileName.Replace(">", "_");
                strParsedFileName = strParsedFileName.Replace("<", "_");
                strParsedFileName = strParsedFileName.Replace(":", "_");
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->RemoveInvalidCharsFromFilePath :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace ::" + ex.StackTrace);
            }

            return directorypath + strParsedFileName;
        }
        /// <summary>
        /// Produces the path a file will actually be written to, and sets FileNameChanged whenever
        /// the shortening or short-folder branch is taken. The path is cleaned, split into folder,
        /// base name and extension, and rebuilt. The route then depends on
        /// SaveFileDirectlyInShortFolderPath, on whether the folder exists and on the path's
        /// length. Example: "C:\Out\Re: hi.msg.pdf" is first cleaned to "C:\Out\Re_ hi.msg.pdf",
        /// which gives the extension ".pdf" and the base name "Re_ hi.msg".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetValidPathName(string DestinationFolderPath, string DestinationFilePath, string ShortFolderPath,
            bool saveAttachInNativeFormat, bool SaveFileDirectlyInShortFolderPath, out bool FileNameChanged)
        {

            string newFilePath = string.Empty;
            string extension = string.Empty;
            string originalFileName = string.Empty;
            string changedFileName = string.Empty;
            string DestinationFilePathWithoutName = string.Empty;
            string tempstring = string.Empty;
            int total_length = 0;
            FileNameChanged = false;

            try
            {
                DestinationFilePath = RemoveInvalidCharsFromFilePath(DestinationFilePath);

                // The extension runs from the last dot in the whole path, and the base name has
                // surrounding spaces and dots trimmed before RemoveInvalidCharsFromFileName cleans
                // it. A path with no dot makes Substring throw, and the catch then returns an
                // empty string because newFilePath is still empty.
                extension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf("."));
                originalFileName = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
                DestinationFilePathWithoutName = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf("\\"));
                changedFileName = originalFileName.Substring(0, originalFileName.LastIndexOf('.')).Trim();
                changedFileName = changedFileName.Trim('.');
                changedFileName = RemoveInvalidCharsFromFileName(changedFileName);
                string originalFileNameWithExt = originalFileName;
                if (extension.ToLower() == ".html" || extension.ToLower() == ".htm")
                {
                    newFilePath = DestinationFilePathWithoutName + "\\" + changedFileName + extension;
                }
                else
                {

                    newFilePath = DestinationFilePathWithoutName + "\\" + changedFileName + extension;
                }

                // This is the cleaned path before any shortening; it is reported as
                // OriginalFileName when the name changes.
                string originalFilePath = newFilePath;
                // Only an existing folder gets the in-place length checks. A missing folder and
                // the direct short-folder option both send the file straight to ProcessLongPath.
                if (!SaveFileDirectlyInShortFolderPath)
                {
                    if (CheckIfFolderIsPresent(newFilePath))
                    {
                        bool isfileLong = IsLongFilePath(newFilePath);
                        if (isfileLong)
                        {
                            FileNameChanged = true;

                            // GetShortFilePath first tries to fit the name inside the same folder.
                            // The file moves to ShortFolderPath only if the result is still too
                            // long.
                            newFilePath = GetShortFilePath(DestinationFilePathWithoutName, changedFileName, extension);


                            if (IsLongFilePath(newFilePath))
                            {


                                if (!string.IsNullOrEmpty(ShortFolderPath))
                                {
                                    newFilePath = ProcessLongPath(ShortFolderPath, newFilePath, extension, saveAttachInNativeFormat);
                                }
                                else
                                {
                                    // Without a short folder the still-long path is kept, and any
                                    // attached onExportFileNameChanged handler is only told of the
                                    // rename.
                                    ExportFileInfo fileinfo = new ExportFileInfo();
                                    fileinfo.OriginalFileName = originalFilePath;
                                    fileinfo.ChangedFileName = newFilePath;
                                    onExportFileNameChanged?.Invoke(fileinfo);
                                }
                            }
                            else
                            {
                                // The shortened path fits, so it is used in place and the rename
                                // is reported to any attached handler.
                                ExportFileInfo fileinfo = new ExportFileInfo();
                                fileinfo.OriginalFileName = originalFilePath;
                                fileinfo.ChangedFileName = newFilePath;
                                onExportFileNameChanged?.Invoke(fileinfo);
                            }
                        }
                    }
                    else
                    {
                        FileNameChanged = true;
                        newFilePath = ProcessLongPath(ShortFolderPath, newFilePath, extension, saveAttachInNativeFormat);
                    }
                }
                else
                {
                    FileNameChanged = true;
                    newFilePath = ProcessLongPath(ShortFolderPath, newFilePath, extension, saveAttachInNativeFormat);
                }
            }
            catch (Exception objException)
            {
                MessageClass.ObjLogger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + objException.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objException.StackTrace);
            }
            return newFilePath;
        }
        /// <summary>
        /// Takes the text before the last backslash as the folder and reports whether that folder
        /// exists. An empty input gives false. An input with no backslash makes Substring throw;
        /// this is logged under the GetValidPathName label and also gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckIfFolderIsPresent(string DestinationFilePath)
        {
            bool retValue = false;
            try
            {
                if (!string.IsNullOrEmpty(DestinationFilePath))
                {
                    string str = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf("\\"));
                    if (Directory.Exists(str))
                    {
                        retValue = true;
                    }
                }
            }
            catch (Exception objException)
            {
                MessageClass.ObjLogger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + objException.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objException.StackTrace);
            }
            return retValue;
        }
        /// <summary>
        /// Moves a file path into the short folder when files are written separately, that is when
        /// Create_SinglePDF is false; otherwise FilePath is returned unchanged. The chosen location
        /// is stored in MessageClass.IssueFilePath, which convertToPDF and ConvertEmailToPDF later
        /// use as a fallback folder. The rename is reported to onExportFileNameChanged handlers. An
        /// exception is logged, and if it comes before the new path is built, as with a null
        /// ShortFolderPath, the original path is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ProcessLongPath(string ShortFolderPath, string FilePath, string Extension, bool saveAttachInNativeFormat)
        {
            string filename = null;
            string filePath = FilePath;
            try
            {
                if (!Create_SinglePDF)
                {
                    ExportFileInfo fileinfo = new ExportFileInfo();
                    fileinfo.OriginalFileName = filePath;
                    // A short folder whose path already contains "BRASATRO" is used directly.
                    // Otherwise a per-file subfolder is made under it first.
                    if (!ShortFolderPath.Contains("BRASATRO"))
                        ShortFolderPath = CreateIssueFileFolder(ShortFolderPath, filePath);

                    filename = filePath.Substring(filePath.LastIndexOf('\\') + 1).Trim();


                    // IssueFilePath is first set to the plain name so GetNewFileName can derive a
                    // free name from it, and is then overwritten with that result.
                    MessageClass.IssueFilePath = ShortFolderPath + "\\" + filename;
                    string NewFileName = GetNewFileName(MessageClass.IssueFilePath, saveAttachInNativeFormat);
                    MessageClass.IssueFilePath = ShortFolderPath + "\\" + NewFileName;
                    string FileNameWithOutExtesion = GetFileNameWithoutExtension(NewFileName);

                    // The final path is rebuilt through GetShortFilePath from the short folder,
                    // the free name without its extension and the original extension.
                    filePath = GetShortFilePath(ShortFolderPath, FileNameWithOutExtesion, Extension);
                    fileinfo.ChangedFileName = filePath;
                    onExportFileNameChanged?.Invoke(fileinfo);
                }
            }
            catch (Exception objException)
            {
                MessageClass.ObjLogger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + objException.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objException.StackTrace);
            }
            return filePath;
        }
        /// <summary>
        /// Returns a folder name, not a full path, that does not yet exist under
        /// DestinationDirectoryPath, by appending the first free counter in parentheses. Example:
        /// with D:\Out\Mail and D:\Out\Mail(1) both present, it tries Mail(1), then Mail(2), and
        /// returns "Mail(2)". On an exception the original name is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetNewDirNameIfAlreadyExists(string DestinationDirectoryPath, string DirectoryName)
        {
            string retvalue = DirectoryName;
            try
            {
                int tempInt = 0;
                // A trailing backslash on the parent is trimmed first, so the join never doubles
                // the separator.
                string basePath = DestinationDirectoryPath.TrimEnd('\\') + "\\" + DirectoryName;
                string dest = basePath;
                while (Directory.Exists(dest))
                {
                    tempInt++;
                    dest = basePath + "(" + tempInt.ToString() + ")";
                }
                if (tempInt == 0)
                {
                    retvalue = DirectoryName;
                }
                else
                {
                    retvalue = DirectoryName + "(" + tempInt.ToString() + ")";

                }
            }
            catch (Exception objException)
            {
                MessageClass.ObjLogger.Error("MailToPDFConvertor Class -> GetValidPathName() :: " + objException.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + objException.StackTrace);
            }
            finally
            {
                DestinationDirectoryPath = null;
                DirectoryName = null;
            }
            return retvalue;
        }

        /// <summary>
        /// Escapes angle brackets in a header value, so the generated page shows the value as text
        /// instead of reading it as markup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string _FormatHtmlTag(string src)
        {
            // ">" is replaced before "<", so neither replacement touches the other's output. "&"
            // is not escaped, so an existing entity such as "&amp;" in a header passes through
            // unchanged.
            src = src.Replace(">", "&gt;");
            src = src.Replace("<", "&lt;");

            return src;
        }

        /// <summary>
        /// Turns META and IMG tags into self-closing form by inserting "/" before the "&gt;" that
        /// ends each one. Example: "&lt;META charset=x&gt;&lt;IMG src=a&gt;" becomes "&lt;META
        /// charset=x/&gt;&lt;IMG src=a/&gt;". Each pass searches from e_index, the last tag end
        /// found, and html_temp holds the text from that point so the loop can tell whether more
        /// tags remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ProcessTags(string html)
        {
            string stringToFind = "/";

            string html_temp = html;

            int s_index = 0;
            int e_index = 0;

            try
            {
                if (string.IsNullOrEmpty(html)) return html;

                #region META TAGS
                // The loop tests only for the uppercase words META and IMG, while the search for
                // the tag itself ignores case.
                while (html_temp.Contains("META"))
                {
                    s_index = html.IndexOf("meta", e_index, StringComparison.OrdinalIgnoreCase);
                    e_index = html.IndexOf(">", s_index, StringComparison.OrdinalIgnoreCase);

                    html_temp = html.Substring(e_index);

                    html = html.Insert(e_index, stringToFind);
                }
                #endregion
                #region IMG

                // html_temp is reset to the whole text for the IMG pass, but e_index is kept, so
                // the IMG search starts where the last META tag ended.
                html_temp = html;

                while (html_temp.Contains("IMG"))
                {
                    s_index = html.IndexOf("IMG", e_index, StringComparison.OrdinalIgnoreCase);
                    e_index = html.IndexOf(">", s_index, StringComparison.OrdinalIgnoreCase);

                    html_temp = html.Substring(e_index);

                    html = html.Insert(e_index, stringToFind);
                }
                #endregion
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
            }

            return html;
        }


        /// <summary>
        /// Writes a PDF page that lists a message's transport headers. The headers come from the
        /// mail file, read through MailBee, when that file exists, and otherwise from the item's
        /// TransportMessageHeader. The HTML is built in memory and rendered by the converter from
        /// ApplyPDFPageSettings straight to p_strPDFFile. If neither source is available, an empty
        /// string is still passed to the converter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertMIMEToPDF(string p_strMailFile, string p_strPDFFile, CreateParams p_objParams)
        {
            MailMessage objMimeMessage = null;
            string strMIMERudementsView = null;
            HeaderCollection oHeaders = null;
            StringBuilder sBuilder = null;
            Mail objdbMail = null;

            System.IO.FileStream fStream = null;
            System.IO.FileStream fileStream = null;

            byte[] buffer = null;

            HtmlToPdfConverter htmlToPdf = null;

            try
            {
                strMIMERudementsView = p_objParams.TempStorageFolderPath + Path.DirectorySeparatorChar + "MIME View.html";
                sBuilder = new StringBuilder();
                // The cast expects a Mail. A non-null item of any other type throws here and ends
                // in the outer catch, which logs the error and writes no PDF.
                objdbMail = (Mail)p_objParams.objGenericMsgItem;
                if (!string.IsNullOrEmpty(p_strMailFile) && File.Exists(p_strMailFile))
                {
                    objMimeMessage = new MailMessage();
                    objMimeMessage.LoadMessage(p_strMailFile);

                    oHeaders = objMimeMessage.Headers;
                    // Font size, colour and family come from the page settings; size and colour
                    // are written as unquoted attribute values. The four <br> tags push the header
                    // block down the page, while the TransportMessageHeader branch below has none.
                    sBuilder.Append("<html><font size=" + p_objParams.pdfPageDetails.Font_Size + " color="
                        + p_objParams.pdfPageDetails.Font_Color + " face=\"" + p_objParams.pdfPageDetails.Font_Family + "\"><br><br><br><br>");
                    sBuilder.Append("<b>Email Header:</b> <br>");

                    // When raw header text exists, it is read again from the file by
                    // GetInternateHeaderFromChilkat. Otherwise each parsed header is listed with
                    // angle brackets escaped, because those values are not inside the <pre> block.
                    if (!string.IsNullOrEmpty(objMimeMessage.RawHeader))
                    {
                        // The <pre> block keeps the header lines' breaks. The text is HTML-encoded,
                        // so markup in a header is shown as it is and cannot end the block.
                        sBuilder.Append("<pre>" + System.Net.WebUtility.HtmlEncode(GetInternateHeaderFromChilkat(p_strMailFile)) + " </pre>");
                    }
                    else
                    {
                        foreach (MailBee.Mime.Header oHeader in oHeaders)
                        {
                            sBuilder.Append(oHeader.Name + " : " + _FormatHtmlTag(oHeader.Value) + "<br>");
                        }
                    }
                    sBuilder.Append("</html>");
                }
                else if (objdbMail != null && !string.IsNullOrEmpty(objdbMail.TransportMessageHeader))
                {
                    sBuilder.Append("<html><font size=" + p_objParams.pdfPageDetails.Font_Size + " color="
                        + p_objParams.pdfPageDetails.Font_Color + " face=\"" + p_objParams.pdfPageDetails.Font_Family + "\">");
                    sBuilder.Append("<b>Email Header:</b> <br>");
                    sBuilder.Append("<pre>" + System.Net.WebUtility.HtmlEncode(objdbMail.TransportMessageHeader) + " </pre>");
                    sBuilder.Append("</html>");
                }

                // The message is disposed before rendering, because only the built HTML string is
                // needed from here on.
                if (objMimeMessage != null)
                {
                    objMimeMessage.Dispose();
                    objMimeMessage = null;
                }

                htmlToPdf = ApplyPDFPageSettings(p_objParams);
                // GeneratePdf's second argument is the cover page HTML, so null means no cover
                // page, and the PDF is written directly to p_strPDFFile.
                htmlToPdf.GeneratePdf(sBuilder.ToString(), null, p_strPDFFile);
                
                try
                {
                    // A leftover "MIME View.html" in the temp folder is removed. Any failure while
                    // doing so is ignored, so it cannot turn a written PDF into an error.
                    if(File.Exists(strMIMERudementsView))
                    File.Delete(strMIMERudementsView);
                }
                catch
                {
                }
            }
            catch (Exception objException)
            {
                MessageClass.ObjLogger.Error(objException.Message + "\n" + objException.StackTrace);
            }
            finally
            {
                if (objMimeMessage != null) objMimeMessage = null;
                if (oHeaders != null)
                {
                    oHeaders.Clear();
                    oHeaders = null;
                }



                if (sBuilder != null)
                {
                    sBuilder = null;
                }

                if (fStream != null)
                {
                    fStream.Close();
                    fStream = null;
                }
                if (buffer != null)
                {
                    buffer = null;
                }

                if (htmlToPdf != null)
                {
                    htmlToPdf = null;
                }
            }
        }

        #region Convert to PDF
        /// <summary>
        /// Builds the final PDF for a source file from a randomly named temp PDF. It prepares the
        /// temp folder and option string, runs the MIME view, attachment-append and
        /// native-attachment steps on the temp file, then copies or watermarks it to
        /// DestinationFolderPath\DestinationFileNameWithoutExtension.pdf. It returns false when the
        /// source or the final temp PDF is missing, or when an unexpected error occurs. On an
        /// IOException with less than 10 MB free, it waits for m_objAutoReset and tries the write
        /// once more.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool convertToPDF(string SourceFilePath, CreateParams objParams, out string SavedFilePath, bool p_diskFullInfo)
        {

            OptionStringParams objOptionParams = null;

            SavedFilePath = null;
            string destinationFilePath = null;
            string strCSSFilePath;
            string cssOption;
            Random randomobj;
            string TempFolderPath = "";
            string tempPDFFilePath = string.Empty;

            string strFormat = "-c PDF";

            string strOption = "";
            bool convertstatus = true;

            try
            {
                // Example: folder "D:\Out\" with name "Report" gives "D:\Out\Report.pdf". Trimming
                // the trailing backslash keeps the separator single.
                destinationFilePath = objParams.DestinationFolderPath.TrimEnd('\\') + "\\" + objParams.DestinationFileNameWithoutExtension + ".pdf";

                if (!File.Exists(SourceFilePath))
                {
                    MessageClass.ObjLogger.Error("Methods->convertToPDF :: " + MessageClass.ErrMsg_SourceFileDoesNotExists + " SourceFilePath: " + SourceFilePath);
                    return false;
                }

                //Reference Path of CSS File
                strCSSFilePath = Path.Combine(getApplicationPath(), "mc.css");
                // createCSSFile is called on each run, and cssOption points at the stylesheet only
                // if the file exists afterwards.
                createCSSFile(strCSSFilePath);
                if (File.Exists(strCSSFilePath))
                    cssOption = " -css \"" + strCSSFilePath + "\"";
                else
                    cssOption = "";

                //Set the random number
                randomobj = new Random();

                // Without a configured temp storage folder, a Temp folder under the application
                // path is used. The finally block deletes that folder with all its contents when
                // the call ends.
                if (string.IsNullOrEmpty(objParams.TempStorageFolderPath))
                {
                    TempFolderPath = Path.Combine(getApplicationPath(), "Temp");
                }
                else
                {
                    TempFolderPath = objParams.TempStorageFolderPath;
                }

                if (!Directory.Exists(TempFolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(TempFolderPath);
                    }
                    catch (IOException ex)
                    {
                        // The low 16 bits of an HRESULT hold the Win32 error code. Example:
                        // 0x80070070 masked with (1 << 16) - 1, which is 0xFFFF, gives 0x70, or
                        // 112. Only the two disk-full codes raise the event; other IO errors here
                        // are dropped and the method carries on.
                        int hr = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                        if (hr == 39 || hr == 112) // ERROR_DISK_FULL or ERROR_HANDLE_DISK_FULL
                        {
                            raiseEvent();
                        }
                    }
                }

                // Random.Next gives a non-negative int, so the temp name is a plain number such as
                // "1234567.pdf".
                tempPDFFilePath = Path.Combine(TempFolderPath, randomobj.Next().ToString() + ".pdf");
                objOptionParams = new OptionStringParams();
                objOptionParams.ConversionFormat = strFormat;
                objOptionParams.ShowSender = objParams.ShowSender;
                objOptionParams.ShowReceiver = objParams.ShowReceiver;
                objOptionParams.ShowCC = objParams.ShowCC;
                objOptionParams.ShowSubject = objParams.ShowSubject;
                objOptionParams.ShowDate = objParams.ShowDate;
                objOptionParams.ShowAttachment = objParams.ShowAttachment;
                objOptionParams.ShowImages = objParams.ShowImages;
                objOptionParams.ShowRfcHeaders = objParams.ShowRfcHeaders;

                if (objParams.pdfPageDetails != null)
                {
                    objOptionParams.Page_Orientation = objParams.pdfPageDetails.Paper_Orientation;
                    objOptionParams.Page_Size = objParams.pdfPageDetails.Paper_Size;
                    objOptionParams.Left_Margin = objParams.pdfPageDetails.Left_Margin;
                    objOptionParams.Right_Margin = objParams.pdfPageDetails.Right_Margin;
                    objOptionParams.Top_Margin = objParams.pdfPageDetails.Top_Margin;
                    objOptionParams.Bottom_Margin = objParams.pdfPageDetails.Bottom_Margin;
                    objOptionParams.CreateSeperateFoldForAttach = objParams.CreateSeperateFolderForAttachment;
                }

                // GetOptionStringForPDFFormat turns the flags above into one option string. Page
                // size, orientation and margins are copied in only when pdfPageDetails is set.
                strOption = GetOptionStringForPDFFormat(objOptionParams);

            
                // Only the MIME view step runs under m_objLock, so calls sharing that lock never
                // run AppendMIMEView at the same time. The attachment steps after it run outside
                // the lock.
                lock (m_objLock)
                {
                    // This local ends with the lock block, so saveAttachInNativeFormat in the call
                    // further down names the method of that name.
                    bool saveAttachInNativeFormat = false;
                    if (objParams.pdfPageDetails != null)
                    {
                        saveAttachInNativeFormat = objParams.pdfPageDetails.SaveAttachNativeFormat;
                    }
                    if (objParams.pdfPageDetails != null && objParams.pdfPageDetails.MIMEView)
                    {
                        // AppendMIMEView returns the path the rest of the steps continue with, so
                        // the temp path is replaced by its result.
                        tempPDFFilePath = AppendMIMEView(SourceFilePath, objParams, tempPDFFilePath);                        
                    }
                }
                if (objParams.pdfPageDetails != null && objParams.pdfPageDetails.AppendAttachtoPdf)
                    appendAttachmentsToPDF(objParams, ref tempPDFFilePath);

                if (objParams.pdfPageDetails != null && objParams.pdfPageDetails.SaveAttachNativeFormat)
                saveAttachInNativeFormat(objParams, SourceFilePath, tempPDFFilePath);

                // If none of the steps produced the temp PDF, there is nothing to copy and the
                // call fails; the finally block still tidies the temp folder.
                if (!File.Exists(tempPDFFilePath))
                {
                    return false;
                }
                // verify the path
                string str = destinationFilePath.Substring(0, destinationFilePath.LastIndexOf("\\"));
                // The destination folder is created when it is missing. An IOException with a
                // disk-full code raises the event. Any other exception switches the target to the
                // folder of MessageClass.IssueFilePath, set earlier by ProcessLongPath, and keeps
                // the file name. Example: IssueFilePath "S:\Short\x\Re.pdf" with destination
                // "D:\Out\Report.pdf" gives "S:\Short\x\Report.pdf".
                try
                {
                    if (!Directory.Exists(str))
                    {
                        Directory.CreateDirectory(str);
                    }
                }
                catch (IOException ex)
                {
                    int hr = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                    if (hr == 39 || hr == 112) // ERROR_DISK_FULL or ERROR_HANDLE_DISK_FULL
                    {
                        raiseEvent();
                    }
                }
                catch (Exception objException)
                {

                    str = MessageClass.IssueFilePath.Substring(0, MessageClass.IssueFilePath.LastIndexOf("\\"));

                    Directory.CreateDirectory(str);
                    str = str + "\\" + Path.GetFileName(destinationFilePath);
                    destinationFilePath = str;
                }
                
                // With watermark details set, AddWatermark reads the temp PDF and writes to
                // destinationFilePath itself rather than to a free name, and SavedFilePath stays
                // null on this branch.
                if (objParams.watermarkDetails != null)
                {
                    objParams.watermarkDetails.sourcePath = tempPDFFilePath;
                    objParams.watermarkDetails.destinationPath = destinationFilePath;
                    convertstatus = AddWatermark(objParams.watermarkDetails);
                }
                else
                {
                    bool saveAttachInNativeFormat = false;
                    if (objParams.pdfPageDetails != null)
                    {
                        saveAttachInNativeFormat = objParams.pdfPageDetails.SaveAttachNativeFormat;
                    }
                    // The copy target comes from GetNewFilePathIfFileAlreadyExists, and File.Copy
                    // is told to overwrite whatever is at that target.
                    string newFilePath = GetNewFilePathIfFileAlreadyExists(destinationFilePath, saveAttachInNativeFormat);
                    
                    // The loop runs at most once, since every path ends in break. When
                    // p_diskFullInfo is false no copy is done at all, and the result is false with
                    // no SavedFilePath.
                    convertstatus = p_diskFullInfo;
                    while (p_diskFullInfo)
                    {
                        try
                        {
                            File.Copy(tempPDFFilePath, newFilePath, true);
                            break;
                        }
                        catch (Exception ex)
                        {
                            // A full disk is recognised from the exception message text and raises
                            // the disk-full event. Any other copy error simply fails the call.
                            if (ex.Message.Contains("There is not enough space on the disk"))
                            {
                                raiseEvent();

                                convertstatus = false;
                                break;
                            }
                            else
                            {
                                convertstatus = false;
                                break;
                            }
                        }
                    }
                    if (convertstatus)
                        SavedFilePath = newFilePath;
                }
                
                // The temp PDF is removed after the write whether or not the write succeeded. An
                // IOException thrown before this line leaves the temp PDF in place for the retry
                // below.
                if (File.Exists(tempPDFFilePath))
                    File.Delete(tempPDFFilePath);
            }
            catch (IOException ex)
            {
                MessageClass.ObjLogger.Error("Methods->convertToPDF:: Message: '" + ex.Message + "'");
                
                int hr = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                if (hr == 39 || hr == 112) // ERROR_DISK_FULL or ERROR_HANDLE_DISK_FULL
                {
                    raiseEvent();
                    convertstatus = false;
                }
                // Free space on the destination drive is measured in whole megabytes.
                // AvailableFreeSpace is a long, so the division truncates before the float
                // conversion. Example: 10,485,759 bytes gives 9, which is below the limit of 10,
                // so the wait-and-retry path runs.
                DriveInfo driveInfo = new DriveInfo(Path.GetPathRoot(destinationFilePath));
                float freespace = driveInfo.AvailableFreeSpace / 1048576; //1MB = 1048576 bytes

                if (freespace < 10)
                {
                    // raiseEvent runs on a new thread while this thread blocks until
                    // m_objAutoReset is signalled. Only then is the write tried again, once, with
                    // the same temp PDF and destination.
                    Thread t = new Thread(new ThreadStart(raiseEvent));
                    t.Start();
                    m_objAutoReset.WaitOne();

                    if (objParams != null && objParams.watermarkDetails != null)
                    {
                        objParams.watermarkDetails.sourcePath = tempPDFFilePath;
                        objParams.watermarkDetails.destinationPath = destinationFilePath;
                        convertstatus = AddWatermark(objParams.watermarkDetails);
                    }
                    else
                    {
                        try
                        {
                            bool saveAttachInNativeFormat = false;
                            if (objParams.pdfPageDetails != null)
                            {
                                saveAttachInNativeFormat = objParams.pdfPageDetails.SaveAttachNativeFormat;
                            }
                            // The retry picks a free name again and sets SavedFilePath only if the
                            // copy succeeds. A failure is logged, and convertstatus keeps its
                            // earlier value.
                            string newFilePath = GetNewFilePathIfFileAlreadyExists(destinationFilePath, saveAttachInNativeFormat);
                            File.Copy(tempPDFFilePath, newFilePath, true);
                            SavedFilePath = newFilePath;
                        }
                        catch (Exception objException)
                        {
                            MessageClass.ObjLogger.Error("PDFManager Class -> ConvertFileToPDF :: " + objException.Message);
                            MessageClass.ObjLogger.Error("Stack Strace :: " + objException.StackTrace);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageClass.ObjLogger.Error("PDFManager Class -> ConvertFileToPDF :: " + exc.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exc.StackTrace);
                return false;
            }
            finally
            {
                try
                {
                    // This cleanup runs on every exit, including the early returns, and deletes
                    // only the default Temp folder; a caller-supplied temp storage folder is left
                    // in place. Any failure here is ignored.
                    if (string.IsNullOrEmpty(objParams.TempStorageFolderPath))
                    {
                        if (Directory.Exists(TempFolderPath))
                            Directory.Delete(TempFolderPath, true);
                    }
                }
                catch { };
                
                objParams = null;
            }
            return convertstatus;
        }
        #endregion

        /// <summary>
        /// Converts the message held in objParam to a PDF. Its HtmlContent is rendered with Aspose
        /// or NReco according to pDFWriteMode. The temp PDF then passes in turn through the MIME
        /// view, pinned attachments, appended attachments, on-disk attachments and Bates numbering,
        /// and each step returns the path the next one uses. The last temp file is copied or
        /// watermarked to a free name in the destination folder, and that path is returned in
        /// SavedFilePath. The result is true only when this final write succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ConvertEmailToPDF(string SourceFilePath, CreateParams objParam, out string SavedFilePath, bool p_diskFullInfo)
        {
            string strResult = string.Empty;
            string TempPDFFilePath = string.Empty;
            // TempFolderPath keeps the caller's temp storage value. objParam.TempStorageFolderPath
            // is set back to it below, so the property ends up unchanged.
            string TempFolderPath = objParam.TempStorageFolderPath;
            string htmltoPDFFile = string.Empty;
            SavedFilePath = string.Empty;
            bool IsConvertedToPDF = false;


            string tempPdfFilePath = string.Empty;
            string vDestPdfFilePath = string.Empty;

            string vHtmlFormatedMailPath = string.Empty;

            Folder objdbFolder = null;

            Random randomobj = null;

            byte[] buffer = null;
            List<string> outputFolderList = new List<string>();
            CreateWriterParams objCreateWriterParams = new CreateWriterParams();
            objCreateWriterParams.objMode = Mode.WriteNormal;

            // The writer is created before the try block, so a failure here reaches the caller
            // instead of being logged and turned into false.
            HTMLWriter2Factory HTMLWriter2Factory = new HTMLWriter2Factory();
            HtmlWriter2.HtmlWriter2 objHtmlWriter2 = (HtmlWriter2.HtmlWriter2)((IWriterFactory)HTMLWriter2Factory).CreateInstance(objCreateWriterParams);
            try
            {
                randomobj = new Random();

                objParam.TempStorageFolderPath = null;
                objParam.TempStorageFolderPath = TempFolderPath;

                // File.Exists is false for a folder, so CreateDirectory is called whenever a path
                // is given; it does nothing if the folder already exists.
                if (!string.IsNullOrEmpty(objParam.TempStorageFolderPath) && !File.Exists(objParam.TempStorageFolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(objParam.TempStorageFolderPath);
                    }
                    catch (IOException ex)
                    {
                        int hr = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                        if (hr == 39 || hr == 112) // ERROR_DISK_FULL or ERROR_HANDLE_DISK_FULL
                        {
                            raiseEvent();
                        }
                    }
                }
                // With no temp storage path, the Temp folder under the application path is used.
                // Unlike convertToPDF, this method never deletes that folder.
                if (string.IsNullOrEmpty(objParam.TempStorageFolderPath))
                    TempFolderPath = Path.Combine(getApplicationPath(), "Temp");
                else
                    TempFolderPath = objParam.TempStorageFolderPath;
                if (!Directory.Exists(TempFolderPath))
                {
                    try
                    {
                        Directory.CreateDirectory(TempFolderPath);
                    }
                    catch (IOException ex)
                    {
                        int hr = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                        if (hr == 39 || hr == 112) // ERROR_DISK_FULL or ERROR_HANDLE_DISK_FULL
                        {
                            raiseEvent();
                        }
                    }
                }
                vDestPdfFilePath = objParam.DestinationFolderPath.TrimEnd('\\') + "\\" + objParam.DestinationFileNameWithoutExtension + ".pdf";


                // AddItem is called with a null folder and the parameters, and HtmlContent is read
                // only after this call.
                objHtmlWriter2.AddItem(objdbFolder, objParam);

                // If HtmlContent is null, no HTML is rendered and tempPdfFilePath stays empty. The
                // call then returns false unless a later step produces a file.
                if (objParam.HtmlContent != null)
                {
                    switch (pDFWriteMode)
                    {
                        
                        case PDFWriteMode.PDFWriteWithAspose:
                            // Aspose gets the content wrapped in an html element, while NReco gets
                            // it as given. Both return the temp PDF path through the out argument.
                            objParam.HtmlContent = "<html>" + objParam.HtmlContent + "</html>";
                            IsConvertedToPDF = HTMLToPDFromHtmlString_FromAspose(objParam.HtmlContent, objParam, out tempPdfFilePath);
                            break;
                        case PDFWriteMode.PDFWriteWithNReco:
                            IsConvertedToPDF = HTMLToPDFromHtmlString(objParam.HtmlContent, objParam, out tempPdfFilePath);
                            break;
                        default:
                            // No write mode without a licence: the attachment steps below make no PDF either.
                            return false;
                    }
                    // The HTML is cleared from objParam once it has been rendered, so a later call
                    // with the same parameters would skip rendering.
                    objParam.HtmlContent = null;

                }

                // The order of the steps below matters, because each one takes the current temp
                // path and returns a new one. Bates numbering runs last, on the file the
                // attachment steps produced.
                if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.MIMEView)
                {
                    tempPdfFilePath = AppendMIMEView(SourceFilePath, objParam, tempPdfFilePath);
                }
                if (objParam.objGenericMsgItem.Attachments != null && objParam.objGenericMsgItem.Attachments.Count > 0)
                {
                    // The page details are cast to PDFSettings to read SaveAttachOnPin. Any other
                    // type throws here and ends the call with false through the outer catch.
                    if (objParam.pdfPageDetails != null && ((PDFSettings)objParam.pdfPageDetails).SaveAttachOnPin)
                    {
                        if (objParam.objGenericMsgItem.Attachments != null && objParam.objGenericMsgItem.Attachments.Count > 0)
                            tempPdfFilePath = AttachAttachmnts(tempPdfFilePath, objParam, tempPdfFilePath);
                    }

                    if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.SaveAttachAsAppend)
                    {
                        string oldtempPdfFilePath = tempPdfFilePath;
                        tempPdfFilePath = string.Empty;
                        tempPdfFilePath = AppendAttach_mail(false, oldtempPdfFilePath, objParam);
                        oldtempPdfFilePath = null;
                    }
                    if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.SaveAttachAsOnDisk)
                    {
                        tempPdfFilePath = saveAttachInNativeFormat_NEW(objParam, null, tempPdfFilePath);
                    }
                }

                if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.BatesNumbering)
                {
                    string oldtempPdfFilePath = tempPdfFilePath;
                    tempPdfFilePath = string.Empty;
                    tempPdfFilePath = GeneratePdfBates(oldtempPdfFilePath, objParam);
                    oldtempPdfFilePath = null;
                }

                // Without a final temp PDF there is nothing to write, and false is returned; the
                // finally block still disposes oMail.
                if (!File.Exists(tempPdfFilePath)) return false;
                string str = vDestPdfFilePath.Substring(0, vDestPdfFilePath.LastIndexOf("\\"));
                // This is the same fallback as in convertToPDF: a full disk raises the event, and
                // any other error moves the target into the folder of MessageClass.IssueFilePath,
                // keeping the file name.
                try
                {
                    if (!Directory.Exists(str))
                    {
                        try
                        {
                            Directory.CreateDirectory(str);
                        }

                        catch (IOException ex)
                        {
                            int hr = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                            if (hr == 39 || hr == 112) // ERROR_DISK_FULL or ERROR_HANDLE_DISK_FULL
                            {
                                raiseEvent();

                            }
                        }
                    }
                }
                catch (Exception objException)
                {
                    str = MessageClass.IssueFilePath.Substring(0, MessageClass.IssueFilePath.LastIndexOf("\\"));

                    Directory.CreateDirectory(str);
                    str = str + "\\" + Path.GetFileName(vDestPdfFilePath);
                    vDestPdfFilePath = str;
                }
                // With watermark details set, AddWatermark writes the watermarked PDF to a free
                // name at the destination instead of the plain copy.
                if (objParam.watermarkDetails == null)
                {
                    // A free name is chosen with the native-format flag passed as false, whatever
                    // the page settings say.
                    string newFilePath = GetNewFilePathIfFileAlreadyExists(vDestPdfFilePath, false);
                    // As in convertToPDF, this loop copies at most once and only when
                    // p_diskFullInfo is true. Otherwise the result is false and SavedFilePath
                    // stays empty.
                    IsConvertedToPDF = false;
                    while (p_diskFullInfo)
                    {
                        try
                        {
                            File.Copy(tempPdfFilePath, newFilePath, true);
                            IsConvertedToPDF = true;
                            break;
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message.Contains("There is not enough space on the disk"))
                            {
                                raiseEvent();
                                IsConvertedToPDF = false;
                                break;
                            }
                            else
                            {
                                MessageClass.ObjLogger.Error("PDFMethodClass ->ConvertEmailToPDF", ex);
                                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                                IsConvertedToPDF = false;
                                break;
                            }
                        }
                    }
                    if (IsConvertedToPDF)
                        SavedFilePath = newFilePath;
                }
                else
                {
                    // SavedFilePath is filled only when AddWatermark reports success.
                    objParam.watermarkDetails.sourcePath = tempPdfFilePath;
                    objParam.watermarkDetails.destinationPath = GetNewFilePathIfFileAlreadyExists(vDestPdfFilePath, false);
                    IsConvertedToPDF = AddWatermark(objParam.watermarkDetails);
                    if (IsConvertedToPDF)
                        SavedFilePath = objParam.watermarkDetails.destinationPath;
                }

                try
                {
                    // Removing the temp PDF is best effort: a failure is logged and does not
                    // change the result.
                    if (File.Exists(tempPdfFilePath)) File.Delete(tempPdfFilePath);
                }
                catch (Exception ex1)
                {
                    MessageClass.ObjLogger.Error("PDFMethodClass ->ConvertEmailToPDF", ex1);
                }




            }
            catch (Exception ex)
            {
                IsConvertedToPDF = false;
                MessageClass.ObjLogger.Error("PDFMethodClass ->ConvertEmailToPDF", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                objParam = null;

                // oMail is a member of this class, not a local. When it is set, it is disposed on
                // every exit from this method, including the early returns.
                if (oMail != null) oMail.Dispose();
            }
            return IsConvertedToPDF;
        }

    }
}
