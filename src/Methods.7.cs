using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Collections;
using TORTEZA;
using System.Diagnostics;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using System.IO;
using TORTEZA.Writer;
using System.Net.Mime;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.CompilerServices;
using BC = System.Runtime.CompilerServices;
using NReco.PdfGenerator;

namespace PDFWriter
{
    partial class Methods
    {
        #region Append Attachments

        /// <summary>
        /// Returns true only when every path in the list exists on disk. An empty list yields true
        /// because the loop never runs, and the first missing file returns false at once without
        /// checking the rest. Any exception, such as one from a null list, is logged and turns the
        /// result into false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IsAttachmentsExist(List<string> f_lstAttach)
        {
            bool blnRes = true;
            try
            {
                foreach (string strFile in f_lstAttach)
                {
                    blnRes = File.Exists(strFile);
                    if (!blnRes)
                    {
                        blnRes = false;
                        return blnRes;
                    }
                }
            }
            catch (Exception p_objException)
            {
                blnRes = false;
                MessageClass.ObjLogger.Error("Methods->IsAttachmentsExist :: ", p_objException);
                MessageClass.ObjLogger.Error("Stack Strace :: " + p_objException.StackTrace);
            }
            return blnRes;
        }

        /// <summary>
        /// Copies each attachment of the item into DestinationFolderPath under its own file name,
        /// prefixed with the destination base name and an ATT counter. Nothing is written when the
        /// item is null or has no attachments. An exception is logged and ends the loop, and files
        /// already written stay in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void saveAttachInNativeFormat(CreateParams objParams)
        {
            try
            {
                if (objParams.objGenericMsgItem != null && objParams.objGenericMsgItem.Attachments != null && objParams.objGenericMsgItem.Attachments.Count > 0)
                {
                    int iCount = 1;
                    // A trailing "EMAIL" is cut from the base name at its last occurrence and
                    // trailing spaces are trimmed. For example, "Invoice 42 EMAIL" becomes
                    // "Invoice 42 " and then "Invoice 42"; names without that suffix are used as
                    // they are.
                    string strModifiedName = objParams.DestinationFileNameWithoutExtension;
                    if (!string.IsNullOrEmpty(strModifiedName) && strModifiedName.EndsWith("EMAIL"))
                    {
                        strModifiedName = strModifiedName.Substring(0, strModifiedName.LastIndexOf("EMAIL", StringComparison.InvariantCulture));
                        strModifiedName = strModifiedName.TrimEnd(new char[] { ' ' });
                    }
                    foreach (Attachment obj_Attachment in objParams.objGenericMsgItem.Attachments)
                    {
                        // A name without any dot gets the attachment's Extension appended, and an
                        // embedded item also gets ".eml" on top. So an embedded item named "Reply"
                        // ends up as "Reply" plus its Extension plus ".eml". Path.GetFileName then
                        // drops any directory part carried in the stored name.
                        string strFileName = obj_Attachment.FileName;
                        if (strFileName.LastIndexOf('.') == -1)
                            strFileName += obj_Attachment.Extension;
                        if (obj_Attachment.IsEmbeded)
                            strFileName += ".eml";
                        strFileName = Path.GetFileName(strFileName);
                        string strTargetFilePath = objParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + strModifiedName + " ATT" + iCount + " " + strFileName;

                        // While the name is taken, the counter is pre-incremented until a free
                        // name is found, so the number used can run ahead of the attachment's
                        // position. The counter is shared across attachments, so the next one
                        // continues from the number last used plus one.
                        while (System.IO.File.Exists(strTargetFilePath))
                            strTargetFilePath = objParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + strModifiedName + " ATT" + (++iCount) + " " + strFileName;
                        // The bytes come from GetAttachmentBytes using the temp storage folder. A
                        // null result skips the write, but the counter still advances, which
                        // leaves a gap in the ATT numbering.
                        byte[] aryTemp = GetAttachmentBytes(obj_Attachment, objParams.TempStorageFolderPath);
                        if (aryTemp != null)
                            System.IO.File.WriteAllBytes(strTargetFilePath, aryTemp);
                        iCount++;
                    }
                }
            }
            catch (Exception exception)
            {
                MessageClass.ObjLogger.Error("PDFManager Class -> saveAttachInNativeFormat :: " + exception.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);
            }
        }

