/*
 * Turns a mail item and its attachments into one PDF. AppendAttach_mail starts a list with the
 * body PDF, adds a PDF for each attachment it can convert, merges the list into a new GUID-named
 * PDF in the temp folder, and then calls AttachUnappendableItemToPdf to embed every attachment
 * file still on disk. Mail files go through HTML and the PDF engine that pDFWriteMode selects.
 * Office and Access files are converted under officeLocker_mail, some of them on a worker thread
 * with a 60-second wait. After each attachment, get_and_killProcessID, KillProcessById and
 * KillProcessAndChildren end the processes listed in the UseOffice instance's ProcessesID,
 * children before parents.
 */
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using iTextSharp.text.pdf;
using SautinSoft;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PDFWriter
{
    partial class Methods
    {
        #region appendHTMLAttachments_NextGen

        /// <summary>
        /// Returns the path of the merged and stamped PDF. The body PDF and every intermediate PDF
        /// are deleted along the way, so the caller must use the returned file and not
        /// p_strPDFPath. Any exception that reaches the outer catch is only logged, and the method
        /// then returns an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Description     : To Append One Or Multiple Attachments into PDF file.
        /// </summary>
        /// <param name="p_blIsEmbeded">For UseEmbeded Files</param>
        private string AppendAttach_mail(bool p_blIsEmbeded, string p_strPDFPath, CreateParams p_objParams)
        {
            // Set only on the line after AttachUnappendableItemToPdf returns, so a failure at any
            // earlier point leaves it as string.Empty.
            string strFinalPdfPath = string.Empty;
            string f_strFolderPath = null;
            string[] arrAttachments = null;
            ArrayList f_colBadAttachement = null;
            // The body PDF goes in first and converted attachments follow in loop order. After the
            // merge, this same list is the set of files that get deleted.
            List<string> lstPDF = new List<string>();
            string strEml = null;
            ConvertToPDF winMerge = null;
            MailManipulator objMailManipulator = new MailManipulator();
            Mail objMail = null;
            ArrayList Attachments = new ArrayList();
            // The ProcessAttachments field is replaced with a new empty list on every call, so
            // entries from an earlier call do not carry over.
            ProcessAttachments = new List<string>();
            // Maps attachment paths to the text that AttachUnappendableItemToPdf passes on as
            // set_bookmark. It is filled by Attachment_processing_for_AppendAttach_ and read with
            // TryGetValue.
            Dictionary<string, string> orginator_attachments_collecs = new Dictionary<string, string>();
            try
            {
                if (!string.IsNullOrEmpty(p_strPDFPath))
                    lstPDF.Add(p_strPDFPath);


                if (p_objParams.objGenericMsgItem != null)
                {
                    try
                    {
                        // The cast throws when the item is not a Mail. The empty catch below
                        // swallows that, leaves strEml null, and processing goes on.
                        objMail = (Mail)p_objParams.objGenericMsgItem;

                        if (!string.IsNullOrEmpty(objMail.Subject))
                            strEml = objMail.Subject;
                        else
                            strEml = "No Subject";
                    }
                    catch (Exception)
                    {
                    }
                }
                string strOutputPDF = System.IO.Path.GetFileNameWithoutExtension(p_strPDFPath);

                // The trailing separator lets a file name be appended directly when the converted
                // PDF paths are built below.
                f_strFolderPath = p_objParams.TempStorageFolderPath + Path.DirectorySeparatorChar;
                {
                    // When the item or its Attachments is null, Attachments stays the empty
                    // ArrayList created above. The loop then does nothing, and only the body PDF
                    // is merged.
                    if (p_objParams.objGenericMsgItem != null && p_objParams.objGenericMsgItem.Attachments != null)
                    {
                        Attachments = Attachment_processing_for_AppendAttach_(p_objParams, orginator_attachments_collecs);
                    }

                    // foreach casts each ArrayList entry to string. A non-string entry throws
                    // InvalidCastException, which the outer catch takes, so the whole run ends
                    // with an empty result.
                    foreach (string name in Attachments)
                    {
                        // ret stays 1 unless ConvertAttachments sets it through its out parameter.
                        // The cleanup after conversion deletes the source file only when ret is 0.
                        int ret = 1;//0->for succesfull conversion
                        //--->for original embedded ,attached office(do,excel,ppt file) that get converted correctly to the corresponding new pdf file...

                        bool isForcefulTimeout = false;
                        bool isCombinedFileConverted = false;
                        FileInfo f_FInfo = null;
                        UseOffice f_objOffice = null;
                        UseOffice.CPageStyle f_objPgStyle = null;
                        string f_strExt = null;

                        // Skips the body PDF itself and any file whose base name ends in
                        // "_MIME_View" in any case, so neither is converted or added to the merge
                        // list here.
                        if (name.Equals(p_strPDFPath) || System.IO.Path.GetFileNameWithoutExtension(name).EndsWith("_MIME_View", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            try
                            {
                                /*Create UseOffice Object*/
                                f_objOffice = new UseOffice();
                                f_objPgStyle = new UseOffice.CPageStyle();
                                f_objOffice.Serial = MessageClass.UseOffice_RegKey;
                                SetPgStyleAndPaperOrintation(p_objParams, ref f_objPgStyle);

                                if (!string.IsNullOrEmpty(name) && File.Exists(name))
                                    f_FInfo = new FileInfo(name);

                                String intOutputFileName = System.IO.Path.GetFileNameWithoutExtension(name);
                                // The name is truncated before invalid characters are removed, so
                                // the final name can be shorter than 100. A 130-character base
                                // name keeps its first 100 characters and then loses any invalid
                                // ones.
                                if (intOutputFileName.Length > 100)
                                    intOutputFileName = intOutputFileName.Substring(0, 100); // - Inc.29-08-2011
                                intOutputFileName = RemoveInvalidCharsFromFileName(intOutputFileName);
                                // Lower-casing here lets every later comparison use lower-case
                                // literals such as ".docx" and ".pdf".
                                f_strExt = System.IO.Path.GetExtension(name).ToLower();
                                //for incorrect EML/MSG FILE.....
                                if (f_strExt.EndsWith(".eml", StringComparison.OrdinalIgnoreCase)
                                    || f_strExt.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                                {
                                    string strHtmlText = null;
                                    string mailout = null;
                                    // A mail attachment is rendered to HTML and then converted
                                    // with the engine that pDFWriteMode selects; any other mode
                                    // adds nothing. The source is then deleted and errors are
                                    // ignored. Because .eml and .msg are not in the Office list
                                    // below, they also go on to ConvertAttachments with the same
                                    // name.
                                    if (_GenerateHtmlForEmail(out strHtmlText, name, p_objParams, p_objParams.TempStorageFolderPath, true))
                                    {
                                        switch (pDFWriteMode)
                                        {
                                            case PDFWriteMode.PDFWriteWithAspose:
                                                if (HTMLToPDFromHtmlString_FromAspose(strHtmlText, p_objParams, out mailout))
                                                {
                                                }
                                                lstPDF.Add(mailout);
                                                break;
                                            case PDFWriteMode.PDFWriteWithNReco:
                                                // In this mode the PDF is added only when the
                                                // conversion reports success.
                                                if (HTMLToPDFromHtmlString(strHtmlText, p_objParams, out mailout))
                                                    lstPDF.Add(mailout);
                                                break;
                                        }
                                        try
                                        {
                                            File.Delete(name);
                                        }
                                        catch { }
                                    }
                                }

                                // The converted PDF takes the attachment's cleaned base name
                                // inside the temp folder. A PDF attachment is its own output; for
                                // any other, a path taken already (same base name) gives a
                                // numbered one, so no conversion overwrites another file.
                                string f_strConvertedPdfName = f_strFolderPath + intOutputFileName + MessageClass.FileExtension;
                                if (f_strExt != ".pdf" && File.Exists(f_strConvertedPdfName))
                                    f_strConvertedPdfName = CreateNewFileIsFileExistAlready(f_strConvertedPdfName);
                                // Every conversion step for one attachment, including the wait on
                                // the worker thread, runs inside this lock. Callers sharing
                                // officeLocker_mail therefore convert one attachment at a time,
                                // and a stalled worker holds the lock for up to the 60-second
                                // wait.
                                lock (officeLocker_mail)
                                {
                                    // Both events are new for each attachment. The worker sets
                                    // oThreadStartedEvent once it runs and oSignalEvent when it
                                    // finishes. Both are also handed to ConvertAttachments.
                                    ManualResetEvent oSignalEvent = new ManualResetEvent(false);
                                    ManualResetEvent oThreadStartedEvent = new ManualResetEvent(false);
                                    // Word, Excel, PowerPoint, RTF and Access extensions take this
                                    // branch. Every other extension, including .pdf, .eml and
                                    // .msg, goes to ConvertAttachments.
                                    if (f_strExt == ".rtf" || f_strExt == ".docx" || f_strExt == ".doc" || f_strExt == ".xlsx" || f_strExt == ".xls" ||
                                     f_strExt == ".ppt" || f_strExt == ".pptx" || f_strExt == ".accdb" || f_strExt == ".mdb")
                                    {
                                        // Word, Excel and PowerPoint files convert directly on
                                        // this thread, and so does .rtf in Aspose mode. The enum
                                        // name is compared as a string, which matches only
                                        // PDFWriteWithAspose. .rtf in other modes, .accdb and .mdb
                                        // go to the worker thread instead.
                                        if ((pDFWriteMode.ToString() == "PDFWriteWithAspose" && f_strExt == ".rtf") || f_strExt == ".docx" || f_strExt == ".doc" ||
                                            f_strExt == ".xlsx" || f_strExt == ".xls" || f_strExt == ".ppt" || f_strExt == ".pptx")
                                        {
                                            switch (f_strExt)
                                            {//order by desc count of use
                                                case ".rtf":
                                                case ".docx":
                                                case ".doc":
                                                    isCombinedFileConverted = ConvertDocToPDF(name, f_strConvertedPdfName, p_objParams);
                                                    break;
                                                case ".xlsx":
                                                case ".xls":
                                                    isCombinedFileConverted = ConvertXlsxToPDF(name, f_strConvertedPdfName, p_objParams);
                                                    break;
                                                case ".ppt":
                                                case ".pptx":
                                                    isCombinedFileConverted = ConvertpptxToPDF(name, f_strConvertedPdfName, p_objParams);
                                                    break;
                                            }
                                            // The source is deleted only after a reported success.
                                            // A failed conversion leaves the original on disk, and
                                            // AttachUnappendableItemToPdf then embeds it into the
                                            // final PDF.
                                            if (isCombinedFileConverted)
                                            {
                                                if (File.Exists(name))
                                                {
                                                    File.Delete(name);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            {
                                                // The worker sets the started event first, so the
                                                // caller's untimed wait on it returns promptly. It
                                                // signals completion only when the source file
                                                // exists. For a missing file it returns without
                                                // signalling, and the caller waits the full 60
                                                // seconds.
                                                Thread t = new Thread(delegate ()
                                                {
                                                    oThreadStartedEvent.Set();
                                                    UseOffice objOfficeFC = new UseOffice();
                                                    objOfficeFC.Serial = MessageClass.UseOffice_RegKey;

                                                    if (File.Exists(name))
                                                    {
                                                        // Only PDFWriteWithAspose has a case here. In any
                                                        // other mode the worker goes straight to the final
                                                        // log and the completion signal.
                                                        switch (pDFWriteMode)
                                                        {
                                                            /*Cell Cut*/
                                                            case PDFWriteMode.PDFWriteWithAspose:
                                                                {
                                                                    switch (f_strExt)
                                                                    {
                                                                        case ".xls":
                                                                        case ".xlsx":
                                                                            if (ret == 0)
                                                                            {
                                                                                ConvertXlsxToPDF(name, f_strConvertedPdfName, p_objParams);
                                                                                if (File.Exists(f_strConvertedPdfName))
                                                                                {
                                                                                    //for custom paper orientation
                                                                                    setPDFPaperOrintation(p_objParams, ref f_strConvertedPdfName);

                                                                                    // Success messages in this method are written at the
                                                                                    // Error log level.
                                                                                    MessageClass.ObjLogger.Error("[END]->Aspose Converted for exe =>" + name);
                                                                                    oSignalEvent.Set();
                                                                                    return;
                                                                                }
                                                                            }
                                                                            break;
                                                                        case ".rtf":
                                                                        case ".docx":
                                                                        case ".doc":
                                                                            if (ret == 0)
                                                                            {
                                                                                if (ConvertDocToPDF(name, f_strConvertedPdfName, p_objParams))
                                                                                {
                                                                                    //for custom paper orientation
                                                                                    setPDFPaperOrintation(p_objParams, ref f_strConvertedPdfName);

                                                                                    MessageClass.ObjLogger.Error("[END]->Aspose Converted for exe =>" + name);
                                                                                    oSignalEvent.Set();
                                                                                    return;
                                                                                }
                                                                            }
                                                                            break;
                                                                        case ".ppt":
                                                                        case ".pptx":
                                                                            if (ret == 0)
                                                                            {
                                                                                ConvertpptxToPDF(name, f_strConvertedPdfName, p_objParams);
                                                                                if (File.Exists(f_strConvertedPdfName))
                                                                                {
                                                                                    //for custom paper orientation
                                                                                    setPDFPaperOrintation(p_objParams, ref f_strConvertedPdfName);

                                                                                    MessageClass.ObjLogger.Error("[END]->Aspose Converted for exe =>" + name);
                                                                                    oSignalEvent.Set();
                                                                                    return;
                                                                                }
                                                                            }
                                                                            break;
                                                                    }
                                                                }
                                                                break;
                                                        }

                                                        // Reached after any case that did not return, so a
                                                        // worker whose source file exists always sets the
                                                        // completion signal before it ends.
                                                        MessageClass.ObjLogger.Error("[END]->Default Converted for file =>" + name);
                                                        oSignalEvent.Set();
                                                        return;
                                                    }
                                                });
                                                t.Start();
                                                // Waits with no timeout for the worker to start,
                                                // then up to 60000 ms for it to finish. isSignaled
                                                // is false when the worker timed out or found no
                                                // source file.
                                                oThreadStartedEvent.WaitOne();
                                                MessageClass.ObjLogger.Error("THREAD CREATED");
                                                bool isSignaled = oSignalEvent.WaitOne(60000);
                                                MessageClass.ObjLogger.Error("isSignaled =>" + isSignaled.ToString());
                                                MessageClass.ObjLogger.Error("THREAD STATUS =>" + t.IsAlive.ToString());

                                                try
                                                {
                                                    // Runs whether or not the worker finished. It kills
                                                    // the processes recorded in the loop's f_objOffice,
                                                    // not in the worker's own objOfficeFC, then closes
                                                    // the matching Office application by extension.
                                                    // isForcefulTimeout reflects only the last listed
                                                    // process.
                                                    isForcefulTimeout = get_and_killProcessID(f_objOffice);
                                                    {
                                                        // The extension is already lower case; the checks above
                                                        // compare it the same way.
                                                        string f_strextlower = f_strExt.ToLower();
                                                        switch (f_strextlower)
                                                        {
                                                            case ".docx":
                                                            case ".doc":
                                                            case ".rtf":
                                                                f_objOffice.CloseWord();
                                                                break;
                                                            case ".xls":
                                                            case ".xlsx":
                                                                f_objOffice.CloseExcel();
                                                                break;
                                                            case ".ppt":
                                                            case ".pptx":
                                                                f_objOffice.ClosePowerPoint();
                                                                break;
                                                            case ".accdb":
                                                            case ".mdb":
                                                                f_objOffice.CloseAccess();
                                                                break;
                                                        }
                                                    }
                                                    // Join has no timeout, so a worker that is still
                                                    // running holds this thread, and the lock, until it
                                                    // ends.
                                                    t.Join();
                                                    MessageClass.ObjLogger.Error("THREAD ABORTED");
                                                }
                                                catch (Exception ex)
                                                {
                                                    MessageClass.ObjLogger.Error("USEOFFICE ERROR=>" + ex?.ToString());
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // This is the only call that assigns ret. On every other
                                        // path ret stays 1.
                                        ConvertAttachments(p_objParams, f_strExt, out ret, f_FInfo, f_objOffice, f_objPgStyle, name, f_strConvertedPdfName, oSignalEvent, oThreadStartedEvent);
                                    }
                                    try
                                    {
                                        // A converted PDF joins the merge only when its file
                                        // exists, so a failed conversion simply drops out. A PDF
                                        // attachment is never deleted here, because its converted
                                        // name can be its own path.
                                        if (File.Exists(f_strConvertedPdfName))
                                        {
                                            // A positive ret only adds a log line. The file is
                                            // still added to the merge list.
                                            if (ret > 0)
                                                MessageClass.ObjLogger.Error("ret is  (Incorrect!!)" + f_strConvertedPdfName);
                                            if (f_strExt != "" && f_strExt.ToLower() != ".pdf")
                                            {
                                                if (File.Exists(name) && ret == 0)
                                                {
                                                    File.Delete(name);
                                                }
                                            }

                                            lstPDF.Add(f_strConvertedPdfName);
                                            f_strConvertedPdfName = null;
                                        }

                                        if (isForcefulTimeout)
                                        {
                                            MessageClass.ObjLogger.Error("Process Killed!!! for file =>" + name + "ret is =>" + ret.ToString());
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageClass.ObjLogger.Error("In loop\n clearing content & adding converted files to list" + ex.Message + "\n" + ex.StackTrace);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageClass.ObjLogger.Error("In loop\n" + ex.Message + "\n" + ex.StackTrace);
                            }
                            // Runs for every attachment that was not skipped, even after an
                            // exception in the body, because the catch above does not rethrow.
                            if (f_objOffice != null)
                            {
                                f_objOffice.Dispose();
                            }
                            f_objOffice = null;
                            f_objPgStyle = null;
                            f_FInfo = null;
                        }
                    }
                    // A fresh GUID name keeps the merged file apart from the converted attachment
                    // names in the same folder.
                    string f_strOutputPdfPath = p_objParams.TempStorageFolderPath + Path.DirectorySeparatorChar + Guid.NewGuid() + MessageClass.FileExtension;
                    winMerge = new ConvertToPDF();
                    winMerge.MergeWithWriterParams(lstPDF, f_strOutputPdfPath, p_objParams);
                    winMerge = null;
                    // Receives the full attachment list. Only entries still on disk are embedded:
                    // sources that were not converted, or whose deletion was skipped.
                    f_strOutputPdfPath = AttachUnappendableItemToPdf(Attachments, p_objParams, f_strOutputPdfPath, orginator_attachments_collecs);
                    strFinalPdfPath = f_strOutputPdfPath;
                    // Deletes every file that went into the merge, the body PDF passed in
                    // included. The returned file is not in this list, so it survives, and delete
                    // errors are ignored.
                    foreach (string count in lstPDF)
                    {
                        try
                        {
                            if (File.Exists(count))
                            {
                                File.Delete(count);
                            }
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
                if (objMailManipulator != null)
                    objMailManipulator = null;
                if (winMerge != null)
                    winMerge = null;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AppendAttach :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }

            if (orginator_attachments_collecs != null)
            {
                orginator_attachments_collecs = null;
            }
            if (Attachments != null)
                Attachments = null;
            if (arrAttachments != null)
                arrAttachments = null;
            if (lstPDF != null)
            {
                lstPDF.Clear();
                lstPDF = null;
            }
            if (objMailManipulator != null)
                objMailManipulator = null;
            if (f_colBadAttachement != null)
                f_colBadAttachement = null;
            if (winMerge != null)
                winMerge = null;
            return (strFinalPdfPath);
        }
        #region Methods->AppendAttach_mail :: AttachUnappendableItemToPdf
        /// <summary>
        /// Embeds each existing attachment file into the PDF at f_strPdfPath and writes the result
        /// to a new GUID-named file. The stamper is opened only when the first existing file is
        /// met. With no existing attachment no output is created and the input path is returned
        /// unchanged. Otherwise the return is the path that the last attachFilesonPDFPin call gave
        /// back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AttachUnappendableItemToPdf(ArrayList f_strAttachs, CreateParams p_objParam, string f_strPdfPath, Dictionary<string, string> orginator_attachments_collecs)
        {
            FileStream fsPdf = null;
            Random rd = new Random();
            // A new GUID name on every call gives each run its own output file in the temp folder.
            string strpdfFile = p_objParam.TempStorageFolderPath + "\\" + Guid.NewGuid().ToString() + ".pdf";
            iTextSharp.text.pdf.PdfStamper pdfStamper = null;
            FileInfo fInfo = null;
            iTextSharp.text.pdf.PdfReader pdfReader = null;
            bool isInitialized = false;

            try
            {
                if (f_strAttachs != null && f_strAttachs.Count > 0)
                {
                    {
                        {
                            for (int i = 0; i < f_strAttachs.Count; i++)
                            {
                                string set_bookmark = string.Empty;
                                string f_strnAme = (String)f_strAttachs[i];
                                if (!string.IsNullOrEmpty(f_strnAme) && File.Exists(f_strnAme))
                                {
                                    if (!isInitialized)
                                    {
                                        // FileShare.ReadWrite lets other handles open the output
                                        // file while the stamper writes it.
                                        fsPdf = new FileStream(strpdfFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                                        pdfReader = new PdfReader(f_strPdfPath);
                                        pdfStamper = new PdfStamper(pdfReader, fsPdf);
                                        isInitialized = true;
                                    }
                                    // When the path is not a key, TryGetValue sets set_bookmark to
                                    // null, and that null is what attachFilesonPDFPin receives.
                                    orginator_attachments_collecs.TryGetValue(f_strnAme, out set_bookmark);
                                    string strExt = Path.GetExtension(f_strnAme);
                                    // Every listed extension and the default take the same call,
                                    // so each existing file is handled alike whatever its type.
                                    switch (strExt.ToLower())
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
                                        case ".eml":
                                        case ".msg":
                                        case ".jpg":
                                        case ".jpeg":
                                        case ".gif":
                                        case ".png":
                                        case ".bmp":
                                        case ".tif":
                                        case ".tiff":
                                        case ".dib":
                                            f_strPdfPath = attachFilesonPDFPin(strpdfFile, pdfStamper, f_strnAme, set_bookmark);
                                            break;
                                        default:
                                            f_strPdfPath = attachFilesonPDFPin(strpdfFile, pdfStamper, f_strnAme, set_bookmark);
                                            break;
                                    }
                                    fInfo = null;
                                }
                            }
                            if (pdfStamper != null)
                            {
                                // FormFlattening is set before Close because the stamper writes
                                // its output on Close. The reader is closed afterwards because the
                                // stamper reads from it while writing.
                                pdfStamper.FormFlattening = true;
                                pdfStamper.Close();
                                pdfReader.Close();
                                pdfReader.Dispose();
                            }
                            pdfStamper = null;
                            pdfReader = null;
                            if (fsPdf != null)
                            {
                                fsPdf.Close();
                                fsPdf.Dispose();
                            }
                            fsPdf = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AttachUnappendableItemToPdf :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                if (p_objParam.objGenericMsgItem != null)
                {
                    GenericMessageItem gMsg = null;
                    Mail objMail = null;
                    AppointmentItem objAppoinment = null;
                    gMsg = p_objParam.objGenericMsgItem;
                    // Only appointments and mail log their subject and folder path. The other item
                    // types add nothing beyond the error already logged.
                    switch (gMsg.m_objIPMClassType)
                    {
                        case IPMClassType.Appointment:
                            objAppoinment = (AppointmentItem)gMsg;
                            MessageClass.ObjLogger.Error("APPOINTMENT => " + objAppoinment.Subject + " FOLDER PATH => " + objAppoinment.FolderPath);
                            break;
                        case IPMClassType.Contact:
                            break;
                        case IPMClassType.Journal:
                            break;
                        case IPMClassType.Note:
                            break;
                        case IPMClassType.Permission:
                            break;
                        case IPMClassType.Post:
                            break;
                        case IPMClassType.Mail:
                            objMail = (Mail)gMsg;
                            MessageClass.ObjLogger.Error("MAIL=> " + objMail.Subject + " FOLDER PATH => " + objMail.FolderPath);
                            break;
                        case IPMClassType.Report:
                            break;
                        case IPMClassType.Rss:
                            break;
                        case IPMClassType.Rule:
                            break;
                    }
                }
            }
            if (f_strAttachs != null)
                f_strAttachs = null;
            // After an exception this is the path from the last successful attachFilesonPDFPin
            // call, or the input path if none ran.
            return f_strPdfPath;
        }
        #endregion
        /// <summary>
        /// Kills each PID listed in ProcessesID and returns only the last kill's result. For PIDs
        /// [10, 20], where 10 is running and 20 is gone, the return is false. A null instance or
        /// list returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool get_and_killProcessID(UseOffice f_objOffice)
        {
            bool isKilled = false;
            int PID = 0;
            try
            {
                if (f_objOffice != null)
                {
                    if (f_objOffice.ProcessesID != null)
                    {
                        MessageClass.ObjLogger.Error("LIST OF PID TO KILL");
                        foreach (int count in f_objOffice.ProcessesID)
                        {
                            MessageClass.ObjLogger.Error("PID=>" + count.ToString());
                            PID = count;
                            isKilled = KillProcessById(PID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->getProcessID :: ", ex);
            }
            return isKilled;
        }


        /// <summary>
        /// Returns true when the process was found still running, whatever KillProcessAndChildren
        /// reports. For an unknown PID, GetProcessById throws, the inner catch logs it, objProc
        /// stays null and false is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool KillProcessById(int pid)
        {
            bool bCloseProcess = false;
            Process objProc = null;
            try
            {
                try
                {
                    objProc = Process.GetProcessById(pid);
                }
                catch (Exception)
                {
                    MessageClass.ObjLogger.Error("Process ID not found");
                }

                if (objProc != null && !objProc.HasExited)
                {
                    bool bProcessKilled = KillProcessAndChildren(pid);
                    if (bProcessKilled)
                    {
                        MessageClass.ObjLogger.Error("Process Killed " + pid.ToString());
                        MessageClass.ObjLogger.Error("###############################");
                    }
                    bCloseProcess = true;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->KillProcessById :: ", ex);
            }
            objProc = null;
            return bCloseProcess;
        }

        /// <summary>
        /// Queries WMI for processes whose ParentProcessID is pid and recurses into each before
        /// killing pid itself. For a tree 100→200→300, 300 dies first, then 200, then 100. The
        /// children's results are ignored. The WMI query is outside any try, so its exceptions
        /// reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool KillProcessAndChildren(int pid)
        {
            bool isKilled = false;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                  "Select * From Win32_Process Where ParentProcessID=" + pid);
            ManagementObjectCollection moc = searcher.Get();
            foreach (ManagementObject mo in moc)
            {
                KillProcessAndChildren(Convert.ToInt32(mo["ProcessID"]));
            }
            // Only ArgumentException is caught, meaning pid is no longer running, and it yields
            // false. Other exceptions from Kill propagate to KillProcessById, which logs them.
            try
            {
                Process proc = Process.GetProcessById(pid);
                proc.Kill();
                try
                {
                    // If the first Kill already ended the process, this lookup throws, the outer
                    // catch logs "Process Not Exist", and isKilled is still set to true.
                    Process checkProc = Process.GetProcessById(pid);
                    // Calls Kill again with no delay for as long as the process reports it has not
                    // exited. Failures inside the loop are logged, and the loop continues.
                    while (!checkProc.HasExited)
                    {
                        try
                        {

                            Process procs = Process.GetProcessById(pid);
                            procs.Kill();
                            procs = null;
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Process Not Killed :" + ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageClass.ObjLogger.Error("Process Not Exist : pid " + pid.ToString() + ex);
                }
                proc = null;
                isKilled = true;
            }
            catch (ArgumentException)
            {

            }
            return isKilled;
        }
        #endregion

    }
}
