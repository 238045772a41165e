/*
 * Writes each attachment of a parsed message to disk in its original format, converts attachment
 * files to PDF by extension through SautinSoft UseOffice, unpacks attachments (including embedded
 * .eml and .msg items) into a temp folder for later appending, and reads property display settings
 * from an encrypted XML file. saveAttachInNativeFormat_NEW picks a target folder and names each
 * attachment. It sends excluded extensions to AppendAttach_mail_accordingtoFilters and writes the
 * rest under the m_attach_object lock. It then hands any collected error attachments to
 * AttachUnappendableItemToPdf and returns the possibly changed PDF path. ConvertAttachments sets
 * one ManualResetEvent on entry and another on exit, so a caller on another thread can wait for it
 * to start and to finish. Attachment_processing_for_AppendAttach_ fills a caller-supplied
 * dictionary that maps temp paths to original names, and returns the list of temp paths.
 */
#region NameSpaces...

using TORTEZA;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using SautinSoft;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using static SautinSoft.UseOffice;

#endregion

namespace PDFWriter
{
    /// <summary>
    /// Wrapper class to append pdf and save attachment if any, process html strings etc
    /// </summary>
    partial class Methods
    {
        #region saveAttachInNativeFormat_NEW 1.11.12 (++++++++++++++++++++++++++++++++++++++++++++++++++++++++++)
        /// <summary>
        /// For saving attachments in native format
        /// </summary>
        /// <param name="objParams">CreateParams object</param>
        /// <param name="EmlPath">path of the eml file</param>
        /// <param name="p_OutPdfPath">path of the output pdf</param>
        /// <returns>path of the output pdf</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string saveAttachInNativeFormat_NEW(CreateParams objParams, string EmlPath, string p_OutPdfPath)
        {
            MailManipulator objManipulator = null;
            // Passed by ref to AppendAttach_mail_accordingtoFilters for each excluded attachment.
            // If it holds anything after the loop, it is handed to AttachUnappendableItemToPdf
            // together with the originator dictionary below.
            ArrayList objErrorAttachList = new ArrayList();
            // Shared by ref with the filter call in the same way. It reaches
            // AttachUnappendableItemToPdf only when the error list is non-empty.
            Dictionary<string, string> f_collection__zip_orginator_attach = new Dictionary<string, string>();

            // The outer try/finally exists only to release the locals. Every failure is caught and
            // logged by the inner catch, so the method always returns a path.
            try
            {
                try
                {
                    // With no message item, or no attachments, nothing is written and the caller's
                    // p_OutPdfPath comes back unchanged.
                    if (objParams.objGenericMsgItem != null && objParams.objGenericMsgItem.Attachments != null && objParams.objGenericMsgItem.Attachments.Count > 0)
                    {
                        // Passed by ref to getAttchDestPath for every attachment, so its value
                        // carries from one loop pass to the next within this message rather than
                        // restarting at 1.
                        long dup_file_count = 1;
                        string Destination_File_Name = objParams.DestinationFileNameWithoutExtension;
                        // Strips a trailing "EMAIL" marker and the spaces before it. For example,
                        // "Report 7 EMAIL" becomes "Report 7 " after Substring and "Report 7"
                        // after TrimEnd. A name without the marker is kept as is.
                        if (!string.IsNullOrEmpty(Destination_File_Name) && Destination_File_Name.EndsWith("EMAIL"))
                        {
                            Destination_File_Name = Destination_File_Name.Substring(0, (Destination_File_Name.LastIndexOf("EMAIL", StringComparison.InvariantCulture)));
                            Destination_File_Name = Destination_File_Name.TrimEnd(' ');
                        }

                        string attach_paths = null;
                        try
                        {
                            // The setting chooses between a separate folder per message and one
                            // "Attachments" folder shared by every message written to the
                            // destination folder.
                            if (objParams.pdfPageDetails.createFolderforAttach)
                            {
                                // The folder takes the name a fresh PDF of this message would get
                                // (without the "EMAIL" marker), minus ".pdf", so a message whose PDF
                                // name is already taken gets its own suffixed folder instead of sharing one.
                                attach_paths = GetNewFilePathIfFileAlreadyExists(objParams.DestinationFolderPath.TrimEnd('\\') + "\\" + Destination_File_Name + ".pdf", false);
                                attach_paths = attach_paths.Substring(0, attach_paths.Length - 4);
                                if (!Directory.Exists(attach_paths))
                                    Directory.CreateDirectory(attach_paths);
                            }
                            else
                            {
                                // In the shared folder, name clashes between messages are resolved
                                // per file later, through the File.Exists check inside the lock.
                                attach_paths = objParams.DestinationFolderPath.TrimEnd('\\') + "\\Attachments";

                                if (!Directory.Exists(attach_paths))
                                {
                                    // A failed folder creation is logged and then ignored. Each
                                    // later write into the missing folder then fails and is logged
                                    // by the per-attachment catch.
                                    try
                                    {
                                        Directory.CreateDirectory(attach_paths);
                                    }
                                    catch (IOException f_exInIOException)
                                    {
                                        MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", f_exInIOException);
                                        MessageClass.ObjLogger.Error("Stack Strace :: " + f_exInIOException.StackTrace);
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // Without a folder no attachment is written; the catch below logs it.
                            throw;
                        }

                        if (objParams.objGenericMsgItem.Attachments.Count > 0)
                        {
                            // Each attachment has its own try/catch, so a failure is logged and
                            // the loop moves on to the next attachment.
                            foreach (Attachment attachment in objParams.objGenericMsgItem.Attachments)
                            {
                                try
                                {
                                    // Stays empty when SaveAttachNamingCon matches neither of the
                                    // two values below, and when the name lookup throws.
                                    string FileName = string.Empty;
                                    string FinalPath;
                                    if (!string.IsNullOrEmpty(attachment.FileName))
                                    {
                                        try
                                        {
                                            // Both comparisons are exact and case-sensitive. With
                                            // "Subject+File Name", subject "Invoice" and file
                                            // "a.pdf" give "Invoice_a.pdf". A null
                                            // SaveAttachNamingCon throws here; the catch below
                                            // logs it and leaves FileName empty.
                                            if (objParams.pdfPageDetails.SaveAttachNamingCon.Equals("File Name"))
                                                FileName = attachment.FileName;
                                            else if (objParams.pdfPageDetails.SaveAttachNamingCon.Equals("Subject+File Name"))
                                            {
                                                string subject = getSubjectFromGenericItem(objParams.objGenericMsgItem);
                                                FileName = subject + "_" + attachment.FileName;
                                            }
                                        }
                                        catch (Exception f_exInExceptiona)
                                        {
                                            MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", f_exInExceptiona);
                                            MessageClass.ObjLogger.Error("Stack Strace :: " + f_exInExceptiona.StackTrace);
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(attachment.DisplayName))
                                    {
                                        // Fallback order: FileName first, then DisplayName, then
                                        // the shared MessageClass.Unknown_file name.
                                        FileName = attachment.DisplayName;
                                    }
                                    else
                                    {
                                        FileName = MessageClass.Unknown_file;
                                    }

                                    // The extension is taken from attachment.Extension, or from
                                    // FileName when Extension is empty, and is matched in lower
                                    // case. For example, "Data.XLSX" with no stored extension is
                                    // checked as ".xlsx".
                                    if (objParams.AttachmentExtensionExcludeList != null)
                                    {
                                        string attach_ext = string.Empty;
                                        if (string.IsNullOrEmpty(attachment.Extension))
                                            attach_ext = System.IO.Path.GetExtension(FileName).ToLower();
                                        else
                                            attach_ext = attachment.Extension.ToLower();

                                        if (objParams.AttachmentExtensionExcludeList.Contains(attach_ext.ToLower()))
                                        {
                                            // A listed extension is not written to the folder. The
                                            // attachment goes to the filter/append routine
                                            // instead, whose returned path replaces p_OutPdfPath
                                            // for the rest of the method.
                                            p_OutPdfPath = AppendAttach_mail_accordingtoFilters(p_OutPdfPath, objParams, attachment, ref objErrorAttachList, ref f_collection__zip_orginator_attach);
                                            continue;
                                        }
                                    }
                                    // Directory separators are replaced both in the name passed to
                                    // getAttchDestPath and in its result, so the file always sits
                                    // directly in attach_paths. Invalid-character removal then
                                    // runs on the whole joined path.
                                    FinalPath = attach_paths + "\\" + ReplaceDirectorySeparators(getAttchDestPath(objParams, ReplaceDirectorySeparators(FileName), false, ref dup_file_count, attachment));
                                    FinalPath = RemoveInvalidCharsFromFilePath(FinalPath);
                                    // This assignment changes the attachment object itself, so
                                    // later code using the same item sees ".eml". An empty
                                    // extension is not null; it matches every path in EndsWith and
                                    // adds nothing.
                                    if (attachment.Extension == null)
                                    {
                                        attachment.Extension = ".eml";
                                    }
                                    attachment.Extension = ReplaceDirectorySeparators(attachment.Extension);
                                    // Letter case is ignored here and in the check inside the lock,
                                    // so "A.PDF" does not get ".pdf" added.
                                    if (!FinalPath.EndsWith(attachment.Extension, StringComparison.OrdinalIgnoreCase))
                                    {
                                        FinalPath = FinalPath + attachment.Extension;
                                    }

                                    // The lock wraps the existence check, the rename and the write
                                    // together, so threads using the same lock object cannot both
                                    // find a path free and then write to it.
                                    lock (m_attach_object)
                                    {
                                        if (!string.IsNullOrEmpty(FinalPath) && !string.IsNullOrEmpty(attachment.Extension))
                                        if (!FinalPath.ToLower().EndsWith(attachment.Extension.ToLower()))
                                        {
                                            FinalPath = FinalPath + attachment.Extension;
                                        }
                                        
                                        // A path already on disk is swapped for the one
                                        // GetNewFilePathIfFileAlreadyExists returns. This keeps
                                        // FileMode.Create below from truncating an earlier
                                        // attachment's file.
                                        if (File.Exists(FinalPath))
                                            FinalPath = GetNewFilePathIfFileAlreadyExists(FinalPath, false);
                                        // In-memory bytes from AsArray are used when present.
                                        // Otherwise the bytes are fetched through
                                        // GetAttachmentBytes using the temp storage folder.
                                        if (attachment.AsArray != null)
                                        {
                                            FileStream fileStream = null;
                                            try
                                            {
                                                // FileMode.Create overwrites any existing file at
                                                // the path, and FileShare.None stops other handles
                                                // from opening it during the write.
                                                fileStream = new FileStream(FinalPath, FileMode.Create, FileAccess.Write, FileShare.None);
                                                if (attachment.AsArray != null)
                                                    fileStream.Write(attachment.AsArray, 0, attachment.AsArray.Length);
                                                // FinalPath is cleared only after Close, so the catch
                                                // below still has it for the retry if closing fails.
                                                fileStream.Close();
                                                FinalPath = null;
                                                fileStream.Dispose();
                                                fileStream = null;
                                            }
                                            catch (Exception)
                                            {
                                                // On a write failure, the stream is disposed first
                                                // to release the handle. The bytes are then sent to
                                                // retryIfIOError_file_writer at a path derived from
                                                // the failed one.
                                                if (fileStream != null)
                                                    fileStream.Dispose();
                                                MessageClass.ObjLogger.Error("PROBLEM WHILE WRITING AS ARRAY START");
                                                string temp_var = FinalPath;
                                                FinalPath = null;
                                                temp_var = GetNewFilePathIfFileAlreadyExists(temp_var, false);
                                                retryIfIOError_file_writer(attachment.AsArray, temp_var);
                                                temp_var = null;
                                                MessageClass.ObjLogger.Error("EXCEPTION HANLDED RETRY TIMES");
                                            }
                                        }
                                        else
                                        {
                                            // When GetAttachmentBytes returns null, the stream
                                            // below is still created and closed, which leaves a
                                            // zero-length file at FinalPath.
                                            byte[] arrTemp = GetAttachmentBytes(attachment, objParams.TempStorageFolderPath);
                                            FileStream fileStream = null;
                                            try
                                            {
                                                fileStream = new FileStream(FinalPath, FileMode.Create, FileAccess.Write, FileShare.None);
                                                if (arrTemp != null)
                                                    fileStream.Write(arrTemp, 0, arrTemp.Length);
                                                fileStream.Close();
                                                fileStream.Dispose();
                                                arrTemp = null;
                                                fileStream = null;
                                                FinalPath = null;
                                            }
                                            catch (Exception)
                                            {
                                                // Same recovery as the AsArray branch: dispose the
                                                // stream, derive a new path, and hand arrTemp to the
                                                // retry writer.
                                                if (fileStream != null)
                                                    fileStream.Dispose();
                                                MessageClass.ObjLogger.Error("PROBLEM WHILE WRITING GETBYTES");
                                                string temp_var = FinalPath;
                                                FinalPath = null;
                                                temp_var = GetNewFilePathIfFileAlreadyExists(temp_var, false);
                                                retryIfIOError_file_writer(arrTemp, temp_var);
                                                temp_var = null;
                                                MessageClass.ObjLogger.Error("EXCEPTION HANLDED RETRY TIMES");
                                            }
                                        }
                                        // Cleared on every path out of the lock, so no value
                                        // carries into the next attachment.
                                        FinalPath = null;
                                    }// Lock End
                                }
                                catch (Exception f_exInException)
                                {
                                    MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", f_exInException);
                                    MessageClass.ObjLogger.Error("Stack Strace :: " + f_exInException.StackTrace);
                                }
                            }
                        }
                        // Runs after all attachments are handled, so every unappendable item is
                        // attached to the PDF in a single call. Its returned path becomes the
                        // method's result.
                        if (objErrorAttachList != null && objErrorAttachList.Count > 0)
                            p_OutPdfPath = AttachUnappendableItemToPdf(objErrorAttachList, objParams, p_OutPdfPath, f_collection__zip_orginator_attach);
                    }
                }
                catch (Exception f_exInException)
                {
                    // Logs only the message, not the exception object. p_OutPdfPath keeps any
                    // value already set by filter calls made before the failure.
                    MessageClass.ObjLogger.Error("PDFManager Class -> saveAttachInNativeFormat :: " + f_exInException.Message);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + f_exInException.StackTrace);
                }
            }
            finally
            {
                // Only drops the local references; nothing is disposed here.
                if (objManipulator != null)
                    objManipulator = null;

                if (f_collection__zip_orginator_attach != null)
                    f_collection__zip_orginator_attach = null;
                if (objErrorAttachList != null)
                    objErrorAttachList = null;
            }
            return p_OutPdfPath;
        }

        /// <summary>
        /// Converts an attachment file to pdf according to its extension
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ConvertAttachments(CreateParams p_objParams, string f_strExt, out int ret, FileInfo f_FInfo, UseOffice f_objOffice, UseOffice.CPageStyle f_objPgStyle, string name, string f_strConvertedPdfName, ManualResetEvent oSignalEvent, ManualResetEvent oThreadStartedEvent)
        {
            // 0 means success and 1 means failure, as the image and PDF branches show. Any path
            // that never converts leaves 1: an unknown extension, an empty file, a library that
            // fails to load, or an exception.
            int conversion_op_result = 1;
            // Set before any work, so a caller blocked on this event learns that the worker has
            // begun. oSignalEvent is set only at the very end, after ret is final.
            oThreadStartedEvent.Set();
            try
            {
                // The extension is compared in lower case, so ".DOCX" and ".docx" take the same
                // branch. Most branches skip files with zero length, but the HTML branch checks
                // neither f_FInfo nor its length.
                switch (f_strExt.ToLower())
                {
                    //for ms access
                    case ".mdb":
                    case ".accdb":
                        int retAccess = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                // An Init call that returns 1 means the library did not load. The
                                // break leaves the whole switch, so the result stays 1.
                                retAccess = f_objOffice.InitAccess();
                                if (retAccess == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Access® library in memory ");
                                    break;
                                }

                                // The shared page style is applied, and then the orientation is
                                // set from Paper_Orientation. Only "landscape", in any letter
                                // case, gives landscape; every other value gives portrait. A null
                                // value throws, and the case catch keeps the result at 1.
                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();

                                // The converter's own return code becomes the result. The
                                // UseOffice instance passed in is then disposed. Nulling the
                                // parameter does not clear the caller's reference, so the caller
                                // must not use that object again after this branch.
                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.AccessToPdf);

                                ret = conversion_op_result;
                                f_objOffice.Dispose();
                                f_objOffice = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() accdb case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms word.rtf
                    case ".rtf":
                        int ret_rtf = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                // RTF loads the general Office engine, while .doc/.docx use
                                // InitWord, .ppt/.pptx use InitPowerPoint and .xls/.xlsx use
                                // InitExcel. The conversion direction also differs per extension.
                                ret_rtf = f_objOffice.InitOffice();
                                if (ret_rtf == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS RTF Office® library in memory ");
                                    break;
                                }

                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();

                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.OfficeToPdf);

                                ret = conversion_op_result;
                                f_objOffice.Dispose();
                                f_objOffice = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() rtf case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms word .doc
                    case ".doc":
                        int ret_doc = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                // The .doc and .docx branches differ only in their log text and
                                // conversion direction.
                                ret_doc = f_objOffice.InitWord();
                                if (ret_doc == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Word® library in memory ");
                                    break;
                                }

                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();

                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.DocToPdf);

                                ret = conversion_op_result;
                                f_objOffice.Dispose();
                                f_objOffice = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() doc case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms msx word .docx
                    case ".docx":
                        int ret_docx = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                ret_docx = f_objOffice.InitWord();
                                if (ret_docx == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Word® library in memory ");
                                    break;
                                }

                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();

                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.DocxToPdf);

                                ret = conversion_op_result;
                                f_objOffice.Dispose();
                                f_objOffice = null;
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() docx case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    // for ms powerpoint .ppt
                    case ".ppt":
                        int ret_ppt = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                ret_ppt = f_objOffice.InitPowerPoint();
                                if (ret_ppt == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Powerpoint® library in memory ");
                                    break;
                                }

                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();
                                // The PowerPoint branches dispose before assigning ret, but the
                                // order has no effect, because ret is overwritten from
                                // conversion_op_result at the end.
                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.PowerPointToPdf);

                                f_objOffice.Dispose();
                                f_objOffice = null;
                                ret = conversion_op_result;

                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() ppt case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms powerpoint .pptx
                    case ".pptx":
                        int ret_pptx = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                ret_pptx = f_objOffice.InitPowerPoint();
                                if (ret_pptx == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Powerpoint® library in memory ");
                                    break;
                                }

                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();
                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.PptxToPdf);