        /// <summary>
        /// Converts the mail's supported attachments to PDF and merges them onto the PDF at
        /// tempPDFPath. The ref parameter is replaced with the merged file's path only when
        /// MergePDFFiles reports success. On every other path, including early returns and logged
        /// exceptions, the caller keeps its original PDF path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void appendAttachmentsToPDF(CreateParams objParams, ref string tempPDFPath)
        {
            ArrayList arr_PDFFilesPathList = new ArrayList();
            string attFolder = string.Empty;
            bool blnIsPDFCreated = false;
            // Seeding from a new Guid's hash gives each call its own sequence of numeric temp
            // names, and each name is also checked against the disk before it is used.
            Random rndName = new Random(Guid.NewGuid().GetHashCode());
            ConvertToPDF objConversion = null;
            GenericMessageItem item = null;
            ArrayList arrEmbAttachments = null;
            MailManipulator objManipulator = null;
            string strTempEMLPath = null;
            try
            {
                item = objParams.objGenericMsgItem;
                // Work starts only when the item has attachments and the main PDF already exists.
                // Its folder is the scratch folder for every converted attachment and for the
                // merged result.
                if (item != null && item.Attachments != null && item.Attachments.Count > 0)
                {
                    if (!string.IsNullOrEmpty(tempPDFPath) && File.Exists(tempPDFPath))
                    {
                        attFolder = Path.GetDirectoryName(tempPDFPath);
                        objConversion = new ConvertToPDF();

                        // The item is cast to Mail to reach its EML path. With no EML path there
                        // is nothing to re-read, so the method returns before any file is written.
                        // A non-Mail item makes the cast throw, and the outer catch logs it.
                        if (string.IsNullOrEmpty(((Mail)objParams.objGenericMsgItem).m_strEMLFilePath))
                            return;

                        objManipulator = new MailManipulator();
                        strTempEMLPath = ((Mail)objParams.objGenericMsgItem).m_strEMLFilePath;
                        // The list processed here is the one MailManipulator parses out of the EML
                        // file. objGenericMsgItem.Attachments is used above only to decide whether
                        // to start.
                        arrEmbAttachments = objManipulator.GetAttachmentFromEml(strTempEMLPath);
                        for (int i = 0; i < arrEmbAttachments.Count; i++)
                        {
                            // Each attachment has its own try block. One that fails to cast, write
                            // or convert is logged, and the loop moves on to the next.
                            try
                            {
                                Attachment obj_Attachment = null;
                                obj_Attachment = (Attachment)arrEmbAttachments[i];
                                // Only attachments with byte content are converted. The extension
                                // comes from Extension or, failing that, from the file name after
                                // its last dot, e.g. "q3.summary.xlsx" gives ".xlsx".
                                if(obj_Attachment.AsArray != null)
                                {
                                    string strAttExtension = obj_Attachment.Extension;
                                    if (string.IsNullOrEmpty(strAttExtension) && !string.IsNullOrEmpty(obj_Attachment.FileName) && obj_Attachment.FileName.LastIndexOf('.') != -1)
                                        strAttExtension = obj_Attachment.FileName.Substring(obj_Attachment.FileName.LastIndexOf('.'));

                                    // The lower-cased extension is compared against the list of
                                    // convertible types. Anything else is passed over without a
                                    // temp file being written.
                                    if (!string.IsNullOrEmpty(strAttExtension) && ".doc,.docx,.xls,.xlsx,.ppt,.pptx,.rtf,.txt,.log,.xml,.jpg,.jpeg,.tif,.gif,.bmp,.png,.wmf,.pdf".Contains(strAttExtension.ToLower()))
                                    {
                                        // The merge flag is raised as soon as one attachment has a
                                        // listed extension, before its conversion is known to
                                        // succeed.
                                        blnIsPDFCreated = true;
                                        // The raw bytes go to "<attFolder>\<random><ext>", with
                                        // new numbers drawn until no file of that name exists. The
                                        // converted output reuses the same number with ".pdf", so
                                        // 12345.docx becomes 12345.pdf.
                                        int iRandomCode = rndName.Next();
                                        string tempFilePath = attFolder + "\\" + iRandomCode.ToString() + strAttExtension;
                                        while (File.Exists(tempFilePath))
                                        {
                                            iRandomCode = rndName.Next();
                                            tempFilePath = attFolder + "\\" + iRandomCode.ToString() + strAttExtension;
                                        }
                                        File.WriteAllBytes(tempFilePath, obj_Attachment.AsArray);
                                        string tempPDFAttachmentPath = attFolder + "\\" + iRandomCode.ToString() + ".pdf";
                                        // Each case hands the temp file to the matching
                                        // ConvertToPDF method. The output path is added to the
                                        // merge list only when that method returns true, so a
                                        // failed conversion is left out of the merge.
                                        switch (strAttExtension.ToLower())
                                        {
                                            case ".doc":
                                            case ".docx":
                                                if (objConversion.ConvertWordToPDF(tempFilePath, tempPDFAttachmentPath))
                                                    arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                            case ".xls":
                                            case ".xlsx":
                                                if (objConversion.ConvertExcelToPDF(tempFilePath, tempPDFAttachmentPath))
                                                    arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                            case ".ppt":
                                            case ".pptx":
                                                if (objConversion.ConvertPPTtoPDF(tempFilePath, tempPDFAttachmentPath))
                                                    arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                            case ".jpg":
                                            case ".jpeg":
                                            case ".tif":
                                            case ".gif":
                                            case ".bmp":
                                            case ".png":
                                            case ".wmf":
                                                if (objConversion.ConvertImageToPDF(tempFilePath, tempPDFAttachmentPath))
                                                    arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                            // RTF is loaded into a Windows Forms RichTextBox so
                                            // that its Text property yields the plain text, which
                                            // ConvertTextToPDF then renders. If extraction leaves
                                            // empty text, nothing is added to the merge.
                                            case ".rtf":
                                                string strRichText = string.Empty;
                                                System.Windows.Forms.RichTextBox objRichText = null;
                                                try
                                                {
                                                    objRichText = new System.Windows.Forms.RichTextBox();
                                                    objRichText.Rtf = File.ReadAllText(tempFilePath);

                                                    strRichText = objRichText.Text;
                                                }
                                                catch (Exception ex)
                                                {
                                                    MessageClass.ObjLogger.Error("Methods->appendAttachmentsToPDF :: ", ex);
                                                }

                                                finally
                                                {
                                                    objRichText.Dispose();
                                                    objRichText = null;
                                                }
                                                if (!string.IsNullOrEmpty(strRichText) && objConversion.ConvertTextToPDF(strRichText, tempPDFAttachmentPath))
                                                    arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                            case ".txt":
                                            case ".log":
                                            case ".xml":
                                                // Text-like files are read whole with
                                                // File.ReadAllText and rendered by ConvertTextToPDF.
                                                if (objConversion.ConvertTextToPDF(File.ReadAllText(tempFilePath), tempPDFAttachmentPath))
                                                    arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                            // A PDF needs no conversion. Its temp file was written
                                            // as "<random>.pdf", the same name as
                                            // tempPDFAttachmentPath, so that path is merged
                                            // directly.
                                            case ".pdf":
                                                arr_PDFFilesPathList.Add(tempPDFAttachmentPath);
                                                break;
                                        }
                                        // Source temp files are deleted after conversion, except a
                                        // PDF, whose temp file is itself the merge input. A failed
                                        // delete is ignored.
                                        try
                                        {
                                            if (".pdf" != strAttExtension.ToLower())
                                                File.Delete(tempFilePath);
                                        }
                                        catch (Exception Ex) { }
                                    }
                                }
                                else if(obj_Attachment.IsEmbeded)
                                {

                                }

                                if (obj_Attachment != null)
                                    obj_Attachment = null;
                            }
                            catch (Exception Ex)
                            {
                                MessageClass.ObjLogger.Error("Methods->appendAttachmentsToPDF :: ", Ex);
                            }
                        }

                        // When no attachment had a listed extension, tempPDFPath is left
                        // untouched. Otherwise the converted paths are copied out of the ArrayList
                        // into the string array that MergePDFFiles takes. The merged file gets a
                        // fresh random name in the same folder, retried until unused.
                        if (blnIsPDFCreated)
                        {
                            //Merging all files.
                            string[] arrFileName = new string[arr_PDFFilesPathList.Count];
                            for (int iCount = 0; iCount < arrFileName.Length; iCount++)
                                arrFileName[iCount] = arr_PDFFilesPathList[iCount] as string;

                            string strTempPdfAttPath = attFolder + "\\" + rndName.Next().ToString() + ".pdf";
                            while (File.Exists(strTempPdfAttPath))
                                strTempPdfAttPath = attFolder + "\\" + rndName.Next().ToString() + ".pdf";

                            // MergePDFFiles receives the main PDF, the converted attachment PDFs,
                            // the new target and the create parameters. On success the caller's
                            // tempPDFPath is redirected to the merged file. This method itself
                            // deletes neither the converted PDFs nor the original.
                            if (objConversion.MergePDFFiles(tempPDFPath, arrFileName, strTempPdfAttPath, objParams))
                                tempPDFPath = strTempPdfAttPath;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("PDFManager Class -> appendAttachmentsToPDF :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (objConversion != null)
                    objConversion = null;
                if (item != null)
                    item = null;
                if (objManipulator != null)
                    objManipulator = null;
                if (arrEmbAttachments != null)
                    arrEmbAttachments = null;
            }
        }
        
        #endregion

        #region CommonMethods

        /// <summary>
        /// Returns the text after the last backslash with everything from its last dot removed,
        /// e.g. "C:\Mail\re.q3.eml" gives "re.q3". A path with no backslash is used whole, because
        /// LastIndexOf returns -1 and the substring starts at 0. Null or empty input returns null.
        /// Only '\\' counts as a separator, so forward slashes stay in the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetFileNameWithoutExtension(string FilePath)
        {
            string strResult = null;
            try
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    strResult = FilePath.Substring(FilePath.LastIndexOf('\\') + 1);
                    // remove extension
                    if (strResult.Contains("."))
                    {
                        strResult = strResult.Substring(0, strResult.LastIndexOf('.'));
                    }

                }

            }
            catch(Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->GetFileNameWithoutExtension :: " + p_objException.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + p_objException.StackTrace);
            }
            return strResult;
        }

        /// <summary>
        /// Invokes every handler subscribed to eDriveFullInfo, if there are any, and then signals
        /// m_objAutoReset so a thread waiting on it can continue. The signal comes after the
        /// handlers, so when a handler throws, the exception is logged and the Set call is not
        /// reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void raiseEvent()
        {
            try
            {
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
                m_objAutoReset.Set();
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->raiseEvent :: " + p_objException.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + p_objException.StackTrace);
            }
        }

        /// <summary>
        /// Writes the HTML to a temp file and passes both the string and that file's path to
        /// HtmlToPDF, returning its result. The steps run in order: create the temp folder, save
        /// the HTML file into it, then convert. A failure at either of the first two steps is
        /// logged with the path details and returns false before conversion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ConvertHtmlToPdf(string HTMLString, string DestinationFolderPath, string DestinationFileName, string TempStorageFolderPath)
        {
            bool blnResult = false;
            System.IO.StringReader strReader = null;
            string strHtmlContect = null;
            string strHtmlFilePath = null;
            try
            {
                strReader = new StringReader(HTMLString);
                strHtmlContect = strReader.ReadToEnd();
                bool blnResFolderCreation;
                // CreateFolderForTempStoringHtmlFiles returns the folder path and reports success
                // through the out flag. On failure the logged path is rebuilt from
                // TempStorageFolderPath and MessageClass.TempHtmlFolderName.
                strHtmlFilePath = CreateFolderForTempStoringHtmlFiles(TempStorageFolderPath, out blnResFolderCreation);
                if (!blnResFolderCreation)
                {
                    MessageClass.ObjLogger.Error("Methods->ConvertHtmlToPdf :: " + MessageClass.ErrMsg_UnableToCreateHtmlFolder + "Html Folder Path: '" + TempStorageFolderPath.TrimEnd('\\') + MessageClass.TempHtmlFolderName + "'");
                    return blnResult;
                }

                bool blnResSaveHtml = SaveHtmlFormatToHtmlFile(HTMLString, strHtmlFilePath, DestinationFileName);
                if (!blnResSaveHtml)
                {
                    MessageClass.ObjLogger.Error("Methods->ConvertHtmlToPdf :: " + MessageClass.ErrMsg_UnableToSaveHtmlFormat_To_File + "Html Folder Path: '" + strHtmlFilePath + "' DestinationFileName: '" + DestinationFileName + "'");
                    return blnResult;
                }
                // The file path passed on is "<html folder>\<DestinationFileName>.html", built
                // from the same folder and DestinationFileName given to SaveHtmlFormatToHtmlFile.
                // It is deleted whatever HtmlToPDF returns, but an exception before the delete
                // leaves the file in place.
                blnResult = HtmlToPDF(HTMLString, strHtmlFilePath.TrimEnd('\\') + "\\" + DestinationFileName + ".html", DestinationFolderPath, DestinationFileName);
                DeleteFile(strHtmlFilePath.TrimEnd('\\') + "\\" + DestinationFileName + ".html");
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertHtmlToPdf :: ", p_objException);
                MessageClass.ObjLogger.Error("StackTrace :: ", p_objException);
            }
            finally
            {
                if (strReader != null)
                {
                    strReader.Close();
                    strReader = null;
                }
                strHtmlContect = null;
                strHtmlFilePath = null;
                DestinationFolderPath = null;
                DestinationFileName = null;
                TempStorageFolderPath = null;
            }
            return blnResult;
        }

        /// <summary>
        /// Appends every custom property with a non-null value to the StringBuilder through
        /// AppendPropertyNameAndValue, with the key as the display name. Keys are copied into a
        /// string array first, so any non-string key makes CopyTo throw; the outer catch logs it
        /// before anything is appended. Output order follows the Hashtable's enumeration, not
        /// insertion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendCustomProperties(System.Collections.Hashtable CustomProperties, ref StringBuilder sb)
        {
            string[] key = null;
            object objValue = null;
            try
            {
                if (CustomProperties != null && CustomProperties.Count > 0)
                {
                    key = new string[CustomProperties.Count];
                    CustomProperties.Keys.CopyTo(key, 0);
                    for (int i = 0; i < key.Length; ++i)
                    {
                        // A failure on one property is logged and the loop continues with the next
                        // key, so entries already appended to sb are kept.
                        try
                        {
                            objValue = CustomProperties[key[i]];
                            // Null values are skipped, so a property whose value is null produces
                            // no entry at all.
                            if (objValue != null)
                            {
                                AppendPropertyNameAndValue(key[i], objValue, ref sb);
                            }
                        }
                        catch (Exception exx)
                        {
                            MessageClass.ObjLogger.Error("Methods->AppendCustomProperties :: while appending custom property", exx);
                        }
                    }
                }
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->AppendCustomProperties :: ", p_objException);
                MessageClass.ObjLogger.Error("StackTrace :: " + p_objException.StackTrace);
            }
            finally
            {
                CustomProperties = null;
                key = null;
                objValue = null;
            }
        }

        /// <summary>
        /// Same walk as the StringBuilder overload, but each non-null property is added to
        /// objPdfPTable through the table form of AppendPropertyNameAndValue. In that form the
        /// table comes first in the argument list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendCustomProperties(System.Collections.Hashtable CustomProperties, ref iTextSharp.text.pdf.PdfPTable objPdfPTable)
        {
            string[] key = null;
            object objValue = null;
            try
            {
                if (CustomProperties != null && CustomProperties.Count > 0)
                {
                    key = new string[CustomProperties.Count];
                    CustomProperties.Keys.CopyTo(key, 0);
                    for (int i = 0; i < key.Length; ++i)
                    {
                        try
                        {
                            objValue = CustomProperties[key[i]];
                            if (objValue != null)
                            {
                                AppendPropertyNameAndValue(ref objPdfPTable, key[i], objValue);
                            }
                        }
                        catch (Exception exx)
                        {
                            MessageClass.ObjLogger.Error("Methods->AppendCustomProperties :: while appending custom property", exx);
                        }
                    }
                }
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->AppendCustomProperties :: ", p_objException);
                MessageClass.ObjLogger.Error("StackTrace :: " + p_objException.StackTrace);
            }
            finally
            {
                CustomProperties = null;
                key = null;
                objValue = null;
            }
        }

        /// <summary>
        /// Appends the fields of each recurrence pattern present on rec, with display names looked
        /// up in dict_PropertyDetails by fixed keys. Patterns are checked independently, so when
        /// more than one is non-null, all are written in the order custom, daily, monthly, move,
        /// weekly, yearly. A missing key throws KeyNotFoundException; the outer catch logs it, the
        /// remaining properties are skipped, and those already appended stay in sb.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendRecurrenceProperties(Recurrence rec, ref StringBuilder sb, Dictionary<string, PropertyDetails> dict_PropertyDetails)
        {
            Custom c = null;
            Daily d = null;
            Monthly m = null;
            Weekly w = null;
            Yearly y = null;
            try
            {
                if (rec != null)
                {
                    if (rec.CustomRecurrence != null)
                    {
                        c = rec.CustomRecurrence;
                        AppendPropertyNameAndValue(dict_PropertyDetails["Duration"].DisplayName, (object)c.Duration, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RepeatEndDates"].DisplayName, (object)c.RepeatEndDates, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RepeatStartDates"].DisplayName, (object)c.RepeatStartDates, ref sb);
                    }
                    if (rec.DailyRecurrence != null)
                    {
                        d = rec.DailyRecurrence;
                        // The daily, monthly, weekly and yearly blocks share the Interval,
                        // NoEndDate, Occurrence and RepeatforUnit keys, so one PropertyDetails
                        // entry labels that field for every pattern.
                        AppendPropertyNameAndValue(dict_PropertyDetails["Interval"].DisplayName, (object)d.Interval, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["NoEndDate"].DisplayName, (object)d.NoEndDate, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Occurrence"].DisplayName, (object)d.Occurrence, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)d.RepeatforUnit, ref sb);
                    }
                    if (rec.MonthlyRecurrence != null)
                    {
                        m = rec.MonthlyRecurrence;
                        AppendPropertyNameAndValue(dict_PropertyDetails["DayOfMonth"].DisplayName, (object)m.DayOfMonth, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Interval"].DisplayName, (object)m.Interval, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["NoEndDate"].DisplayName, (object)m.NoEndDate, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Occurrence"].DisplayName, (object)m.Occurrence, ref sb);
                        // RecSubType is passed as its ToString text, as are MonthOfYearEnum,
                        // WeekDaysEnum and WeekEnum below. Other fields are boxed as they are.
                        AppendPropertyNameAndValue(dict_PropertyDetails["RecSubType"].DisplayName, (object)m.RecSubType.ToString(), ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)m.RepeatforUnit, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Week_Day"].DisplayName, (object)m.Week_Day, ref sb);
                    }
                    if (rec.MoveRecurrence != null)
                    {
                        MoveRecurrence temp = rec.MoveRecurrence;
                        // MoveRecurrence is written as a single entry holding its ToString text.
                        AppendPropertyNameAndValue(dict_PropertyDetails["MoveRecurrence"].DisplayName, (object)temp.ToString(), ref sb);
                    }
                    if (rec.WeeklyRecurrence != null)
                    {
                        w = rec.WeeklyRecurrence;
                        AppendPropertyNameAndValue(dict_PropertyDetails["Interval"].DisplayName, (object)w.Interval, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["NoEndDate"].DisplayName, (object)w.NoEndDate, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Occurrence"].DisplayName, (object)w.Occurrence, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)w.RepeatforUnit, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["WeekDays"].DisplayName, (object)w.WeekDays, ref sb);
                    }
                    if (rec.YearlyRecurrence != null)
                    {
                        y = rec.YearlyRecurrence;
                        AppendPropertyNameAndValue(dict_PropertyDetails["DayOfMonth"].DisplayName, (object)y.DayOfMonth, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Interval"].DisplayName, (object)y.Interval, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["MonthOfYearEnum"].DisplayName, (object)y.MonthOfYearEnum.ToString(), ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["NoEndDate"].DisplayName, (object)y.NoEndDate, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["Occurrence"].DisplayName, (object)y.Occurrence, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RecSubType"].DisplayName, (object)y.RecSubType.ToString(), ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)y.RepeatforUnit, ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["WeekDaysEnum"].DisplayName, (object)y.WeekDaysEnum.ToString(), ref sb);
                        AppendPropertyNameAndValue(dict_PropertyDetails["WeekEnum"].DisplayName, (object)y.WeekEnum.ToString(), ref sb);
                    }
                }
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->AppendRecurrenceProperties :: ", p_objException);
                MessageClass.ObjLogger.Error("StackTrace :: " + p_objException.StackTrace);
            }
            finally
            {
                rec = null;
                c = null;
                d = null;
                m = null;
                w = null;
                y = null;
                dict_PropertyDetails = null;
            }
        }

