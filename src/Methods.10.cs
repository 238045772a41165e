/*
 * Converts one message attachment, and any attachments nested inside it, to PDF and merges them
 * into a single file in the temp storage folder. AppendAttach_mail_accordingtoFilters first has
 * Attachment_processing_for_AppendAttach_forFilters write the attachment to a GUID-named temp file
 * and expand .msg and .eml containers, through embed_content_loading and GetEmlAttachments, into
 * the shared p_strAttachs list. It then converts each listed file in list order and merges the
 * resulting PDFs after the optional main PDF. Office formats convert on a worker thread whose
 * finish signal is awaited for at most one minute before the application is closed. The
 * p_orginator_attachments_collecs dictionary maps each temp path to the attachment's original
 * name, and getSubjectFromGenericItem reads a message item's subject by its class type.
 */
using TORTEZA.SysMessagingItems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using Aspose.Cells;
using Aspose.Pdf;
using Aspose.Slides;
using Aspose.Words;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TORTEZA.MessagingHelper;
using NReco.PdfGenerator;
using Document = Aspose.Pdf.Document;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using UseOfficeCL = SautinSoft.UseOffice;
using TORTEZA;

namespace PDFWriter
{
    internal partial class Methods
    {
        #region AppendAttach_mail_accordingtoFilters