                                f_objOffice.Dispose();
                                f_objOffice = null;
                                ret = conversion_op_result;
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() pptx case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms excel .xls
                    case ".xls":
                        int ret_xls = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                ret_xls = f_objOffice.InitExcel();

                                if (ret_xls == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Excel® library in memory ");
                                    break;
                                }
                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();
                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.ExcelToPdf);

                                ret = conversion_op_result;
                                f_objOffice.Dispose();
                                f_objOffice = null;

                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() xls case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms excel .xlsx
                    case ".xlsx":
                        int ret_xlsx = 0;
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                ret_xlsx = f_objOffice.InitExcel();
                                if (ret_xlsx == 1)
                                {
                                    MessageClass.ObjLogger.Error("Can't load MS Excel® library in memory ");
                                    break;
                                }

                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();

                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.ExcelxToPdf);

                                ret = conversion_op_result;
                                f_objOffice.Dispose();
                                f_objOffice = null;
                            }


                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() xlsx case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for text .txt
                    case ".txt":
                        // Text conversion calls no Init method and does not dispose f_objOffice,
                        // so the caller's instance stays usable after a .txt conversion.
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                f_objOffice.PageStyle = f_objPgStyle;
                                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                                {
                                    f_objOffice.PageStyle.PageOrientation.Landscape();
                                }
                                else
                                    f_objOffice.PageStyle.PageOrientation.Portrait();
                                conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.TxtToPdf);

                                ret = conversion_op_result;
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() txt case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for images
                    case ".jpg":
                    case ".jpeg":
                    case ".gif":
                    case ".png":
                    case ".bmp":
                    case ".tif":
                    case ".tiff":
                    case ".dib":
                        try
                        {
                            if (f_FInfo != null && f_FInfo.Length > 0)
                            {
                                // Images bypass UseOffice. The bool from ConvertImgToPDF_new is
                                // mapped to the same 0/1 codes, with true giving 0.
                                bool resReturn = ConvertImgToPDF_new(name, f_strConvertedPdfName, p_objParams);

                                if (resReturn)
                                {
                                    conversion_op_result = 0;
                                }
                                else
                                    conversion_op_result = 1;

                                ret = conversion_op_result;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() images case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for ms html .html
                    case ".html":
                    case ".htm":
                        try
                        {
                            // HTML converts even when the file is empty or f_FInfo is null,
                            // because this branch has no length check.
                            f_objOffice.PageStyle = f_objPgStyle;
                            if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                            {
                                f_objOffice.PageStyle.PageOrientation.Landscape();
                            }
                            else
                                f_objOffice.PageStyle.PageOrientation.Portrait();

                            conversion_op_result = f_objOffice.ConvertFile(name, f_strConvertedPdfName, eDirection.HtmlToPdf);

                            ret = conversion_op_result;
                            f_objOffice.Dispose();
                            f_objOffice = null;
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods => AppendAttach_mail() html case" + ex.Message + "\n" + ex.StackTrace);
                        }
                        break;

                    //for pdf
                    case ".pdf":
                        // A PDF needs no conversion. It counts as success whenever f_FInfo is
                        // non-null, whatever its length.
                        if (f_FInfo != null)
                        {
                            f_strConvertedPdfName = name;
                            conversion_op_result = 0;
                            ret = conversion_op_result;
                        }
                        break;

                    // Any other extension is left unconverted, and the result stays 1.
                    default:
                        break;
                } //main switch
            }
            catch (Exception f_exInException)
            {
                // Catches anything thrown outside the per-case try blocks, such as a null f_strExt
                // at the ToLower call.
                MessageClass.ObjLogger.Error("Methods->ConvertAttachments :: ", f_exInException);
                MessageClass.ObjLogger.Error("Stack Strace :: " + f_exInException.StackTrace);
            }
            // Assigned on every path, including those that never set ret inside the switch. This
            // satisfies the out parameter and makes the failure code 1 visible.
            ret = conversion_op_result;
            // Reached after the catch as well, so a waiting caller is released even when the
            // conversion throws.
            oSignalEvent.Set();
        }


        /// <summary>
        /// Method to get attachment filelist from eml/pdf.eml/msg file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ArrayList Attachment_processing_for_AppendAttach_(CreateParams p_objParams, Dictionary<string, string> orginator_attachments_collecs)
        {
            // Used only to label log entries.
            string methodName = "Attachment_processing_for_AppendAttach_";

            // Each attachment's temp path is listed first, followed by any files extracted from it
            // by GetEmlAttachments or embed_content_loading, which append to this same list by
            // ref.
            ArrayList AttachList = new ArrayList();

            MailManipulator objMimeManipulator = new MailManipulator();
            Attachment f_objAttach = null;
            // Each attachment has its own try/catch, so one failure drops only that item from the
            // list and the dictionary.
            for (int apNo = 0; apNo < p_objParams.objGenericMsgItem.Attachments.Count; apNo++)
            {
                try
                {
                    f_objAttach = (Attachment)p_objParams.objGenericMsgItem.Attachments[apNo];
                    // A missing extension is taken from FileName, or from DisplayName otherwise.
                    // If both are null, GetExtension returns null, the Contains call below throws,
                    // and the catch skips this attachment.
                    if (string.IsNullOrEmpty(f_objAttach.Extension))
                    {
                        if (!string.IsNullOrEmpty(f_objAttach.FileName))
                        {
                            f_objAttach.Extension = System.IO.Path.GetExtension(f_objAttach.FileName);
                        }
                        else
                            f_objAttach.Extension = System.IO.Path.GetExtension(f_objAttach.DisplayName);
                    }
                    // Parentheses are removed only when both are present. For example, ".pdf(1)"
                    // becomes ".pdf1" after the two Replace calls.
                    if (f_objAttach.Extension.Contains("(") && f_objAttach.Extension.Contains(")"))
                    {
                        f_objAttach.Extension = f_objAttach.Extension.Replace("(", "");
                        f_objAttach.Extension = f_objAttach.Extension.Replace(")", "");
                    }
                    f_objAttach.Extension = ReplaceDirectorySeparators(f_objAttach.Extension);

                    // The extension is added after the full file name. So "a.pdf" with extension
                    // ".pdf" becomes "a.pdf.pdf", and a null FileName gives a path ending in
                    // "\.pdf", because a null string joins as empty.
                    string orginator_output_file = p_objParams.TempStorageFolderPath + "\\" + ReplaceDirectorySeparators(f_objAttach.FileName) + f_objAttach.Extension;
                    orginator_output_file = RemoveInvalidCharsFromFilePath(orginator_output_file);
                    // Only files already on disk trigger a new name, and the flag passed here is
                    // true where saveAttachInNativeFormat_NEW passes false.
                    if (File.Exists(orginator_output_file))
                    {
                        orginator_output_file = GetNewFilePathIfFileAlreadyExists(orginator_output_file, true);
                    }

                    // Dictionary.Add throws on a duplicate key. The per-attachment catch then logs
                    // it, and that attachment is neither written nor listed. The value recorded is
                    // FileName, DisplayName or Unknown_file, in that order.
                    if (!string.IsNullOrEmpty(f_objAttach.FileName))
                        orginator_attachments_collecs.Add(orginator_output_file, f_objAttach.FileName);
                    else if (!string.IsNullOrEmpty(f_objAttach.DisplayName))
                        orginator_attachments_collecs.Add(orginator_output_file, f_objAttach.DisplayName);
                    else
                        orginator_attachments_collecs.Add(orginator_output_file, MessageClass.Unknown_file);

                    //---Check For Embeded
                    if (f_objAttach.IsEmbeded && (f_objAttach.Extension.ToLower() == ".eml" || f_objAttach.Extension.ToLower() == ".msg"))
                    {
                        // Only attachments marked embedded with a .eml or .msg extension (in any
                        // letter case) take this branch, which writes the item and then reads the
                        // attachments nested inside it.
                        byte[] f_arrInByte = GetAttachmentBytes(f_objAttach, p_objParams.TempStorageFolderPath);

                        var fileStream = new FileStream(orginator_output_file, FileMode.Create, FileAccess.Write, FileShare.None);
                        if (f_arrInByte != null)
                        {
                            fileStream.Write(f_arrInByte, 0, f_arrInByte.Length);
                            fileStream.Close();
                            fileStream = null;
                        }
                        else
                        {
                            // Without bytes, the path is still listed, but continue skips the
                            // nested extraction below.
                            fileStream = null;
                            if (!string.IsNullOrEmpty(orginator_output_file))
                            {
                                AttachList.Add(orginator_output_file);
                            }
                            continue;
                        }

                        // The container is listed before its contents. Nested .eml files are read
                        // with GetEmlAttachments, and .msg files with embed_content_loading, both
                        // of which append to AttachList.
                        AttachList.Add(orginator_output_file);
                        if (f_objAttach.Extension.ToLower() == ".eml")
                            GetEmlAttachments(orginator_output_file, p_objParams, p_objParams.TempStorageFolderPath, true, ref AttachList);
                        else
                            embed_content_loading(orginator_output_file, null, p_objParams.TempStorageFolderPath, null, ref AttachList, 0);
                    }
                    else
                    {
                        // The extension is appended only when the path contains no dot anywhere,
                        // including in its folder part.
                        if (orginator_output_file.LastIndexOf('.') == -1)
                            orginator_output_file = orginator_output_file + f_objAttach.Extension;
                        // An embedded item whose extension is an empty string gets ".eml". The
                        // ".eml" check below then sends it on for nested extraction.
                        if (f_objAttach.IsEmbeded)
                        {
                            if (string.IsNullOrEmpty(f_objAttach.Extension))
                            {
                                orginator_output_file = orginator_output_file + ".eml";
                            }
                        }

                        // A write failure is only logged. The path is still added to AttachList
                        // below, even if the file was not written.
                        try
                        {
                            byte[] f_arrInByte = GetAttachmentBytes(f_objAttach, p_objParams.TempStorageFolderPath);
                            var fileStream = new FileStream(orginator_output_file, FileMode.Create, FileAccess.Write, FileShare.None);
                            if (f_arrInByte != null)
                            {
                                fileStream.Write(f_arrInByte, 0, f_arrInByte.Length);
                                fileStream.Close();
                                fileStream = null;
                            }
                            else
                            {
                                fileStream.Close();
                                fileStream = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods->" + methodName + " :: ", ex);
                        }


                        if (!string.IsNullOrEmpty(orginator_output_file))
                        {
                            AttachList.Add(orginator_output_file);
                        }
                        // The comparison is case-sensitive, so a file ending in ".EML" is listed
                        // but its contents are not extracted.
                        string ext = Path.GetExtension(orginator_output_file);
                        if (ext == ".eml")
                        {
                            GetEmlAttachments(orginator_output_file, p_objParams, p_objParams.TempStorageFolderPath, true, ref AttachList);
                        }
                    }
                }
                catch (Exception f_exInException)
                {
                    MessageClass.ObjLogger.Error("Methods->" + methodName + " :: ", f_exInException);
                }
            }

            // Paths are returned in processing order. The dictionary passed in holds the original
            // names for the same paths.
            return AttachList;
        }

        /// <summary>
        /// Keeps a file name component within a single folder level
        /// </summary>
        private static string ReplaceDirectorySeparators(string name)
        {
            // Null and empty strings are returned as they are. Otherwise every backslash and slash
            // becomes an underscore; for example, "a/b\c.txt" becomes "a_b_c.txt".
            if (string.IsNullOrEmpty(name))
                return name;
            return name.Replace('\\', '_').Replace('/', '_');
        }

        #endregion saveAttachInNativeFormat_NEW 1.11.12 (++++++++++++++++++++++++++++++++++++++++++++++++++++++++++)

        /// <summary>
        /// Holds the three attribute values read from one Property element of the settings XML.
        /// </summary>
        internal class PropertyDetails
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public bool ShowInPDF { get; set; }
        }

        /// <summary>
        /// To read property form xml file
        /// </summary>
        /// <param name="XmlFilePath">path of the encrypted xml file</param>
        /// <returns>properties by name</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Dictionary<string, PropertyDetails> GetPropertyDetailsFromXMLFile(string XmlFilePath)
        {
            XmlDocument xmlDoc             = null;
            Dictionary<string, PropertyDetails> dicPropertslist = new Dictionary<string, PropertyDetails>();
            // Reused for every node. TryParse resets it on each call, so no value carries over
            // from the previous element.
            bool outvalue = true;
            try
            {
                string filePath = XmlFilePath;
                // A missing file is logged and yields an empty dictionary. Every path out of this
                // method returns the dictionary, never null.
                if (File.Exists(filePath))
                {
                    FileProtection objFilePro = new FileProtection();
                    // A null or empty decryption result gives an empty dictionary, and no error is
                    // logged.
                    string strxml = objFilePro.DecryptXMLFile(XmlFilePath);
                    if (!string.IsNullOrEmpty(strxml))
                    {
                        xmlDoc = new XmlDocument();
                        // With no resolver, external DTDs and entities are not fetched while the
                        // decrypted text is parsed.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(strxml);

                        // GetElementsByTagName finds Property elements at any depth, not only
                        // directly under the root.
                        XmlNodeList root = xmlDoc.GetElementsByTagName("Property");
                        if (root != null && root.Count > 0)
                        {
                            foreach (XmlNode XmlNode in root)
                            {
                                try
                                {
                                    // An element missing any of the three attributes is skipped
                                    // without logging.
                                    if (XmlNode.Attributes[MessageClass.Attribute_Name] != null && XmlNode.Attributes[MessageClass.Attribute_DisplayName] != null && XmlNode.Attributes[MessageClass.Attribute_ShowInPDF] != null)
                                    {
                                        PropertyDetails objPropInfo = new PropertyDetails();
                                        objPropInfo.Name = XmlNode.Attributes[MessageClass.Attribute_Name].Value;
                                        objPropInfo.DisplayName = XmlNode.Attributes[MessageClass.Attribute_DisplayName].Value;
                                        // TryParse accepts "true" or "false" in any letter case
                                        // and sets false for anything else. For example, "True"
                                        // gives true, and "yes" or "1" gives false.
                                        Boolean.TryParse(XmlNode.Attributes[MessageClass.Attribute_ShowInPDF].Value, out outvalue);
                                        objPropInfo.ShowInPDF = outvalue;

                                        // When names repeat, the first element wins and later ones
                                        // are ignored.
                                        if (!dicPropertslist.ContainsKey(XmlNode.Attributes[MessageClass.Attribute_Name].Value))
                                        {
                                            dicPropertslist.Add(XmlNode.Attributes[MessageClass.Attribute_Name].Value, objPropInfo);
                                        }
                                        objPropInfo = null;
                                    }
                                }
                                catch (Exception)
                                {
                                    // A failing element is logged and skipped, and the rest are
                                    // still read.
                                    MessageClass.ObjLogger.Error("Methods->GetPropertyDetailsFromXMLFile :: while reading property from xml file");
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageClass.ObjLogger.Error("Methods->GetPropertyDetailsFromXMLFile :: " + MessageClass.ErrMsg_UnableToFindXMLFile + " at location " + filePath);
                }
            }
            catch (Exception f_exInException)
            {
                MessageClass.ObjLogger.Error("Methods->GetPropertyDetailsFromXMLFile :: ", f_exInException);
                MessageClass.ObjLogger.Error("StackTrace :: " + f_exInException.StackTrace);
            }
            return dicPropertslist;
        }
    }//Main Class
}//NameSpace