        /// <summary>
        /// Table form of AppendRecurrenceProperties. The same fields go into objPdfPTable, and
        /// every pattern block except MoveRecurrence also adds rec.RepeatDates. So
        /// dict_PropertyDetails needs a "RepeatDates" key here, which the StringBuilder form never
        /// looks up, and rec.RepeatDates is added once for each non-null pattern.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendRecurrenceProperties(Recurrence rec, Dictionary<string, PropertyDetails> dict_PropertyDetails, ref PdfPTable objPdfPTable)
        {
            Custom c = null;
            Daily d = null;
            Monthly m = null;
            Weekly w = null;
            Yearly y = null;
            try
            {
                if (rec != null)
                {
                    if (rec.CustomRecurrence != null)
                    {
                        c = rec.CustomRecurrence;
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Duration"].DisplayName, (object)c.Duration);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatEndDates"].DisplayName, (object)c.RepeatEndDates);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatStartDates"].DisplayName, (object)c.RepeatStartDates);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatDates"].DisplayName, (object)rec.RepeatDates);
                    }
                    if (rec.DailyRecurrence != null)
                    {
                        d = rec.DailyRecurrence;
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Interval"].DisplayName, (object)d.Interval);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["NoEndDate"].DisplayName, (object)d.NoEndDate);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Occurrence"].DisplayName, (object)d.Occurrence);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)d.RepeatforUnit);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatDates"].DisplayName, (object)rec.RepeatDates);

                    }
                    if (rec.MonthlyRecurrence != null)
                    {
                        m = rec.MonthlyRecurrence;
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["DayOfMonth"].DisplayName, (object)m.DayOfMonth);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Interval"].DisplayName, (object)m.Interval);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["NoEndDate"].DisplayName, (object)m.NoEndDate);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Occurrence"].DisplayName, (object)m.Occurrence);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RecSubType"].DisplayName, (object)m.RecSubType.ToString());
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)m.RepeatforUnit);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Week_Day"].DisplayName, (object)m.Week_Day);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatDates"].DisplayName, (object)rec.RepeatDates);

                    }
                    if (rec.MoveRecurrence != null)
                    {
                        MoveRecurrence temp = rec.MoveRecurrence;
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["MoveRecurrence"].DisplayName, (object)temp.ToString());
                    }
                    if (rec.WeeklyRecurrence != null)
                    {
                        w = rec.WeeklyRecurrence;
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Interval"].DisplayName, (object)w.Interval);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["NoEndDate"].DisplayName, (object)w.NoEndDate);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Occurrence"].DisplayName, (object)w.Occurrence);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)w.RepeatforUnit);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["WeekDays"].DisplayName, (object)w.WeekDays);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatDates"].DisplayName, (object)rec.RepeatDates);

                    }
                    if (rec.YearlyRecurrence != null)
                    {
                        y = rec.YearlyRecurrence;
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["DayOfMonth"].DisplayName, (object)y.DayOfMonth);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Interval"].DisplayName, (object)y.Interval);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["MonthOfYearEnum"].DisplayName, (object)y.MonthOfYearEnum.ToString());
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["NoEndDate"].DisplayName, (object)y.NoEndDate);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["Occurrence"].DisplayName, (object)y.Occurrence);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RecSubType"].DisplayName, (object)y.RecSubType.ToString());
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatforUnit"].DisplayName, (object)y.RepeatforUnit);
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["WeekDaysEnum"].DisplayName, (object)y.WeekDaysEnum.ToString());
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["WeekEnum"].DisplayName, (object)y.WeekEnum.ToString());
                        AppendPropertyNameAndValue(ref objPdfPTable, dict_PropertyDetails["RepeatDates"].DisplayName, (object)rec.RepeatDates);

                    }
                }
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->AppendRecurrenceProperties :: ", p_objException);
                MessageClass.ObjLogger.Error("StackTrace :: " + p_objException.StackTrace);
            }
            finally
            {
                rec = null;
                c = null;
                d = null;
                m = null;
                w = null;
                y = null;
                dict_PropertyDetails = null;
            }
        }
        #endregion CommonMethods

        #region HTML to PDF

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool HtmlToPDF(string HtmlString, string HtmlFilePath, string DestinationFolderPath, string DestinationFileName)
        {
            string strInNameForPDF = null;
             
            bool isSuccess = false;
            return isSuccess;
        }
            #endregion
       
        #region Document Object

        /// <summary>
        /// Method to give Document Object
        /// </summary>
        /// <returns>Document object</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Document GetDocumentObject()
        {
            // The Document is built with iTextSharp's parameterless constructor, so it has that
            // library's default page size and margins, and it is returned unopened. If
            // construction throws, the error is logged and null is returned.
            Document objDocument = null;
            try
            {
                objDocument = new Document();
                
            }
            catch (Exception p_objException)
            {
                MessageClass.ObjLogger.Error("Methods->GetDocumentObject :: ", p_objException);
                MessageClass.ObjLogger.Error("StackTrace :: ", p_objException);
            }
            return objDocument;
        }

        #endregion
    }
}