        /// <summary>
        /// Returns the path of the merged PDF, or an empty string when a step outside the per-file
        /// loop throws. The merge order is p_strPDFPath first (when given), then each converted
        /// file in p_strAttachs order. p_strAttachs is extended in place with the files taken out
        /// of p_attachobj, and a failure on one file is logged and skips only that file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AppendAttach_mail_accordingtoFilters(string p_strPDFPath, TORTEZA.Writer.CreateParams p_objParams,
                                                             TORTEZA.SysMessagingItems.Attachment p_attachobj,
                                                             ref ArrayList p_strAttachs,
                                                             ref Dictionary<string, string> p_orginator_attachments_collecs)
        {
            string strFilesToBeDeleted = null;
            string strAttachPDFPath = string.Empty;
            string strMainDir = null;
            string[] strarrAttachPaths = null;
            ArrayList strattachList = null;
            // Inputs for the final merge, in merge order; every path in it that still exists is
            // deleted after the merge.
            List<string> lstPDFPath = new List<string>();
            // Set only once the merge call returns, so callers get an empty string when anything
            // before that throws.
            string serverConvertedAttachmentFile = string.Empty;
            ConvertToPDF objConvertPDF = null;
            TORTEZA.MessagingHelper.MailManipulator objMM = new TORTEZA.MessagingHelper.MailManipulator();
            TORTEZA.SysMessagingItems.Mail myMail = null;

            try
            {
                // The main PDF, when given, comes first in the merged output.
                if (!string.IsNullOrEmpty(p_strPDFPath))
                    lstPDFPath.Add(p_strPDFPath);

                strMainDir = p_objParams.TempStorageFolderPath + System.IO.Path.DirectorySeparatorChar;  

                if (p_attachobj != null)
                {
                    // Adds the attachment's temp file, and for containers their extracted
                    // children, to p_strAttachs before the loop below reads it.
                    Attachment_processing_for_AppendAttach_forFilters(p_attachobj,
                                                          ref p_orginator_attachments_collecs,
                                                          p_objParams.TempStorageFolderPath,
                                                          ref p_strAttachs);
                }
                foreach (string name in p_strAttachs)
                {
                    // A non-empty name that no longer exists on disk is skipped.
                    if (!string.IsNullOrEmpty(name))
                        if (!File.Exists(name)) continue;

                    FileInfo FInfo = null;
                    UseOfficeCL objOffice = null;
                    UseOfficeCL.CPageStyle objPgStyle = null;
                    string Ext = null;
                    int ret = 1;
                    bool killProcessFlag = false;
                    // The main PDF is already first in lstPDFPath, and files whose base name ends
                    // in "_MIME_View" (in any case) are neither converted nor merged.
                    if (name.Equals(p_strPDFPath) || Path.GetFileNameWithoutExtension(name).EndsWith("_MIME_View", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    try
                    {
                        objOffice = new UseOfficeCL();
                        objPgStyle = new UseOfficeCL.CPageStyle();
                        objOffice.Serial = MessageClass.UseOffice_RegKey;

                        // Page style and paper orientation come from p_objParams and are handed to
                        // the conversion of this file.
                        SetPgStyleAndPaperOrintation(p_objParams, ref objPgStyle);

                        if (!string.IsNullOrEmpty(name))
                        {
                            if (File.Exists(name))
                                FInfo = new FileInfo(name);
                        }

                        // The base name is cut to 100 characters before invalid characters are
                        // removed. Attachments whose base names match (e.g. "a.txt" and "a.png")
                        // share an output PDF path; one that is taken already gives a numbered
                        // path below, so no conversion overwrites another file.
                        var fileWitoutExt = Path.GetFileNameWithoutExtension(name);
                        if (fileWitoutExt.Length > 100)
                            fileWitoutExt = fileWitoutExt.Substring(0, 100);
                        fileWitoutExt = RemoveInvalidCharsFromFileName(fileWitoutExt);

                        // Lower-cased once here; a name with no extension gives an empty string,
                        // which matches none of the Office cases below.
                        Ext = Path.GetExtension(name).ToLower();
                        // .eml and .msg files are rendered to HTML, then to a PDF added to the
                        // merge list. The source is deleted once the HTML step succeeds, whatever
                        // the PDF step returns, and execution still goes on to the general
                        // conversion below with the same name.
                        if (Ext.EndsWith(".eml", StringComparison.OrdinalIgnoreCase) || Ext.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                        {
                            string urFilePath = null;
                            if (_GenerateHtmlForEmail(out urFilePath, name, p_objParams, p_objParams.TempStorageFolderPath, true))
                            {
                                if (HTMLToPDFromHtmlString(urFilePath, p_objParams, out strAttachPDFPath))
                                    lstPDFPath.Add(strAttachPDFPath);

                                try
                                {
                                    File.Delete(name);
                                }
                                catch { }
                            }
                        }

                        // Target PDF path in the temp folder, e.g. "report.docx" gives strMainDir
                        // + "report" + MessageClass.FileExtension. For a .pdf input, an existing
                        // file at that path is kept as the target and not renumbered.
                        var varstrCPPDFName1 = strMainDir + fileWitoutExt + MessageClass.FileExtension;
                        if (Ext != ".pdf" && File.Exists(varstrCPPDFName1))
                            varstrCPPDFName1 = CreateNewFileIsFileExistAlready(varstrCPPDFName1);

                        // Conversions that take officeLocker_mail run one at a time, so no two of
                        // them run at once under this lock.
                        lock (officeLocker_mail)
                        {
                            // Only ConvertAttachments receives oThreadStartedEvent, so it must set
                            // that event or the untimed WaitOne below never returns; oSignalEvent
                            // is the finish signal the caller waits on with a timeout.
                            ManualResetEvent oSignalEvent = new ManualResetEvent(false);
                            ManualResetEvent oThreadStartedEvent = new ManualResetEvent(false);
                            // Ext is lower case, so ".DOCX" takes the worker thread and the
                            // timeout as ".docx" does.
                            if (Ext == ".docx" || Ext == ".doc"
                                || Ext == ".xlsx" || Ext == ".xls"
                                || Ext == ".ppt" || Ext == ".pptx" || Ext == ".accdb" || Ext == ".mdb")//Office files
                            {
                                // Office formats run on a separate thread so the caller can stop
                                // waiting and close the application if the conversion does not
                                // finish.
                                Thread thrd = new Thread(() =>
                                {
                                    ConvertAttachments(p_objParams, Ext, out ret, FInfo, objOffice, objPgStyle,
                                        name, varstrCPPDFName1, oSignalEvent, oThreadStartedEvent);
                                });
                                thrd.Start();
                                oThreadStartedEvent.WaitOne();
                                MessageClass.ObjLogger.Error("THREAD CREATED");
                                // Waits at most 1000 * 60 = 60000 ms; false means the finish
                                // signal did not come within one minute. The cleanup below runs
                                // either way.
                                bool isSignaled = oSignalEvent.WaitOne(1000 * 60);
                                MessageClass.ObjLogger.Error("isSignaled =>" + isSignaled.ToString());
                                MessageClass.ObjLogger.Error("THREAD STATUS =>" + thrd.IsAlive.ToString());
                                try
                                {
                                    // The result is used only in the log message after the
                                    // conversion.
                                    killProcessFlag = get_and_killProcessID(objOffice);
                                    // Closes the Office application that matches the extension;
                                    // the cases mirror the extensions that took the worker-thread
                                    // path.
                                    switch (Ext.ToLower())
                                    {
                                        case ".docx":
                                        case ".doc":
                                            objOffice.CloseWord();
                                            break;

                                        case ".xlsx":
                                        case ".xls":
                                            objOffice.CloseExcel();
                                            break;

                                        case ".pptx":
                                        case ".ppt":
                                            objOffice.ClosePowerPoint();
                                            break;

                                        case ".accdb":
                                        case ".mdb":
                                            objOffice.CloseAccess();
                                            break;

                                    }

                                    // Join has no timeout, so it comes after the process kill and
                                    // the Close call; if the thread still does not end, the caller
                                    // blocks here until it does.
                                    thrd.Join();
                                    MessageClass.ObjLogger.Error("THREAD ABORTED");
                                }
                                catch (Exception use)
                                {
                                    MessageClass.ObjLogger.Error("USEOFFICE ERROR=>" + use);
                                }
                            }
                            else
                            {
                                // Other types convert on this thread with no time limit; the two
                                // events are passed but not waited on here.
                                ConvertAttachments(p_objParams, Ext, out ret, FInfo, objOffice, objPgStyle,
                                        name, varstrCPPDFName1, oSignalEvent, oThreadStartedEvent);
                            }
                            try
                            {
                                // Success is judged by the target file existing, so it is merged
                                // even when ret is non-zero, which is only logged. The source is
                                // deleted only when ret is 0 and the source was not a PDF.
                                if (File.Exists(varstrCPPDFName1))
                                {
                                    if (ret > 0)
                                        MessageClass.ObjLogger.Error("ret is  (Incorrect!!)" + varstrCPPDFName1);
                                    if (Ext != "" && Ext.ToLower() != ".pdf")
                                    {
                                        if (File.Exists(name) && ret == 0)
                                        {
                                            File.Delete(name);
                                        }
                                    }
                                    lstPDFPath.Add(varstrCPPDFName1);
                                    varstrCPPDFName1 = null;
                                }
                                if (killProcessFlag)
                                {
                                    MessageClass.ObjLogger.Error("Process Killed!!! for file =>" + name + "ret is =>" + ret.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                MessageClass.ObjLogger.Error("In loop\n clearing content & adding converted files to list" + e.Message + "\n" + e.StackTrace);
                            }

                        }
                    }
                    catch (Exception ex)
                    {

                        MessageClass.ObjLogger.Error("In loop\n" + ex.Message + "\n" + ex.StackTrace);

                    }
                    finally
                    {
                        // Each attachment gets its own UseOffice instance, disposed here whether
                        // or not its conversion threw.
                        if (objOffice != null)
                        {
                            objOffice.Dispose();
                        }
                        objOffice = null;
                        objPgStyle = null;
                        FInfo = null;

                    }

                }

                var strMainDir1 = p_objParams.TempStorageFolderPath + System.IO.Path.DirectorySeparatorChar;

                // The GUID name keeps the merged file apart from the per-attachment PDFs in the
                // same folder.
                string serverFinalMergedFile = strMainDir1 +
                                               Guid.NewGuid().ToString() + MessageClass.FileExtension;

                objConvertPDF = new ConvertToPDF();

                // Merges lstPDFPath in order into serverFinalMergedFile with settings from
                // p_objParams; if it throws, the outer catch logs it and the inputs stay on disk.
                objConvertPDF.MergeWithWriterParams(lstPDFPath, serverFinalMergedFile, p_objParams);
                objConvertPDF = null;

                serverConvertedAttachmentFile = serverFinalMergedFile;

                // Every merge input is deleted, p_strPDFPath included, which leaves the merged
                // file as the only output; delete failures are ignored.
                foreach (var file in lstPDFPath)
                {
                    try
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                if (objMM != null)
                    objMM = null;
                if (objConvertPDF != null)
                    objConvertPDF = null;

            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("Methods->AppendAttach :: ", e);
                MessageClass.ObjLogger.Error("Stack Strace :: " + e.StackTrace);
            }

            if (strarrAttachPaths != null)
                strarrAttachPaths = null;

            if (lstPDFPath != null)
            {
                lstPDFPath.Clear();
                lstPDFPath = null;

            }

            if (objMM != null)
                objMM = null;

            if (strattachList != null)
                strattachList = null;

            if (objConvertPDF != null)
                objConvertPDF = null;

            return serverConvertedAttachmentFile;
        }
        /// <summary>
        /// Writes one attachment's payload to a new temp file and adds paths to p_strAttachs. A
        /// plain attachment adds its own file; an embedded item or an .eml or .msg file adds its
        /// extracted children, followed by the container. Each temp path is also recorded in
        /// p_orginator_attachments_collecs under FileName, else DisplayName, else
        /// MessageClass.Unknown_file. Any exception that reaches the outer catch is logged and not
        /// rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Attachment_processing_for_AppendAttach_forFilters(TORTEZA.SysMessagingItems.Attachment p_attachment,
                                                   ref  Dictionary<string, string> p_orginator_attachments_collecs,
                                                   string p_TempStorageFolderPath,
                                                   ref ArrayList p_strAttachs)
        {
            string methodName = "Attachment_processing_for_AppendAttach_";


            string strfilepath;
            TORTEZA.MessagingHelper.MailManipulator mailman = new TORTEZA.MessagingHelper.MailManipulator();
            TORTEZA.SysMessagingItems.Attachment attachmant = null;

            

            try
            {
                attachmant = p_attachment;

                // The extension is taken from FileName, else from DisplayName, and written back
                // onto the attachment object.
                if (string.IsNullOrEmpty(attachmant.Extension))
                {

                    if (!string.IsNullOrEmpty(attachmant.FileName))
                    {
                        attachmant.Extension = Path.GetExtension(attachmant.FileName);
                    }

                    else

                        attachmant.Extension = Path.GetExtension(attachmant.DisplayName);

                }

                // Parentheses are removed only when both appear, e.g. ".(pdf)" becomes ".pdf"; a
                // lone "(" is kept.
                if (attachmant.Extension.Contains("(") && attachmant.Extension.Contains(")"))
                {
                    attachmant.Extension = attachmant.Extension.Replace("(", "");
                    attachmant.Extension = attachmant.Extension.Replace(")", "");
                }

                // A GUID base name gives each attachment its own path; the original name survives
                // only in the dictionary.
                strfilepath = p_TempStorageFolderPath + "\\" + Guid.NewGuid().ToString() + attachmant.Extension;
                strfilepath = RemoveInvalidCharsFromFilePath(strfilepath);

                // Renames only when that path is already taken.
                if (File.Exists(strfilepath))
                {
                    strfilepath = GetNewFilePathIfFileAlreadyExists(strfilepath, true);
                }

                // Dictionary.Add throws on a key already present; the outer catch then logs it,
                // and nothing is written or added to p_strAttachs for this attachment.
                if (!string.IsNullOrEmpty(attachmant.FileName))
                    p_orginator_attachments_collecs.Add(strfilepath, attachmant.FileName);
                else if (!string.IsNullOrEmpty(attachmant.DisplayName))
                    p_orginator_attachments_collecs.Add(strfilepath, attachmant.DisplayName);
                else
                    p_orginator_attachments_collecs.Add(strfilepath, MessageClass.Unknown_file);

                // Embedded items and mail files are written out and then expanded; all other
                // attachments take the else branch.
                if (attachmant.IsEmbeded || attachmant.Extension.ToLower() == ".eml" ||
                    attachmant.Extension.ToLower() == ".msg")
                {
                    byte[] bytAttch = GetAttachmentBytes(attachmant, p_TempStorageFolderPath);

                    // The stream opens before the null check, so a null payload still leaves a
                    // zero-length file, which is then read below as the container.
                    FileStream fs = new FileStream(strfilepath, FileMode.Create, FileAccess.Write, FileShare.None);

                    if (bytAttch != null)
                    {
                        try
                        {
                            if (fs != null)
                            {
                                fs.Write(bytAttch, 0, bytAttch.Length);
                                fs.Close();
                            }

                        }
                        catch (Exception)
                        {
                            // Closes the stream and rethrows, so the outer catch logs the failure
                            // and no paths are added.
                            fs.Close();
                            throw;
                        }
                        fs = null;
                    }
                    else
                    {
                        try
                        {
                            if (fs != null)
                                fs.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                        fs = null;
                    }
                    // A value of 1 makes the callee append the container file itself to
                    // p_strAttachs after its children. The container is therefore converted last,
                    // after its attachments.
                    // A mail file (.eml) is read by GetEmlAttachments; embed_content_loading reads
                    // only message files (.msg).
                    if (attachmant.Extension.ToLower() == ".msg")
                        embed_content_loading(strfilepath, null, p_TempStorageFolderPath, null, ref p_strAttachs, 1);
                    else
                    {
                        // The .eml container is added after its children, the same order the .msg
                        // path gets from the value 1.
                        GetEmlAttachments(strfilepath, null, p_TempStorageFolderPath, true, ref p_strAttachs);
                        p_strAttachs.Add(strfilepath);
                    }
                }
                else
                {
                    // Appends the extension when no '.' appears anywhere in the full path.
                    if (strfilepath.LastIndexOf('.') == -1)
                        strfilepath += attachmant.Extension;

                    if (attachmant.IsEmbeded)
                    {
                        if (string.IsNullOrEmpty(attachmant.Extension))
                        {
                            strfilepath += ".eml";
                        }

                    }
                    // A read or write failure is logged here, and the path is still added below,
                    // whether its file is empty or was never created.
                    try
                    {
                        byte[] bytAttch = GetAttachmentBytes(attachmant, p_TempStorageFolderPath);

                        FileStream fs = new FileStream(strfilepath, FileMode.Create, FileAccess.Write, FileShare.None);

                        if (bytAttch != null)
                        {
                            fs.Write(bytAttch, 0, bytAttch.Length);
                            fs.Close();
                            fs = null;
                        }
                        else
                        {
                            fs.Close();
                            fs = null;
                        }
                    }
                    catch (Exception e)
                    {
                        MessageClass.ObjLogger.Error("Methods->" + methodName + " :: ", e);
                    }

                    if (!string.IsNullOrEmpty(strfilepath))
                    {
                        p_strAttachs.Add(strfilepath);
                    }

                }
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("Methods->" + methodName + " :: ", e);
            }
        }
        /// <summary>
        /// Loads a message file with Aspose.Email MapiMessage, saves each attachment under its own
        /// file name in p_temp_path and adds each saved path to p_strAttachs. A saved .msg
        /// attachment is expanded recursively and an .eml one through GetEmlAttachments, in both
        /// cases after its own path is added, so nested containers come before their children. With
        /// is_Recursive 1 the top container is appended last, after all its children. A load
        /// failure in FromFile is outside the try and reaches the caller; a failure inside the loop
        /// is logged and stops the remaining attachments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void embed_content_loading(string p_embed_file, string p_folder_path, string p_temp_path,
                                          TORTEZA.MailExaminerCommon.AttachFilterOptions p_attach_filter,
                                          ref ArrayList p_strAttachs, int is_Recursive = 0)
        {
            string methodName = "embed_content_loading";
            Aspose.Email.Mapi.MapiMessage mm = Aspose.Email.Mapi.MapiMessage.FromFile(p_embed_file);
            try
            {
                if (mm.Attachments != null)
                {
                    if (mm.Attachments.Count > 0)
                    {
                        for (int item = 0; item < mm.Attachments.Count; item++)
                        {
                            // Only the attachment's bare file name is kept, joined to p_temp_path.
                            var attname = (p_temp_path + "\\" + GetAttachmentFileNameOnly(mm.Attachments[item].FileName));

                            // Renamed when the path already exists; invalid characters are removed
                            // after this check.
                            if (File.Exists(attname))
                            {
                                attname = GetNewFilePathIfFileAlreadyExists(attname, false);
                            }

                            attname = RemoveInvalidCharsFromFilePath(attname);

                            mm.Attachments[item].Save(attname);
                            p_strAttachs.Add(attname);
                            string ext = Path.GetExtension(attname);
                            // The comparison is case-sensitive, so ".MSG" or ".EML" files are
                            // listed but not expanded.
                            if (ext == ".msg")
                            {

                                // Recursion passes 0, so the nested container, already added
                                // above, is not appended a second time.
                                embed_content_loading(attname, null, p_temp_path, null, ref p_strAttachs, 0);
                            }
                            else if (ext == ".eml")
                            {
                                GetEmlAttachments(attname, null, p_temp_path, true, ref p_strAttachs);
                            }

                        }
                    }
                }

            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("Methods->" + methodName + " :: ", e);

            }
            // Disposed after the loop whether or not the loop threw.
            if (mm != null)
            {
                mm.Dispose();
                mm = null;
            }
            if (is_Recursive == 1)
            {
                p_strAttachs.Add(p_embed_file);
            }

        }
        /// <summary>
        /// Keeps the text after the last '\\', '/' or ':', e.g. "C:/mail/a.pdf" gives "a.pdf". A
        /// result of "." or ".." (after trimming) becomes empty, null or empty input is returned as
        /// is, and any other result is returned untrimmed.
        /// </summary>
        private static string GetAttachmentFileNameOnly(string p_fileName)
        {
            if (string.IsNullOrEmpty(p_fileName))
                return p_fileName;
            int idx = p_fileName.LastIndexOfAny(new[] { '\\', '/', ':' });
            string fileName = idx >= 0 ? p_fileName.Substring(idx + 1) : p_fileName;
            if (fileName.Trim() == "." || fileName.Trim() == "..")
                return string.Empty;
            return fileName;
        }
        /// <summary>
        /// Casts the item to the type named by m_objIPMClassType and returns its Subject. A known
        /// type with a null or empty subject gives an empty string and an unknown type gives
        /// "No_Subject". An exception, such as a null item or a failed cast, returns the subject
        /// read so far, which is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getSubjectFromGenericItem(TORTEZA.SysMessagingItems.GenericMessageItem p_objGenericMsgItem)
        {
            string subject = string.Empty;
            try
            {
                switch (p_objGenericMsgItem.m_objIPMClassType)
                {
                    case TORTEZA.SysMessagingItems.IPMClassType.Mail:
                        TORTEZA.SysMessagingItems.Mail tmpMail = (TORTEZA.SysMessagingItems.Mail)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpMail.Subject))
                            subject = tmpMail.Subject;

                        tmpMail = null;
                        break;

                    case TORTEZA.SysMessagingItems.IPMClassType.Contact:
                        TORTEZA.SysMessagingItems.ContactItem tmpContactItem = (TORTEZA.SysMessagingItems.ContactItem)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpContactItem.Subject))
                            subject = tmpContactItem.Subject;

                        tmpContactItem = null;
                        break;

                    case TORTEZA.SysMessagingItems.IPMClassType.Appointment:
                        TORTEZA.SysMessagingItems.AppointmentItem tmpAppointmentItem = (TORTEZA.SysMessagingItems.AppointmentItem)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpAppointmentItem.Subject))
                            subject = tmpAppointmentItem.Subject;

                        tmpAppointmentItem = null;

                        break;


                    case TORTEZA.SysMessagingItems.IPMClassType.Task:
                        TORTEZA.SysMessagingItems.TaskItem tmpTaskItem = (TORTEZA.SysMessagingItems.TaskItem)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpTaskItem.Subject))
                            subject = tmpTaskItem.Subject;

