using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using Microsoft.Win32;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using HtmlWriter2;
using log4net;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace PDFWriter
{
    partial class Methods
    {
        #region Methods

        /// <summary>
        /// Returns true when the path is null or empty, when no file exists there, or when
        /// File.Delete succeeded. It returns false only when the delete throws, and that error is
        /// logged. A true result therefore means no file is left at the path, not that something
        /// was removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool DeleteFile(string FilePath)
        {
            bool DeleteFile = false;
            try
            {
                if (!String.IsNullOrEmpty(FilePath))
                {
                    if (File.Exists(FilePath))
                    {
                        File.Delete(FilePath);
                        DeleteFile = true;
                    }
                    else
                    {
                        DeleteFile = true;
                    }
                }
                else
                {
                    DeleteFile = true;
                }

            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->DeleteFile :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace ::" + ex.StackTrace);
            }
            finally
            {
                FilePath = null;
            }
            return DeleteFile;
        }

        /// <summary>
        /// Looks up a public property by name through reflection and returns its boxed value, or
        /// null when no such property exists. A null objectToCheck (which throws at GetType) and an
        /// ambiguous name are caught and logged, and so is a getter that throws; each of these also
        /// gives null. Only properties are searched, not fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetFieldValue(object objectToCheck, string PropertyName)
        {
            object value = null;
            try
            {
                Type objType;

                objType = objectToCheck.GetType();

                // The property is looked up twice; this first lookup only guards against a missing
                // name before GetValue is called.
                if (objType.GetProperty(PropertyName) != null)
                {
                    value = objType.GetProperty(PropertyName).GetValue(objectToCheck, null);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetFieldValue :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace ::" + ex.StackTrace);
            }
            return value;

        }//End F : getFieldValue

        /// <summary>
        /// isPDF is first set by rendering and then overwritten by the watermark or copy step. An
        /// exception caught by the outer handler returns whatever value isPDF held at that moment.
        /// The caller's objParam is changed: TempStorageFolderPath is replaced by the per-call
        /// folder and HtmlContent is cleared. SavedFilePath is filled only on the watermark or copy
        /// paths, so read it together with the return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ConvertGenericItemToPDF(TORTEZA.Writer.CreateParams objParam, out string SavedFilePath, Boolean p_diskFullInfo, string DestinationFilePath_)
        {
            string strDefaultFolder = string.Empty;
            string strTemporaryStorageFolderPath = objParam.TempStorageFolderPath;
            string strMailAddress = string.Empty;
            SavedFilePath = string.Empty;
            bool isPDF = false;
            string savedFilePath_ = string.Empty;
            String TempStorageFolderPath_ = string.Empty;
            String generatedPath = string.Empty;
            Folder folder = null;
            Random r = null;
            byte[] mailBytes = null;
            List<string> _attchList = new List<string>();
            CreateWriterParams createParams = new CreateWriterParams();
            createParams.objMode = Mode.PDF;

            // The writer is created before the try block, so an exception from the factory or the
            // cast reaches the caller instead of being logged here.
            HTMLWriter2Factory htmlWriterFactory2 = new HTMLWriter2Factory();
            HtmlWriter2.HtmlWriter2 htmlWriter2 = (HtmlWriter2.HtmlWriter2)((IWriterFactory)htmlWriterFactory2).CreateInstance(createParams);
            try
            {
                r = new Random(Guid.NewGuid().GetHashCode());
                // A random suffix in brackets gives each conversion its own working folder. For
                // example, "C:\Temp\job" becomes "C:\Temp\job(123456789)". The generator is seeded
                // from a new GUID rather than the clock, so conversions starting at the same moment
                // get different folders. The cleanup in the finally block depends on this "name("
                // form to find sibling folders.
                TempStorageFolderPath_ = objParam.TempStorageFolderPath + "(" + r.Next().ToString() + ")";
                // From here on, objParam carries the per-call folder. The attachment helpers build
                // their scratch files from objParam.TempStorageFolderPath, and the finally block
                // checks that it is non-empty before cleaning up.
                objParam.TempStorageFolderPath = null;
                objParam.TempStorageFolderPath = TempStorageFolderPath_;

                // File.Exists is false for a directory, so creation is attempted whenever no file
                // has this name. Directory.CreateDirectory returns without error if the folder
                // already exists.
                if (!File.Exists(TempStorageFolderPath_))
                {
                    try
                    {

                        Directory.CreateDirectory(TempStorageFolderPath_);
                    }
                    catch (IOException ex)
                    {
                        // For an HRESULT built from a Win32 error, the low 16 bits hold that error
                        // code; for example, 0x80070070 & 0xFFFF = 0x70 = 112. Only the two codes
                        // treated as a full disk raise the event. Any other IOException is
                        // swallowed and the method carries on.
                        int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                        if (errorCode == 39 || errorCode == 112)
                        {
                            // not enough space on disk   
                            //HD FULL
                            raiseEvent();
                        }
                    }
                }

                if (string.IsNullOrEmpty(objParam.TempStorageFolderPath))
                {
                    TempStorageFolderPath_ = Path.Combine(getApplicationPath(), "Temp");
                }
                else
                    TempStorageFolderPath_ = objParam.TempStorageFolderPath;

                // A second Directory.Exists check means a folder the first attempt failed to
                // create is tried once more, with the same disk-full handling.
                if (!Directory.Exists(TempStorageFolderPath_))
                {
                    try
                    {

                        Directory.CreateDirectory(TempStorageFolderPath_);
                    }
                    catch (IOException ex)
                    {
                        int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                        if (errorCode == 39 || errorCode == 112)
                        {
                            // not enough space on disk   
                            //HD FULL
                            raiseEvent();
                        }
                    }
                }

                //Fill Some paramsObj
                savedFilePath_ = DestinationFilePath_;

                htmlWriter2.AddItem(folder, objParam);


                // Create PDF for every email
                if (objParam.HtmlContent != null)
                {

                    // Only the Aspose and NReco modes produce a file. Any other mode (no licence)
                    // returns false here, before the attachment steps could make a PDF of their own.
                    switch (pDFWriteMode)
                    {
                        // Both renderers take the HTML string and objParam and return the produced
                        // file through generatedPath, which every later step consumes.
                        case PDFWriteMode.PDFWriteWithAspose:
                            isPDF = HTMLToPDFromHtmlString_FromAspose(objParam.HtmlContent, objParam, out generatedPath);
                            break;
                        case PDFWriteMode.PDFWriteWithNReco:
                            isPDF = HTMLToPDFromHtmlString(objParam.HtmlContent, objParam, out generatedPath);
                            break;
                        default:
                            // Returning here still runs the finally block, so the per-call
                            // temporary folder is removed.
                            return false;
                    }
                    // Clearing the HTML releases the string and also empties it on the caller's
                    // object, since objParam is shared.
                    objParam.HtmlContent = null;
                }

                // If HtmlContent was null, generatedPath is still empty at this point, so the
                // attachment and Bates steps start from an empty path.
                if (objParam.objGenericMsgItem.Attachments != null && objParam.objGenericMsgItem.Attachments.Count > 0)
                {
                    // The three attachment flags are independent and may all be set. They run in
                    // the order pin, append, save to disk, and each receives the path produced by
                    // the one before it.
                    if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.SaveAttachOnPin)
                    {
                        if (objParam.objGenericMsgItem.Attachments != null && objParam.objGenericMsgItem.Attachments.Count > 0)
                            generatedPath = AttachAttachmnts(generatedPath, objParam, generatedPath);
                    }

                    if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.SaveAttachAsAppend)
                    {
                        string appendFilePath_ = generatedPath;
                        // generatedPath is emptied before the call, so if AppendAttach_mail
                        // throws, no earlier path remains in it; the exception itself goes to the
                        // outer handler.
                        generatedPath = string.Empty;
                        generatedPath = AppendAttach_mail(false, appendFilePath_, objParam);
                        appendFilePath_ = null;
                    }

                    if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.SaveAttachAsOnDisk)
                    {
                        // The helper returns the path it was given, changed only by any
                        // filtered-attachment embedding it performs.
                        generatedPath = saveAttachInNativeFormat_new(objParam, null, generatedPath);
                    }
                }

                if (objParam.pdfPageDetails != null && objParam.pdfPageDetails.BatesNumbering)
                {
                    // Same hand-off as the append step: the current path goes in and the numbered
                    // file's path comes back.
                    string tempFilePath_ = generatedPath;
                    generatedPath = string.Empty;
                    generatedPath =  GeneratePdfBates(tempFilePath_, objParam);
                    tempFilePath_ = null;
                }

                // Only an existing file counts as output. If no step left a file at generatedPath,
                // the method returns false and the finally block still cleans up.
                if (File.Exists(generatedPath))
                {
                    // Takes everything before the last backslash; for example, "D:\Out\Mail\a.pdf"
                    // gives "D:\Out\Mail". A path without a backslash makes Substring throw, and
                    // since this line is outside the inner try, the outer handler logs it.
                    string DestinationDirectory_ = savedFilePath_.Substring(0, savedFilePath_.LastIndexOf("\\"));
                    try
                    {
                        if (!Directory.Exists(DestinationDirectory_))
                        {
                            try
                            {

                                Directory.CreateDirectory(DestinationDirectory_);
                            }
                            catch (IOException ex)
                            {
                                // Same disk-full check as for the temporary folder. Other IO
                                // errors leave the folder missing, and the copy or watermark below
                                // then fails on its own.
                                int errorCode = Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                                if (errorCode == 39 || errorCode == 112)
                                {
                                    // not enough space on disk   
                                    //HD FULL
                                    raiseEvent();
                                }
                            }

                        }
                    }
                    catch (Exception)
                    {
                        // If the destination folder cannot be checked or created with anything
                        // other than an IOException, the file goes to the folder of the last
                        // long-path issue file instead, keeping its file name.
                        DestinationDirectory_ = MessageClass.IssueFilePath.Substring(0, MessageClass.IssueFilePath.LastIndexOf("\\"));
                        // The fallback keeps the original file name in the issue file's folder;
                        // for example, issue file "E:\Issues\x.txt" and destination "D:\Out\a.pdf"
                        // give "E:\Issues\a.pdf". IssueFilePath must contain a backslash, or this
                        // handler throws to the outer catch.
                        Directory.CreateDirectory(DestinationDirectory_);
                        DestinationDirectory_ = DestinationDirectory_ + "\\" + Path.GetFileName(savedFilePath_);
                        savedFilePath_ = DestinationDirectory_;
                    }

                    if (objParam.watermarkDetails != null)
                    {
                        // The watermarked PDF is written to a free name at the destination
                        // instead of the plain copy.
                        objParam.watermarkDetails.sourcePath = generatedPath;
                        objParam.watermarkDetails.destinationPath = GetNewFilePathIfFileAlreadyExists(savedFilePath_, false);
                        // In this branch the result reflects only AddWatermark. SavedFilePath is
                        // set only on success, and the unwatermarked file is never copied to the
                        // destination.
                        isPDF = AddWatermark(objParam.watermarkDetails);
                        if (isPDF)
                            SavedFilePath = objParam.watermarkDetails.destinationPath;
                    }
                    else
                    {
                        string newFileName = GetNewFilePathIfFileAlreadyExists(savedFilePath_, false);

                        // This is not a retry loop. Every path through the body ends with break,
                        // so the copy is tried at most once, and only when p_diskFullInfo is true.
                        // Otherwise nothing is copied and the result is false.
                        isPDF = false;
                        while (p_diskFullInfo)
                        {
                            try
                            {

                                // Overwrite is allowed, but newFileName was picked as a free name,
                                // so normally nothing existing is replaced.
                                File.Copy(generatedPath, newFileName, true);
                                isPDF = true;
                                break;
                            }
                            catch (Exception ex)
                            {
                                // The full disk is recognised by the English exception text. On a
                                // system that localises the message, the error falls into the
                                // logging branch instead. Either way the result is false.
                                if (ex.Message.Contains("There is not enough space on the disk"))
                                {
                                    // not enough space on disk                   
                                    raiseEvent();
                                    isPDF = false;
                                    break;
                                }
                                else
                                {
                                    MessageClass.ObjLogger.Error("PDFMethodClass ->ConvertEmailToPDF", ex);
                                    MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                                    isPDF = false;
                                    break;
                                }

                            }
                        }

                        // Set whatever the copy's outcome, including when p_diskFullInfo kept the
                        // copy from running.
                        SavedFilePath = newFileName;
                    }                  
                }
                else
                    return false;

            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("PDFMethodClass ->ConvertEmailToPDF", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                try
                {
                    // Cleanup runs on every exit, including both early returns. It first deletes
                    // this call's folder recursively and queues it in m_DeleteFilePaths if that
                    // fails.
                    if (!string.IsNullOrEmpty(objParam.TempStorageFolderPath))
                    {
                        if (Directory.Exists(TempStorageFolderPath_))
                        {
                            try
                            {
                                Directory.Delete(TempStorageFolderPath_, true);
                            }
                            catch (Exception ex)
                            {
                                if (m_DeleteFilePaths.Contains(TempStorageFolderPath_) == false)
                                    m_DeleteFilePaths.Add(TempStorageFolderPath_);
                            }

                        }

                        //Delete Previous Temp Folder if present
                        if(Directory.Exists(TempStorageFolderPath_))
                        {
                            // Reached only when the recursive delete left the folder in place. For
                            // example, "C:\Temp\job(123456789)" gives parent "C:\Temp" and prefix
                            // "job(". Every directory in the parent whose full path contains that
                            // prefix is then deleted, including folders left by other conversions
                            // that used the same base folder.
                            string currentTempFolderName_ = TempStorageFolderPath_;
                            string parentFolderPath = TempStorageFolderPath_.Substring(0, TempStorageFolderPath_.LastIndexOf(@"\"));
                            string uuidTempString = TempStorageFolderPath_.Remove(0, TempStorageFolderPath_.LastIndexOf(@"\") + 1);
                            uuidTempString = uuidTempString.Substring( 0 , uuidTempString.LastIndexOf("("));
                            uuidTempString =uuidTempString + "(";
                            string[] DirectoriesFound = Directory.GetDirectories(parentFolderPath);
                            for (int i = 0; i < DirectoriesFound.Length; i++)
                            {
                                try
                                {
                                    if (DirectoriesFound[i].Contains(uuidTempString))
                                        Directory.Delete(DirectoriesFound[i], true);
                                   
                                }
                                catch (Exception ex)
                                {
                                    // A failed sibling delete queues the current folder's path in
                                    // m_DeleteFilePaths, not the sibling's.
                                    if (m_DeleteFilePaths.Contains(TempStorageFolderPath_) == false)
                                        m_DeleteFilePaths.Add(TempStorageFolderPath_);
                                }
                            }
                        }
                    }
                }

                catch (Exception ex)
                {
                    MessageClass.ObjLogger.Error("PDFMethodClass ->ConvertEmailToPDF :: While deleting Temp Folder", ex);
                }

                // This clears only the local reference; the caller's object keeps the changes made
                // above.
                objParam = null;
                // oMail is disposed, when set, on every exit from this method.
                if (oMail != null)
                    oMail.Dispose();
            }
            return isPDF;
        }

        #region saveAttachInNativeFormat - 2

        /// <summary>
        /// Writes each attachment of objParams.objGenericMsgItem to disk and returns p_OutPdfPath
        /// as updated by the filtered-attachment steps. Files go into a folder named after the
        /// output PDF when createFolderforAttach is set, otherwise into a shared Attachments folder
        /// under DestinationFolderPath. Each attachment has its own try block, so one failure is
        /// logged and the loop moves on to the next.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string saveAttachInNativeFormat_new(TORTEZA.Writer.CreateParams objParams, string EmlPath, string p_OutPdfPath)
        {
            MailManipulator MailManipulator_obj = null;
            ArrayList AttchmentsPath = new ArrayList();
            Dictionary<string, string> _dic_orginator_attachment_collec = new Dictionary<string, string>();
            try
            {
                if (objParams.objGenericMsgItem != null && objParams.objGenericMsgItem.Attachments != null && objParams.objGenericMsgItem.Attachments.Count > 0)
                {
                    long attchmentCounter = 1;
                    string emltItemSubject = objParams.DestinationFileNameWithoutExtension;

                    if (!string.IsNullOrEmpty(emltItemSubject) && emltItemSubject.EndsWith("EMAIL"))
                    {
                        emltItemSubject = emltItemSubject.Substring(0, emltItemSubject.LastIndexOf("EMAIL", StringComparison.InvariantCulture));
                        emltItemSubject = emltItemSubject.TrimEnd( new char[] {' ' } );
                    }

                    string Attachment_path = null;
                    try
                    {
                        if (objParams.pdfPageDetails.createFolderforAttach)
                        {

                            // The folder takes the name the PDF would get at the destination,
                            // minus the last four characters ".pdf". For example, "D:\Out\" and
                            // "Report" give "D:\Out\Report", or the free variant returned when
                            // "Report.pdf" already exists. TrimEnd keeps the separator single.
                            Attachment_path = GetNewFilePathIfFileAlreadyExists(objParams.DestinationFolderPath.TrimEnd(new char[] {'\\' }) + "\\"+ objParams.DestinationFileNameWithoutExtension  + ".pdf",false);
                            Attachment_path = Attachment_path.Substring(0 , Attachment_path.Length - 4);
                            if(!Directory.Exists(Attachment_path))
                                  Directory.CreateDirectory(Attachment_path);


                        }
                        else
                        {
                            // Every item shares this one Attachments folder, so name clashes are
                            // resolved per file inside the lock below.
                            Attachment_path = objParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\Attachments";

                            if (!Directory.Exists(Attachment_path))
                            {
                                try
                                {
                                    Directory.CreateDirectory(Attachment_path);
                                }
                                catch (IOException ex)
                                {
                                    MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", ex);
                                    MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                                }
                            }
                        }

                    }
                    catch
                    {
                    }
                    // Any error while choosing or creating the folder was swallowed above.
                    // Attachment_path may then be null or name a missing folder, and each write
                    // below then fails and is handled per attachment.
                    if (objParams.objGenericMsgItem.Attachments.Count > 0)
                    {
                        foreach (Attachment attachmentObj in objParams.objGenericMsgItem.Attachments)
                        {
                            try
                            {
                                string AttchmentName = string.Empty;

                                // Names are chosen in this order: FileName under the configured
                                // convention, then DisplayName, then MessageClass.Unknown_file.
                                // SaveAttachNamingCon is compared by exact, case-sensitive match;
                                // a value other than the two shown leaves AttchmentName empty.
                                if (!string.IsNullOrEmpty(attachmentObj.FileName))
                                {
                                    try
                                    {

                                        if (objParams.pdfPageDetails.SaveAttachNamingCon.Equals("File Name"))
                                            AttchmentName = attachmentObj.FileName;
                                        else if (objParams.pdfPageDetails.SaveAttachNamingCon.Equals("Subject+FileName"))
                                        {
                                            // For example, subject "Q3" and file "a.xlsx" give
                                            // "Q3_a.xlsx", before invalid characters are stripped.
                                            string subjectAssignRestrict = getSubjectFromGenericItem(objParams.objGenericMsgItem);
                                            AttchmentName = subjectAssignRestrict + "_" + attachmentObj.FileName;
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", exc);
                                        MessageClass.ObjLogger.Error("Stack Strace :: " + exc.StackTrace);
                                    }

                                }
                                else if (!string.IsNullOrEmpty(attachmentObj.DisplayName))
                                {
                                    AttchmentName = attachmentObj.DisplayName;
                                }
                                else
                                {
                                    AttchmentName = MessageClass.Unknown_file;
                                }

                                // The extension is lower-cased; when taken from the name it
                                // includes the dot, so "Scan.PDF" gives ".pdf". Entries in the
                                // exclude list have to be in that lower-case form to match.
                                if (objParams.AttachmentExtensionExcludeList != null)
                                {
                                    string extensionInAttachment = string.Empty;
                                    if (string.IsNullOrEmpty(attachmentObj.Extension))
                                        extensionInAttachment = Path.GetExtension(AttchmentName).ToLower();
                                    else
                                        extensionInAttachment = attachmentObj.Extension.ToLower();

                                    if (objParams.AttachmentExtensionExcludeList.Contains(extensionInAttachment.ToLower()))
                                    {
                                        // Excluded attachments are not written to disk.
                                        // AttchmentsPath and the originator map are passed by ref,
                                        // so this call can add entries that are embedded after the
                                        // loop, and it may replace p_OutPdfPath.
                                        p_OutPdfPath = AppendAttach_mail_accordingtoFilters(p_OutPdfPath, objParams, attachmentObj, ref AttchmentsPath, ref _dic_orginator_attachment_collec);
                                        continue;
                                    }
                                }

                                // getAttchDestPath returns only a cleaned file name. It is joined
                                // to the folder here, and the whole path is cleaned again.
                                string DestFile = Attachment_path + "\\" + getAttchDestPath(objParams, AttchmentName, false, ref attchmentCounter, attachmentObj);
                                DestFile = RemoveInvalidCharsFromFilePath(DestFile);

                                // This check is case sensitive and runs outside the lock. The
                                // check inside the lock ignores case. A null Extension adds nothing.
                                if (!DestFile.EndsWith(attachmentObj.Extension ?? string.Empty)) {
                                    DestFile = DestFile + attachmentObj.Extension;
                                } 

                                // Locking m_attach_object makes the existence check, the free-name
                                // lookup and the write one step for every caller that locks the
                                // same object. Two such callers cannot claim the same name between
                                // check and write.
                                lock (m_attach_object)
                                {

                                    if (!string.IsNullOrEmpty(DestFile) && !string.IsNullOrEmpty(attachmentObj.Extension))
                                        if (!DestFile.ToLower().EndsWith(attachmentObj.Extension.ToLower()))
                                        {
                                            DestFile = DestFile + attachmentObj.Extension;
                                        }

                                    if (File.Exists(DestFile))
                                        DestFile = GetNewFilePathIfFileAlreadyExists(DestFile, false);

                                    if (attachmentObj.AsArray != null)
                                    {
                                        try
                                        {


                                            // FileMode.Create replaces any file at DestFile, and
                                            // FileShare.None blocks other access while the bytes
                                            // are written.
                                            FileStream objFS2 = new FileStream(DestFile, FileMode.Create, FileAccess.Write, FileShare.None);
                                            if (attachmentObj.AsArray != null)
                                                objFS2.Write(attachmentObj.AsArray, 0, attachmentObj.AsArray.Length);
                                            DestFile = null;
                                            objFS2.Close();
                                            objFS2.Dispose();
                                            objFS2 = null;
                                        }
                                        catch (Exception ex2)
                                        {

                                            MessageClass.ObjLogger.Error("PROBLEM WHILE WRITING AS ARRAY START");
                                            // On failure, a fresh free name is derived from the
                                            // path that failed, and the same bytes are written
                                            // once more through retryIfIOError_file_writer. Its
                                            // result is not inspected; only the two log lines mark
                                            // the event.
                                            string DestFile_s = DestFile;
                                            DestFile = null;
                                            DestFile_s = GetNewFilePathIfFileAlreadyExists(DestFile_s, false);
                                            retryIfIOError_file_writer(attachmentObj.AsArray, DestFile_s);
                                            DestFile_s = null;
                                            MessageClass.ObjLogger.Error("EXCEPTION HANLDED RETRY TIMES");
                                        }
                                    }
                                    else
                                    {
                                        byte[] mailBytes;
                                        // Attachments without an in-memory array are read through
                                        // GetAttachmentBytes, which is given the per-call
                                        // temporary folder. A null result still produces an empty
                                        // file.
                                        mailBytes = GetAttachmentBytes(attachmentObj, objParams.TempStorageFolderPath);

                                        try
                                        {
                                            
                                            FileStream objFS2 = new FileStream(DestFile, FileMode.Create, FileAccess.Write, FileShare.None);
                                            if (mailBytes != null)
                                                objFS2.Write(mailBytes, 0, mailBytes.Length);
                                            objFS2.Close();
                                            objFS2.Dispose();
                                            mailBytes = null;
                                            objFS2 = null;
                                            DestFile = null;
                                        }
                                        catch (Exception ex2)
                                        {
                                            MessageClass.ObjLogger.Error("PROBLEM WHILE WRITING GETBYTES");
                                            // Same recovery as above: a new free name is taken and
                                            // the bytes are written once through
                                            // retryIfIOError_file_writer.
                                            string DestFile_s = DestFile;
                                            DestFile = null;
                                            DestFile_s = GetNewFilePathIfFileAlreadyExists(DestFile_s, false);
                                            retryIfIOError_file_writer(mailBytes, DestFile_s);
                                            DestFile_s = null;
                                            MessageClass.ObjLogger.Error("EXCEPTION HANLDED RETRY TIMES");
                                        }
                                    }

                                    DestFile = null;
                                }

                            }
                            catch (Exception ex)
                            {
                                MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", ex);
                                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                            }

                        }

                    }
                    // Files gathered by the exclude filter are embedded together into one new PDF
                    // after the loop.
                    if (AttchmentsPath != null && AttchmentsPath.Count > 0)
                        p_OutPdfPath = AttachUnappendableItemToPdf_new(AttchmentsPath, objParams, p_OutPdfPath, _dic_orginator_attachment_collec);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("PDFManager Class -> saveAttachInNativeFormat :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (MailManipulator_obj != null)
                    MailManipulator_obj = null;

                if (_dic_orginator_attachment_collec != null)
                    _dic_orginator_attachment_collec = null;

                if (AttchmentsPath != null)
                    AttchmentsPath = null;
            }
            return p_OutPdfPath;
        }

        /// <summary>
        /// Embeds every listed file that exists into a copy of the PDF at f_strPdfPath. The copy is
        /// written as a GUID-named .pdf in the temporary folder. The stream, reader and stamper are
        /// opened on the first existing file, so nothing is created when none of the listed files
        /// exist. In that case the input path is returned unchanged; otherwise the path last
        /// returned by attachFilesonPDFPin is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AttachUnappendableItemToPdf_new(ArrayList f_strAttachs, TORTEZA.Writer.CreateParams p_objParam, string f_strPdfPath, Dictionary<string, string> orginator_attachments_collecs)
        {
            FileStream newFs = null;
            Random ranN = new Random();
            string filePath = p_objParam.TempStorageFolderPath + "\\" + Guid.NewGuid().ToString() + ".pdf";
            iTextSharp.text.pdf.PdfStamper objStamper = null;
            System.IO.FileInfo attfile = null;
            iTextSharp.text.pdf.PdfReader objReader = null;
            bool status = false;
            try
            {
                if (f_strAttachs != null && f_strAttachs.Count > 0)
                {
                    for (int i = 0; i < f_strAttachs.Count; i++)
                    {
                        string strOrigCollectoin = string.Empty;
                        String currFilePath = (String)f_strAttachs[i];

						
                        if (!string.IsNullOrEmpty(currFilePath) && File.Exists(currFilePath))
                        {
                            // The reader and stamper are created once and shared across the loop,
                            // so every attachment lands in the same output file.
                            if (status == false)
                            {
                                newFs = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);


                                objReader = new iTextSharp.text.pdf.PdfReader(f_strPdfPath);
                                objStamper = new iTextSharp.text.pdf.PdfStamper(objReader, newFs);

                                status = true;
                            }

                            // TryGetValue leaves strOrigCollectoin null when the path has no
                            // originator entry.
                            orginator_attachments_collecs.TryGetValue(currFilePath, out strOrigCollectoin);

                            string strDocExtn = Path.GetExtension(currFilePath);

                            // The listed extensions and the default branch make the same call, so
                            // every file type is attached in the same way.
                            switch (strDocExtn.ToLower())
                            {
                                case ".txt":
                                case ".doc":
                                case ".docx":
                                case ".rtf":
                                case ".ppt":
                                case ".pptx":
                                case ".xls":
                                case ".xlsx":
                                case ".pdf":
								case ".accdb":

                                case ".jpg":
                                case ".jpeg":
                                case ".gif":
                                case ".png":
                                case ".bmp":
                                case ".tif":
                                case ".tiff":
                                case ".dib":
                                case ".eml":
                                case ".msg":
                                    f_strPdfPath = attachFilesonPDFPin( filePath, objStamper, currFilePath , strOrigCollectoin);
                                    break;
                                default:
                                    f_strPdfPath = attachFilesonPDFPin(filePath, objStamper, currFilePath, strOrigCollectoin);

                                    break;
                            }
                            attfile = null;

                        }
                    }
                    // Closing the stamper writes the output file. FormFlattening turns the
                    // source's form fields into plain page content. The reader is closed after the
                    // stamper because the stamper reads from it while writing.
                    if (objStamper != null)
                    {
                        objStamper.FormFlattening = true;
                        objStamper.Close();
                        objReader.Close();
                        objReader.Dispose();
                    }
                    objStamper = null;
                    objReader = null;
                    if (newFs != null)
                    {
                        newFs.Close();
                        newFs.Dispose();
                    }
                    newFs = null;

                }

            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AttachUnappendableItemToPdf :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                if (p_objParam.objGenericMsgItem != null)
                {
                    GenericMessageItem oGenericMessageItem = null;
                    Mail oMail = null;

                    AppointmentItem oAppointment = null;

                    oGenericMessageItem = p_objParam.objGenericMsgItem;

                    // For appointments and mails, the subject and folder path are added to the
                    // log; other item kinds add nothing.
                    switch (oGenericMessageItem.m_objIPMClassType)
                    {
                        case IPMClassType.APPOINTMENT:
                            oAppointment = (AppointmentItem)oGenericMessageItem;
                            MessageClass.ObjLogger.Error("MAIL=> " + oAppointment.Subject + " FOLDER PATH => " + oAppointment.FolderPath);
                            break;
                        case IPMClassType.CALENDAR:
                            break;
                        case IPMClassType.CONTACT:
                            break;
                        case IPMClassType.DISTLIST:
                            break;
                        case IPMClassType.NOTE:
                            break;
                        case IPMClassType.OutlookFile:
                            break;
                        case IPMClassType.MAIL:
                            oMail = (Mail)oGenericMessageItem;
                            MessageClass.ObjLogger.Error("APPOINTMENT => " + oMail.Subject + " FOLDER PATH => " + oMail.FolderPath);
                            break;
                        case IPMClassType.JOURNAL:
                            break;
                        case IPMClassType.MeetingCancellation:
                            break;
                        case IPMClassType.MeetingRequest:
                            break;



                    }//End Switch
                }
            }

            if (f_strAttachs != null)
                f_strAttachs = null;
            return f_strPdfPath;
        }

        /// <summary>
        /// Writes the bytes to the path in a single attempt, replacing any existing file, and
        /// returns true on success. A null array creates an empty file. Any exception is logged and
        /// gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool retryIfIOError_file_writer(byte[] p_file_byte_data, string p_attFilePath)
        {
            string methodNameInLog = "retryIfIOError_file_writer";
            bool result = false;
            try
            {
                FileStream objFS2 = new FileStream(p_attFilePath, FileMode.Create, FileAccess.Write, FileShare.None);
                if (p_file_byte_data != null)
                    objFS2.Write(p_file_byte_data, 0, p_file_byte_data.Length);
                objFS2.Close();
                objFS2.Dispose();
                objFS2 = null;
                p_attFilePath = null;
                p_attFilePath = null;

                result = true;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->" + methodNameInLog + " :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return result;

        }


        /// <summary>
        /// Builds a cleaned file name from p_AttFileName by splitting it at its last dot, cleaning
        /// the base with RemoveInvalidCharsFromFileName, rejoining the parts and cleaning the whole
        /// result again. For example, "re:port.final.docx" is split into "re:port.final" and
        /// ".docx" before cleaning. A name without a dot keeps no extension part. Errors are logged
        /// and give null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getAttchDestPath(TORTEZA.Writer.CreateParams objParams, string p_AttFileName, Boolean p_Exist, ref long p_Attachment_Counter, Attachment p_attachmentObj)
        {
            string result = null;
            Mail mailObj = null;
            AppointmentItem apptObj = null;
            string subject = null;
	
	    string destFilePath_date_comp = null;
	
            string subject_temp = null;
            String extn_file = string.Empty;
            String withOut_file = string.Empty;
            try
            {
                if (!string.IsNullOrEmpty(p_AttFileName) && p_AttFileName.Contains("."))
                {
                    // Remove(0, lastDot) keeps the dot and everything after it; the second Remove
                    // cuts that same tail off the name, leaving the base.
                    extn_file = p_AttFileName.Remove(0, p_AttFileName.LastIndexOf('.'));
                    withOut_file = p_AttFileName.Remove(p_AttFileName.LastIndexOf('.'), extn_file.Length);
                }
                else
                    withOut_file = p_AttFileName;

                if (objParams.AttachmentConventionObject != null)
                {
                }
                else
                {
                    withOut_file = RemoveInvalidCharsFromFileName(withOut_file);

                    result = withOut_file + extn_file;


                }

                Boolean isExist = false;
                result = RemoveInvalidCharsFromFileName(result);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->getAttchDestPath :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (mailObj != null)
                    mailObj = null;
            }
            return result;
        }
        #endregion

        #endregion
    }
}
