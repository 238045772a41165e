/*
 * Turns an email's PDF and its attachments into one PDF file. AppendAttach writes each attachment
 * to the temp folder and converts the attachments it can (Office documents, text, images and
 * nested emails) into PDFs with the UseOffice converter or local helpers. It collects the source
 * paths in the shared f_objFilesLst field, merges them into a randomly named PDF and passes that
 * PDF to AttachUnappendableItemToPdf. It then deletes the merged inputs and clears the list.
 * AttachPDFOnPin takes a single ThreadParam, embeds one file into a copy of a PDF, and then sets
 * the caller's event.
 */
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using iTextSharp.text.pdf;
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace PDFWriter
{
    partial class Methods
    { 
        #region AttachPDFOnPin Method
        /// <summary>
        /// Thread entry point that copies the PDF at strPDFPath to strFinalPDFPath and embeds the
        /// file named by AttachName in the copy. The event in the parameter is set on every path
        /// through the try blocks, so a thread that waits on it is released whether the work
        /// succeeds or fails.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private static void AttachPDFOnPin(object p_objParam)
        {

            #region ControlVariable Define

            // p_objParam must be a ThreadParam. strPDFPath is the source that the stamper reads,
            // and strFinalPDFPath is the output that FileMode.Create replaces.
            ThreadParam param = (ThreadParam)p_objParam;
            var pdfnpth = param.strPDFPath;

            #endregion

            try
            {
                try
                {
                    // Create truncates an existing final PDF, so no bytes of a longer earlier file
                    // remain after the new one.
                    using (FileStream streamOut = new FileStream(param.strFinalPDFPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    using (PdfStamper stamper1 = new PdfStamper(new PdfReader(pdfnpth), streamOut))
                    {
                        #region Inner Try

                        MessageClass.ObjLogger.Error("Attachments Name " + param.AttachName);
                        // These returns leave the using blocks, which disposes the stamper, so the
                        // output is still written as a plain copy with no attachment. Without
                        // these checks, the code would try to embed the source PDF or the output
                        // file into itself.
                        if (param.AttachName.Equals(pdfnpth, StringComparison.OrdinalIgnoreCase))
                            return;

                        if (param.AttachName.Equals(param.strFinalPDFPath, StringComparison.OrdinalIgnoreCase))
                            return;
                        try
                        {
                            // The whole attachment is read into memory. It is embedded under its
                            // bare file name, so the folder part of AttachName does not appear
                            // inside the PDF.
                            var fs = PdfFileSpecification.FileEmbedded(stamper1.Writer, param.AttachName, Path.GetFileName(param.AttachName), File.ReadAllBytes(param.AttachName));

                            stamper1.AddFileAttachment(Path.GetFileName(param.AttachName), fs);
                        }
                        catch (Exception ex)
                        {
                            // If only the embedding fails, the error is logged and the using
                            // blocks still close the stamper, so a copy without the attachment is
                            // left at strFinalPDFPath.
                            MessageClass.ObjLogger.Error("Methods->AttachPDFOnPin :: ", ex);
                            MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                        }

                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // This outer catch covers a failure to open the source PDF, to create the
                    // output file, or to close the stamper.
                    MessageClass.ObjLogger.Error("Methods->AttachPDFOnPin :: ", ex);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                }
            }
            finally
            {
                // The event is set only when the caller supplied one; a null event is skipped.
                if (param.Event != null)
                {
                    param.Event.Set();
                }
            }
        }
        #endregion

        #region AppendAttach Method

        /// <summary>
        /// Returns the path of the merged PDF, built from the value that
        /// AttachUnappendableItemToPdf returns. Returns null if an exception occurs before the
        /// merge path is assigned. p_blIsEmbeded is not read in this method. Files longer than the
        /// size limit are not converted or merged.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string AppendAttach(bool p_blIsEmbeded, string p_strPDFPath, CreateParams p_objParams)
        {
            #region ControlVariable Define

            // 5,242,880 bytes is 5 × 1024 × 1024. Each size test below accepts a file of exactly
            // this length and skips one of 5,242,881 bytes.
            const long lngMaxItemSize = 5242880L;

            String[] arrAttchments = null;
            String strTempAttachFolder;
            String strExtension;
            System.Collections.ArrayList objResultMessageAttachments = new System.Collections.ArrayList();

            string pdfConversionPath = null;
            int nretValue = 0;
            string FileNameNoExt = null;
            string m_FinalPDFPath = null;

            ConvertToPDF objConvertPDF = null;
            FileInfo info = null;
            SautinSoft.UseOffice objeElement = new SautinSoft.UseOffice();
            Mail messageNEW = null;

            // The serial is set on this converter and again on each replacement converter made at
            // the end of every loop pass.
            objeElement.Serial = "USEOFFICE_SERIAL";
            SautinSoft.UseOffice.CPageStyle objOfficeFileStyle = new SautinSoft.UseOffice.CPageStyle();
            MailManipulator objManipulator = null;

            #endregion

            try
            {
                #region Outer Try

                // The main PDF goes into the shared list first, so it comes first in the merge.
                // Like every entry in the list, it is deleted after the merge.
                if (!string.IsNullOrEmpty(p_strPDFPath))
                    f_objFilesLst.Add(p_strPDFPath);

                // The subject-based name is replaced by each attachment's file name inside the
                // loop.
                if (p_objParams.objGenericMsgItem != null)
                {
                    messageNEW = (Mail)p_objParams.objGenericMsgItem;
                    if (!string.IsNullOrEmpty(messageNEW.Subject))
                        FileNameNoExt = messageNEW.Subject;
                    else
                        FileNameNoExt = "No Subject";
                }

                strTempAttachFolder = Path.GetFileNameWithoutExtension(p_strPDFPath);

                strTempAttachFolder = p_objParams.TempStorageFolderPath + "\\";

                // An EML path on the message makes the attachments come from that file. Otherwise
                // they come from the message's own Attachments collection.
                String strEmlFilePath = ((Mail)(p_objParams.objGenericMsgItem)).m_strEMLFilePath;

                if (!string.IsNullOrEmpty(strEmlFilePath))
                {
                    objManipulator = new MailManipulator();
                    objResultMessageAttachments = objManipulator.GetAttachmentFromEml(strEmlFilePath);
                    // The array has one slot per attachment. A slot stays null when the item has
                    // no data or fails before its path is stored, and the conversion loop skips
                    // null slots.
                    arrAttchments = new string[objResultMessageAttachments.Count];
                    for (int attCount = 0; attCount < objResultMessageAttachments.Count; attCount++)
                    {
                        TORTEZA.SysMessagingItems.Attachment Item = null;
                        try
                        {
                            Item = (TORTEZA.SysMessagingItems.Attachment)objResultMessageAttachments[attCount];
                            if (Item.AsArray != null)
                            {
                                String name = Path.GetFileName(Item.FileName);
                                // A name with no dot gets Item.Extension appended as it stands.
                                // For example, "report" with the extension ".pdf" becomes
                                // "report.pdf".
                                if (name.LastIndexOf('.') == -1)
                                    name = name + Item.Extension;
                                // An embedded item gets ".eml" added even if it already has an
                                // extension, so "invite.ics" becomes "invite.ics.eml" and is later
                                // treated as an email.
                                if (Item.IsEmbeded)
                                    name = name + ".eml";
                                String arrAttchmentsStr = p_objParams.TempStorageFolderPath + "\\" + name;
                                arrAttchments[attCount] = arrAttchmentsStr;
                                // An existing file is reused and not rewritten. Two attachments
                                // with the same name map to one path, and only the first one's
                                // bytes are written.
                                if (File.Exists(arrAttchmentsStr))
                                    continue;


                                // The file is created before the bytes are fetched. If
                                // GetAttachmentBytes returns null, an empty file is left at the
                                // path, and the path is still processed.
                                FileStream fs = new FileStream(arrAttchmentsStr, FileMode.Create, FileAccess.Write, FileShare.None);
                                byte[] GetAttachmentBytesResult = GetAttachmentBytes(Item, p_objParams.TempStorageFolderPath);
                                if (GetAttachmentBytesResult != null)
                                    fs.Write(GetAttachmentBytesResult, 0, GetAttachmentBytesResult.Length);
                                fs.Close();
                                fs = null;
                            }
                        }
                        catch (Exception)
                        {
                            // A failing item is skipped. Its slot keeps the path if the failure
                            // came after the path was stored.
                            continue;
                        }
                    }
                }
                else if (messageNEW != null && messageNEW.Attachments.Count > 0)
                {
                    // Same handling as the EML branch, but the attachments are read from the
                    // in-memory message.
                    arrAttchments = new string[messageNEW.Attachments.Count];
                    for (int attCount = 0; attCount < messageNEW.Attachments.Count; attCount++)
                    {
                        TORTEZA.SysMessagingItems.Attachment Item = null;
                        try
                        {
                            Item = (TORTEZA.SysMessagingItems.Attachment)messageNEW.Attachments[attCount];
                            if (Item.AsArray != null)
                            {
                                String name = Path.GetFileName(Item.FileName);
                                if (name.LastIndexOf('.') == -1)
                                    name = name + Item.Extension;
                                if (Item.IsEmbeded)
                                    name = name + ".eml";
                                String arrAttchmentsStr = p_objParams.TempStorageFolderPath + "\\" + name;
                                arrAttchments[attCount] = arrAttchmentsStr;
                                if (File.Exists(arrAttchmentsStr))
                                    continue;
                                FileStream fs = new FileStream(arrAttchmentsStr, FileMode.Create, FileAccess.Write, FileShare.None);
                                byte[] GetAttachmentBytesResult = GetAttachmentBytes(Item, p_objParams.TempStorageFolderPath);
                                if (GetAttachmentBytesResult != null)
                                    fs.Write(GetAttachmentBytesResult, 0, GetAttachmentBytesResult.Length);
                                fs.Close();
                                fs = null;
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }
                else
                    arrAttchments = Directory.GetFiles(Path.GetDirectoryName(p_strPDFPath));

                foreach (string FinalPDFPath in arrAttchments)
                {
                    // The main PDF is matched by an ordinal, case-sensitive comparison. Files
                    // whose base name ends with "_MIME_View" are skipped in any case.
                    if (string.IsNullOrEmpty(FinalPDFPath) || FinalPDFPath.Equals(p_strPDFPath) || Path.GetFileNameWithoutExtension(FinalPDFPath).EndsWith("_MIME_View", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    try
                    {
                        // The page style is applied again for each file, because a new style is
                        // made at the end of every iteration.
                        SetPgStyleAndPaperOrintation(p_objParams, ref objOfficeFileStyle);
                        if (!string.IsNullOrEmpty(FinalPDFPath))
                            info = new System.IO.FileInfo(FinalPDFPath);

                        FileNameNoExt = Path.GetFileNameWithoutExtension(FinalPDFPath);
                        // Base names are cut to 100 characters before invalid characters are
                        // removed. A 130-character name keeps only its first 100.
                        if (FileNameNoExt.Length > 100)
                            FileNameNoExt = FileNameNoExt.Substring(0, 100);
                        FileNameNoExt = RemoveInvalidCharsFromFileName(FileNameNoExt);

                        strExtension = Path.GetExtension(FinalPDFPath);
                        // A nested email is rendered to HTML and then to a PDF, which is added to
                        // the list, and its source is deleted. It then reaches the switch, where
                        // ".eml" and ".msg" match no case and fall to default.
                        if (strExtension.EndsWith(".eml", StringComparison.OrdinalIgnoreCase) || strExtension.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                        {
                            string strHTML = null, strPDFHTML = null;
                            if (_GenerateHtmlForEmail(out strHTML, FinalPDFPath, p_objParams, p_objParams.TempStorageFolderPath, true))
                            {
                                if (HTMLToPDFromHtmlString(strHTML, p_objParams, out strPDFHTML))
                                    f_objFilesLst.Add(strPDFHTML);
                                try
                                {
                                    // The source is deleted only when the HTML step succeeded. A
                                    // failed delete is ignored.
                                    File.Delete(FinalPDFPath);
                                }
                                catch { }
                            }
                        }

                        // For example, the file "Budget.xlsx" in a temp folder "C:\Temp" gives
                        // "C:\Temp\Budget" plus MessageClass.FileExtension.
                        pdfConversionPath = strTempAttachFolder + FileNameNoExt + MessageClass.FileExtension;
                        // The extension is lower-cased, so ".DOCX" and ".docx" take the same
                        // branch.
                        switch (strExtension.ToLower())
                        {
                            case ".accdb":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitAccess();
                                    // A result of 1 from the Init call means the library did not
                                    // load. The break leaves the switch, so nothing is added to
                                    // the list and the source file stays on disk.
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Word® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.ACCDB_to_PDF);
                                    objeElement.CloseAccess();

                                    // The converted PDF joins the merge only if the converter
                                    // produced a file. The source is then deleted whether or not
                                    // conversion succeeded.
                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }
                                }
                                break;
                            case ".doc":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitWord();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Word® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.DOC_to_PDF);
                                    objeElement.CloseWord();

                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }
                                }
                                break;
                            // RTF uses InitOffice and CloseOffice, not the Word calls used for
                            // .doc and .docx.
                            case ".rtf":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitOffice();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Word® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.RTF_to_PDF);
                                    objeElement.CloseOffice();

                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }
                                }
                                break;
                            case ".docx":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    #region Use Office DLL

                                    objeElement.PageStyle = objOfficeFileStyle; // own style
                                    nretValue = objeElement.InitWord();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Word® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.DOCX_to_PDF);
                                    objeElement.CloseWord();

                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }

                                    #endregion
                                }
                                break;
                            // After closing PowerPoint, the converter is asked to kill the
                            // "POWERPNT" processes. The Excel branches do the same with "EXCEL".
                            case ".ppt":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    #region Use Office DLL

                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitPowerPoint();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Powerpoint® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.PPT_to_PDF);
                                    objeElement.ClosePowerPoint();
                                    objeElement.KillProcesses("POWERPNT");

                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }

                                    #endregion
                                }
                                break;
                            case ".pptx":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    #region Use Office DLL

                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitPowerPoint();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Powerpoint® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.PPTX_to_PDF);
                                    objeElement.ClosePowerPoint();
                                    objeElement.KillProcesses("POWERPNT");

                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }

                                    #endregion
                                }
                                break;
                            case ".xls":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    #region Use Office DLL

                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitExcel();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Excel® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.XLS_to_PDF);
                                    objeElement.CloseExcel();
                                    objeElement.KillProcesses("EXCEL");

                                    // The PDF path is added to the list without a File.Exists
                                    // test.
                                    f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }

                                    #endregion
                                }
                                break;
                            case ".xlsx":
                                if ((info.Length < lngMaxItemSize || info.Length == lngMaxItemSize))
                                {
                                    #region Use Office DLL


                                    objeElement.PageStyle = objOfficeFileStyle;
                                    nretValue = objeElement.InitExcel();
                                    if (nretValue == 1)
                                    {
                                        MessageClass.ObjLogger.Error("Can't load MS Excel® library in memory ");
                                        break;
                                    }

                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.XLSX_to_PDF);
                                    objeElement.CloseExcel();
                                    objeElement.KillProcesses("EXCEL");

                                    f_objFilesLst.Add(pdfConversionPath);
                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }

                                    #endregion
                                }
                                break;
                            // Text conversion makes no Init call and closes with CloseOffice after
                            // converting.
                            case ".txt":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    #region Use Office DLL

                                    objeElement.PageStyle = objOfficeFileStyle;
                                    objeElement.ConvertFile(FinalPDFPath, pdfConversionPath, SautinSoft.UseOffice.eDirection.TXT_to_PDF);
                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);
                                    objeElement.CloseOffice();

                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }

                                    #endregion
                                }
                                break;
                            case ".jpg":
                            case ".jpeg":
                            case ".gif":
                            case ".png":
                            case ".bmp":
                            case ".tif":
                            case ".tiff":
                            case ".dib":
                                // Only this branch checks info for null before the size test. The
                                // image is converted by ConvertImgToPDF with the same params, and
                                // then the source is deleted.
                                if (info != null &&
                                    (info.Length < lngMaxItemSize
                                    || info.Length == lngMaxItemSize))
                                {
                                    ConvertImgToPDF(FinalPDFPath, pdfConversionPath, p_objParams);
                                    if (File.Exists(pdfConversionPath))
                                        f_objFilesLst.Add(pdfConversionPath);

                                    try
                                    {
                                        File.Delete(FinalPDFPath);
                                    }
                                    catch { }
                                }
                                break;
                            case ".pdf":
                                if (info.Length < lngMaxItemSize || info.Length == lngMaxItemSize)
                                {
                                    // A PDF attachment is merged as it is. It is not deleted here,
                                    // but the cleanup after the merge deletes it.
                                    f_objFilesLst.Add(FinalPDFPath);
                                }
                                break;
                            default:
                                // Files of other types, and files over the size limit, stay on
                                // disk and are not in the merge list. They remain in arrAttchments
                                // for AttachUnappendableItemToPdf.
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error in one file is logged and the loop goes on. The converter is
                        // still replaced below.
                        MessageClass.ObjLogger.Error("In loop" + "\n" + ex.Message + "\n" + ex.StackTrace);
                    }
                    // A disposed converter cannot convert again, so the next file gets a new one
                    // and a new page style.
                    objeElement.Dispose();
                    objeElement = new SautinSoft.UseOffice();
                    objeElement.Serial = "USEOFFICE_SERIAL";
                    objOfficeFileStyle = new SautinSoft.UseOffice.CPageStyle();
                    info = null;
                }

                // The Random is seeded from a new Guid's hash, so calls made close together do not
                // share a seed. The merged file is named after the next number it produces.
                Random rndGen = new Random(Guid.NewGuid().GetHashCode());
                m_FinalPDFPath = p_objParams.TempStorageFolderPath + "\\" + rndGen.Next().ToString() + MessageClass.FileExtension;
                objConvertPDF = new ConvertToPDF();
                // The files are merged in list order: the main PDF, then the converted attachments
                // in the order they appear in the array.
                objConvertPDF.Merge(f_objFilesLst, m_FinalPDFPath);

                // The whole attachment array is passed, including paths whose source files were
                // deleted after conversion. The path this call returns becomes the method's
                // result.
                m_FinalPDFPath = AttachUnappendableItemToPdf(arrAttchments, p_objParams, m_FinalPDFPath);

                // This deletes every merged input, including p_strPDFPath and any PDF attachments.
                // Only the merged output and the files the switch left alone remain. A failed
                // delete is ignored.
                foreach (string strPdfNameAppend in f_objFilesLst)
                {
                    try
                    {
                        if (System.IO.File.Exists(strPdfNameAppend))
                            System.IO.File.Delete(strPdfNameAppend);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (objeElement != null)
                {
                    objeElement.Dispose();
                    objeElement = null;
                }
                if (objOfficeFileStyle != null)
                    objOfficeFileStyle = null;
                if (objManipulator != null)
                    objManipulator = null;

                if (objConvertPDF != null)
                    objConvertPDF = null;
                #endregion
            }
            catch (Exception ex)
            {
                // An exception before the merge path is assigned leaves m_FinalPDFPath null, and
                // that null is returned. An exception after the merge returns the merged path
                // without the AttachUnappendableItemToPdf step.
                MessageClass.ObjLogger.Error("Methods->AppendAttach :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                #region Object Nullify

                // This cleanup runs on success and failure alike. Disposing the converter again is
                // guarded by the null check, because the success path already set it to null.
                if (arrAttchments != null)
                    arrAttchments = null;
                // The shared file list is cleared, so the next call starts with an empty list.
                if (f_objFilesLst != null)
                {
                    f_objFilesLst.Clear();
                }
                if (objeElement != null)
                {
                    objeElement.Dispose();
                    objeElement = null;
                }
                if (objOfficeFileStyle != null)
                    objOfficeFileStyle = null;
                if (objManipulator != null)
                    objManipulator = null;
                if (objResultMessageAttachments != null)
                    objResultMessageAttachments = null;
                if (objConvertPDF != null)
                    objConvertPDF = null;

                #endregion
            }
            // The result is null or the path of a file in TempStorageFolderPath.
            return m_FinalPDFPath;
        }
        #endregion        
    }
}