                        tmpTaskItem = null;
                        break;


                    case TORTEZA.SysMessagingItems.IPMClassType.Journal:
                        TORTEZA.SysMessagingItems.JournalItem tmpJournalItem = (TORTEZA.SysMessagingItems.JournalItem)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpJournalItem.Subject))
                            subject = tmpJournalItem.Subject;

                        tmpJournalItem = null;
                        break;


                    case TORTEZA.SysMessagingItems.IPMClassType.DistList:
                        TORTEZA.SysMessagingItems.DistListItem tmpDistListItem = (TORTEZA.SysMessagingItems.DistListItem)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpDistListItem.Subject))
                            subject = tmpDistListItem.Subject;

                        tmpDistListItem = null;
                        break;


                    case TORTEZA.SysMessagingItems.IPMClassType.Note:
                        TORTEZA.SysMessagingItems.NoteItem tmpNoteItem = (TORTEZA.SysMessagingItems.NoteItem)p_objGenericMsgItem;
                        if (!string.IsNullOrEmpty(tmpNoteItem.Subject))
                            subject = tmpNoteItem.Subject;

                        tmpNoteItem = null;
                        break;

                    default:
                        subject = "No_Subject";
                        break;
                }

                return subject;
            }
            catch (Exception e)
            {
                return subject;
            }
        }


        #endregion
    }
}
