/*
 * Converts Word, Excel, PowerPoint, image and text input into PDF files, and joins several PDF
 * files into one. The Office methods each start a hidden Office application through COM interop.
 * Each one opens the source, exports it as PDF, and closes and quits the application in a finally
 * block, reporting the outcome as a bool. The PDF methods use iTextSharp in two ways. Merge and
 * MergeWithWriterParams copy pages unchanged through PdfCopy. MergePDFFiles and MergeFiles redraw
 * each page onto a new page of a chosen paper size and margins through PdfWriter's direct content.
 * The class holds no fields, so each call builds and releases its own objects and calls can come
 * in any order, though some merges delete their input files afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace PDFWriter
{
    class ConvertToPDF
    {
        /**
        This method is used to convert Word document to PDF
        *p_wordFilePath : Word File path
        *p_pdfFilePath : PDfFilePath
        * 
        * Ref: http://www.codeproject.com/Questions/370983/ConvertwordtopdfusingMicrosoftOfficeInterop
        * 
        */
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertWordToPDF(string p_wordFilePath, string p_pdfFilePath)
        {
            // Gives false only when an Office step throws: the catch returns result, which is
            // still false, and the finally block closes the document and quits Word before that
            // value reaches the caller. A run that gets through the export falls through to return
            // true.
            bool result = false;

            // Missing.Value fills every optional COM parameter passed by reference, so Word
            // applies its own default for each of them.
            object missing = System.Reflection.Missing.Value;
            Microsoft.Office.Interop.Word.Application objWord = null;
            Microsoft.Office.Interop.Word.Document objWordDoc = null;

            try
            {
                // A new Word instance is started for each call and kept hidden with screen
                // updating off, so no window appears while the file is opened and exported.
                objWord = new Microsoft.Office.Interop.Word.Application();
                objWord.Visible = false;
                objWord.ScreenUpdating = false;
                object filename = p_wordFilePath;
                // Only the file name is given; the fifteen other optional Open arguments are
                // Missing, so the document opens with Word's default settings.
                objWordDoc = objWord.Documents.Open
                                 (ref filename, ref missing, ref missing,
                                       ref missing, ref missing, ref missing,
                                       ref missing, ref missing, ref missing,
                                       ref missing, ref missing, ref missing,
                                       ref missing, ref missing, ref missing,
                                       ref missing);

                objWordDoc.Activate();
                object fileformat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatPDF;

                // The arguments, in order, ask for the following. The whole document is exported
                // as PDF and not opened afterwards, optimised for print. From and To of 1 take
                // effect only for a page range, which is not used here. Only document content is
                // exported, with document properties and IRM settings kept. No bookmarks are
                // created. Structure tags are on, missing fonts are drawn as bitmaps, and the
                // output is not PDF/A.
                objWordDoc.ExportAsFixedFormat(p_pdfFilePath,
                Microsoft.Office.Interop.Word.WdExportFormat.wdExportFormatPDF,
                false,
                Microsoft.Office.Interop.Word.WdExportOptimizeFor.wdExportOptimizeForPrint,
                Microsoft.Office.Interop.Word.WdExportRange.wdExportAllDocument, 1, 1,
                Microsoft.Office.Interop.Word.WdExportItem.wdExportDocumentContent,
                true, true,
                Microsoft.Office.Interop.Word.WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                true,
                true, // bitmap fonts
                false,
                ref missing);
            }
            catch (Exception e1)
            {
                return result;
            }
            finally
            {
                // The document is closed without saving, so nothing changed while it was open is
                // written back to the source file.
                if (objWordDoc != null)
                {
                    object saveChanges = Microsoft.Office.Interop.Word.WdSaveOptions.wdDoNotSaveChanges;
                    objWordDoc.Close(ref saveChanges, ref missing, ref missing);
                    objWordDoc = null;
                }
                // Quitting ends the Word process started above; without it a hidden Word instance
                // would stay running after each call.
                if (objWord != null)
                {
                    objWord.Quit(ref missing, ref missing, ref missing);
                    objWord = null;
                }

            }
            return true;
        }
        /// <summary>
        /// This method is used to merge list to pdf file and delete the input list files
        /// </summary>
        /// <param name="InFiles"></param>
        /// <param name="OutFile"></param>
        /// An alternative to the 1 which is not writing proper method : http://itextpdf.com/sandbox/itext/iTextInAction2Ed/Ch07?p=299
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MergeWithWriterParams(List<string> InFiles, string OutFile, CreateParams objWriterParam)
        {
            // Copies every page of each input PDF, unchanged, into OutFile through PdfCopy, logs
            // the inputs whose pages cannot be read, then deletes the inputs that went in without
            // a failure. objWriterParam is read only for logging: its message item names the mail
            // or appointment that a failure belongs to.
            FileStream stream = null;
            Document doc = null;
            PdfCopy pdf = null;
            PdfReader reader = null;
            PdfImportedPage page = null;

            // objAppt and objemail live for the whole call; once a failure sets one of them it
            // stays set, so every later failure message in the same call names that item as well.
            GenericMessageItem msgitem;
            AppointmentItem objAppt = null;
            Mail objemail = null;

            // Holds the inputs to keep: the deletion loop at the end skips every path found here.
            // A path is added when reading or copying that file fails, and every input is added
            // when the merge as a whole fails.
            ArrayList removeFilePath = new ArrayList(); // this array list will maintain those temp file paths which are failing to convert PDF.

            try
            {
                string outPath = OutFile;
                // FileMode.Create replaces any existing OutFile. The Document gets no paper size
                // or margins, because PdfCopy writes each imported page with its original size and
                // content.
                stream = new FileStream(outPath, FileMode.Create, FileAccess.ReadWrite);
                doc = new Document();
                pdf = new PdfCopy(doc, stream);
                doc.Open();

                foreach (var item in InFiles)
                {
                    // Null, empty and missing paths are skipped without logging; they never reach
                    // File.Delete later either, because File.Exists is false for them.
                    if (!String.IsNullOrEmpty(item) && System.IO.File.Exists(item))
                    {
                        // A zero-length input is skipped without being added to the keep list, so
                        // it is deleted at the end along with the inputs that merged without a
                        // failure.
                        if (checkFileSizesotoOpen(item))
                        {
                            continue;
                        }
                        try
                        {
                            // If the reader cannot be opened, control goes to the catch below,
                            // which logs the file and keeps it.
                            reader = new PdfReader(item);
                            // PdfReader numbers pages from 1, hence i + 1 below: a file with 3
                            // pages imports pages 1, 2 and 3.
                            for (int i = 0; i < reader.NumberOfPages; i++)
                            {
                                try
                                {
                                    // A page that fails is logged and the loop goes on with the
                                    // next page, so the file's other pages still reach the output;
                                    // the file is nonetheless kept rather than deleted.
                                    page = pdf.GetImportedPage(reader, (i + 1));
                                    pdf.AddPage(page);
                                }
                                catch (Exception ex)
                                {
                                    // Code for Logging bad mail info
                                    if (objWriterParam.objGenericMsgItem != null)
                                    {
                                        msgitem = objWriterParam.objGenericMsgItem;

                                        // Only Appointment and Mail items feed a subject and
                                        // folder path into the log; every other class type leaves
                                        // both references as they were.
                                        switch (msgitem.m_objIPMClassType)
                                        {
                                            case IPMClassType.Appointment:
                                                objAppt = (AppointmentItem)msgitem;
                                                break;
                                            case IPMClassType.Contact:
                                                break;
                                            case IPMClassType.Distnlist:
                                                break;
                                            case IPMClassType.JournalEntry:
                                                break;
                                            case IPMClassType.Message:
                                                break;
                                            case IPMClassType.NdrEmail:
                                                break;
                                            case IPMClassType.Mail:
                                                objemail = (Mail)msgitem;
                                                break;
                                            case IPMClassType.Note:
                                                break;
                                            case IPMClassType.Post:
                                                break;
                                            case IPMClassType.Report:
                                                break;
                                        }
                                    }

                                    if (!removeFilePath.Contains(item))
                                    {
                                        removeFilePath.Add(item);    // Keep this path in array list to remove it after execeuting the process.
                                    }
                                    // The mail message wins when both references are set; the
                                    // exception itself is logged in either case.
                                    if (objemail != null)
                                    {
                                        MessageClass.ObjLogger.Error("############# MAIL FAILED => Subject : " + objemail.Subject + "Folder_path =>" + objemail.FolderPath);
                                    }
                                    else if (objAppt != null)
                                    {
                                        MessageClass.ObjLogger.Error("############## APPOINTMENT FAILED => Subject : " + objAppt.Subject + "Folder_path =>" + objAppt.FolderPath);
                                    }
                                    MessageClass.ObjLogger.Error("ConvertToPDF => Merge Pages " + ex);
                                }
                            }
                            // FreeReader drops what PdfCopy holds for this reader before the
                            // reader is closed. Nulling the reader means the catch below, if the
                            // next file's reader cannot be opened, finds no reader to free or
                            // close again.
                            if (pdf != null && reader != null)
                            {
                                pdf.FreeReader(reader);
                            }
                            if (reader != null)
                            {
                                reader.Close();
                                reader = null;
                            }
                        }
                        catch (Exception ex1)
                        {
                            // Code for Logging bad mail info
                            if (objWriterParam.objGenericMsgItem != null)
                            {
                                // Reached when a reader cannot be opened, or when freeing or
                                // closing it throws. The logging mirrors the per-page handler, but
                                // its final message says Merge instead of Merge Pages.
                                msgitem = objWriterParam.objGenericMsgItem;

                                switch (msgitem.m_objIPMClassType)
                                {
                                    case IPMClassType.Appointment:
                                        objAppt = (AppointmentItem)msgitem;
                                        break;
                                    case IPMClassType.Contact:
                                        break;
                                    case IPMClassType.Distnlist:
                                        break;
                                    case IPMClassType.JournalEntry:
                                        break;
                                    case IPMClassType.Message:
                                        break;
                                    case IPMClassType.NdrEmail:
                                        break;
                                    case IPMClassType.Mail:
                                        objemail = (Mail)msgitem;
                                        break;
                                    case IPMClassType.Note:
                                        break;
                                    case IPMClassType.Post:
                                        break;
                                    case IPMClassType.Report:
                                        break;
                                }
                            }

                            if (!removeFilePath.Contains(item))
                            {
                                removeFilePath.Add(item);    // Keep this path in array list to remove it after execeuting the process.
                            }
                            if (objemail != null)
                            {
                                MessageClass.ObjLogger.Error("########### MAIL FAILED => Subject : " + objemail.Subject + "Folder_path =>" + objemail.FolderPath);
                            }
                            else if (objAppt != null)
                            {
                                MessageClass.ObjLogger.Error("########### APPOINTMENT FAILED => Subject : " + objAppt.Subject + "Folder_path =>" + objAppt.FolderPath);
                            }
                            MessageClass.ObjLogger.Error("ConvertToPDF => Merge " + ex1);
                            // The reader is released here too, so a failure after a file was
                            // opened does not leave it open while later files are processed.
                            if (pdf != null && reader != null)
                            {
                                pdf.FreeReader(reader);
                            }
                            if (reader != null)
                            {
                                reader.Close();
                                reader = null;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The merge did not finish, so every input is kept.
                if (InFiles != null) removeFilePath.AddRange(InFiles);
                // Code for Logging bad mail info
                if (objWriterParam.objGenericMsgItem != null)
                {
                    // Same lookup as the inner handlers, here for a failure outside any single
                    // file, such as the output FileStream not being creatable.
                    msgitem = objWriterParam.objGenericMsgItem;

                    switch (msgitem.m_objIPMClassType)
                    {
                        case IPMClassType.Appointment:
                            objAppt = (AppointmentItem)msgitem;
                            break;
                        case IPMClassType.Contact:
                            break;
                        case IPMClassType.Distnlist:
                            break;
                        case IPMClassType.JournalEntry:
                            break;
                        case IPMClassType.Message:
                            break;
                        case IPMClassType.NdrEmail:
                            break;
                        case IPMClassType.Mail:
                            objemail = (Mail)msgitem;
                            break;
                        case IPMClassType.Note:
                            break;
                        case IPMClassType.Post:
                            break;
                        case IPMClassType.Report:
                            break;
                    }
                }
                if (objemail != null)
                {
                    MessageClass.ObjLogger.Error("############## MAIL FAILED => Subject : " + objemail.Subject + "Folder_path =>" + objemail.FolderPath);
                }
                else if (objAppt != null)
                {
                    MessageClass.ObjLogger.Error("############## APPOINTMENT FAILED => Subject : " + objAppt.Subject + "Folder_path =>" + objAppt.FolderPath);
                }
                MessageClass.ObjLogger.Error(ex.Message);
                MessageClass.ObjLogger.Error(ex.StackTrace);
            }

            // This cleanup sits after the try and catch, so it follows both a finished and a
            // failed merge. page and reader are only dropped here, because the readers were
            // already closed inside the loop.
            if (page != null)
            {
                page = null;
            }
            if (reader != null)
            {
                reader = null;
            }
            if (pdf != null)
            {
                // The copier, the document and then the file stream are released in that order,
                // which ends the output file.
                pdf.Dispose();
                pdf.Close();
                pdf = null;
            }
            if (doc != null)
            {
                doc.Dispose();
                doc.Close();
                doc = null;
            }
            if (stream != null)
            {
                stream.Dispose();
                stream.Close();
                stream = null;
            }

            try
            {
                // Only inputs that did not fail are deleted, and none when the merge itself failed.
                // Errors while deleting are ignored so the merge result is not affected.
                foreach (var item in InFiles)
                {
                    // Example: inputs a.pdf, b.pdf and an empty c.pdf, where b.pdf cannot be read.
                    // Here a.pdf and c.pdf are deleted and b.pdf stays.
                    if (File.Exists(item) && !removeFilePath.Contains(item))
                        File.Delete(item);
                }
            }
            catch (Exception)
            {

            }

        }


        // check file size is zero, means file is not written properly to open it.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkFileSizesotoOpen(string file)
        {
            // Returns true only when the file's length is zero. If FileInfo or Length throws, for
            // example because the file has vanished or the path is malformed, the error is logged
            // and false is returned. The caller then goes on and tries to read the file anyway.
            bool isEmpty = false;

            FileInfo fileObj = null;

            try
            {
                fileObj = new FileInfo(file);
                if (fileObj.Length <= 0)
                {
                    isEmpty = true;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ConverttoPDF->checkFileSize()", ex);
            }
            fileObj = null;
            return isEmpty;
        }

        /// <summary>
        /// This method is used to convert excel document to PDF
        /// *p_excelPathName : Excel File path
        /// *p_pdfFilePath : PDfFilePath
        /// ** REF : https://support.microsoft.com/en-in/kb/302094
        /// </summary>
        /// <param name="p_excelPathName"></param>
        /// <param name="p_pdfFilePath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertExcelToPDF(string p_excelPathName, string p_pdfFilePath)
        {
            // Returns true only when the export call completes. Any exception is swallowed and
            // result stays false, while the finally block still closes the workbook and quits
            // Excel.
            Microsoft.Office.Interop.Excel.Application m_objExcel = null;
            Microsoft.Office.Interop.Excel.Workbook m_objBooks = null;
            object m_objOpt = System.Type.Missing;
            bool result = false;

            try
            {
                // With DisplayAlerts off, Excel does not stop on a dialog that no one could answer
                // in a hidden instance.
                m_objExcel = new Microsoft.Office.Interop.Excel.Application();
                m_objExcel.Visible = false;
                m_objExcel.DisplayAlerts = false;

                // Open arguments, in order: the file name, UpdateLinks 0 so external links are not
                // refreshed, ReadOnly false, the read-only recommendation ignored, Notify true,
                // not added to the recent file list, Local false and CorruptLoad false. The rest
                // keep Excel's defaults.
                m_objBooks = (Microsoft.Office.Interop.Excel.Workbook)m_objExcel.Workbooks.Open(
                                    p_excelPathName,
                                    0,
                                    false,
                                    m_objOpt,
                                    m_objOpt,
                                    m_objOpt,
                                    true,
                                    m_objOpt,
                                    m_objOpt,
                                    m_objOpt,
                                    true,
                                    m_objOpt,
                                    false,
                                    false,
                                    false
                                    );




                // The workbook is exported as PDF to the given path, with each of the seven
                // remaining optional arguments left at Excel's default.
                m_objBooks.ExportAsFixedFormat(Microsoft.Office.Interop.Excel.XlFixedFormatType.xlTypePDF,
                                               p_pdfFilePath, m_objOpt, m_objOpt, m_objOpt, m_objOpt,
                                               m_objOpt, m_objOpt, m_objOpt);

                result = true;

            }
            catch (Exception ex1)
            {
            }
            finally
            {
                // Close(false) discards changes, so nothing is written back to the source
                // workbook. ReleaseComObject then drops the runtime's reference to the COM object
                // so it does not wait for garbage collection.
                if (m_objBooks != null)
                {
                    m_objBooks.Close(false, m_objOpt, m_objOpt);
                    Marshal.ReleaseComObject(m_objBooks);
                }

                // Quit ends the Excel instance started above, and releasing the application object
                // lets that process exit once no other reference remains.
                if (m_objExcel != null)
                {
                    m_objExcel.Quit();
                    Marshal.ReleaseComObject(m_objExcel);
                }

            }
            return result;
        }

        #region : PPT TO PDF :
        /// <summary>
        /// This method is used to convert PPT document to PDF
        /// *pathName : PPT File path
        /// *destinationPath : PDfFilePath
        /// </summary>
        /// <param name="p_pptFilePath"></param>
        /// <param name="p_pdfFilePath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertPPTtoPDF(string p_pptFilePath, string p_pdfFilePath)
        {
            // Returns true only when the presentation was opened, exported and closed without an
            // exception; any error is swallowed and gives false.
            bool result = false;
            Microsoft.Office.Interop.PowerPoint.Application objPPT = null;
            try
            {
                // Unlike the Word and Excel methods, this one leaves the application's visibility
                // as it is; the presentation is opened without a window instead.
                objPPT = new Microsoft.Office.Interop.PowerPoint.Application();

                // Open arguments: read-only, not as an untitled copy, and with no window.
                Presentation objPresentation = objPPT.Presentations.Open(p_pptFilePath, MsoTriState.msoTrue, MsoTriState.msoFalse, MsoTriState.msoFalse);

                //Enum PpFixedFormatIntent layout
                //ppFixedFormatIntentPrint = 2 ; ppFixedFormatIntentScreen = 1
                objPresentation.ExportAsFixedFormat(p_pdfFilePath, PpFixedFormatType.ppFixedFormatTypePDF, PpFixedFormatIntent.ppFixedFormatIntentScreen, MsoTriState.msoFalse, PpPrintHandoutOrder.ppPrintHandoutHorizontalFirst, PpPrintOutputType.ppPrintOutputSlides, MsoTriState.msoFalse, null, PpPrintRangeType.ppPrintAll, "", false, false, false, true, true, System.Reflection.Missing.Value);

                // Reaching Close means the export returned. The export arguments ask for the
                // following. The PDF is tuned for the screen and holds slides only. Slides get no
                // frames and hidden slides are left out, while all slides are printed. No document
                // properties, IRM settings or structure tags are included. Missing fonts are drawn
                // as bitmaps, and the output is PDF/A.
                objPresentation.Close();
                objPresentation = null;

                result = true;
            }
            catch (Exception ex1)
            {
            }
            finally
            {
                // PowerPoint is quit whether or not the export worked, so no hidden instance stays.
                if (objPPT != null)
                {
                    objPPT.Quit();
                    objPPT = null;
                }
            }
            return result;

        }
        #endregion

        #region : PDF MERGE :

        /// <summary>
        /// To merge pdf files
        /// </summary>
        /// <param name="p_pdfSourceFiles"></param>
        /// <param name="p_pdfDestFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MergePDFFiles(String p_firstPDfFilePath, String[] p_pdfSourceFiles, String p_pdfDestFile, CreateParams objParams)
        {
            // Redraws every page of p_firstPDfFilePath, then of each readable file in
            // p_pdfSourceFiles in order, onto new pages sized by objParams. It also copies the
            // first file's embedded files as attachments. Returns true once the page loop
            // finishes, and false when the inputs are rejected or something outside the inner
            // handlers throws. Every file in p_pdfSourceFiles is deleted in the finally block
            // whatever the result, while the first file is left alone.
            PdfReader pdfReader = null;
            bool result = false;
            PdfWriter writer = null;
            FileStream stream = null;
            Document doc = null;
            try
            {
                // Requires at least one source file, an existing first file and a non-empty
                // destination. If any of these fails, nothing is written and result stays false,
                // yet the finally block still deletes the source files.
                if ((p_pdfSourceFiles != null && p_pdfSourceFiles.Length > 0)
                    && !String.IsNullOrEmpty(p_firstPDfFilePath) && System.IO.File.Exists(p_firstPDfFilePath)
                    && !String.IsNullOrEmpty(p_pdfDestFile))
                {
                    int counter = 0;
                    int page = 0;

                    // The first reader serves three purposes: its first page, with rotation, sets
                    // the document's starting size, its name tree supplies the attachments below,
                    // and its pages are drawn first.
                    pdfReader = new PdfReader(p_firstPDfFilePath);
                    page = pdfReader.NumberOfPages;

                    //upd for page size
                    doc = new Document(pdfReader.GetPageSizeWithRotation(1));
                    // FileMode.Create replaces an existing destination file.
                    stream = new FileStream(p_pdfDestFile, FileMode.Create);
                    //upd for page size
                    writer = PdfWriter.GetInstance(doc, stream);

                    doc.Open();
                    // Pages are drawn through the writer's direct content, so each imported page
                    // is placed as a template on a fresh page rather than copied with its own page
                    // settings.
                    PdfContentByte cb = writer.DirectContent;

                    #region : UPD as on 04-09-2014 :

                    PdfDictionary catalog;
                    PdfDictionary parms2;
                    PdfArray arr1;
                    int size = 0;
                    PrStream stream2;
                    // Follows the path catalog, then Names, then EmbeddedFiles, then its Names
                    // array; a missing level at any step skips the attachment copy.
                    catalog = pdfReader.Catalog.GetAsDict(PdfName.Names);
                    if (catalog != null)
                    {
                        parms2 = catalog.GetAsDict(PdfName.Embeddedfiles);
                        if (parms2 != null)
                        {
                            arr1 = parms2.GetAsArray(PdfName.Names);
                            if (arr1 != null)
                            {
                                size = arr1.Size;
                                // The Names array alternates a name string and a file
                                // specification, and the extra i++ lands on the odd entries. With
                                // size 4, i becomes 1; the loop step and this one then make it 3;
                                // the next step gives 4 and ends the loop, so entries 1 and 3 are
                                // read.
                                for (int i = 0; i < size; i++)
                                {
                                    i++;
                                    PdfDictionary fs = arr1.GetAsDict(i);
                                    if (fs != null)
                                    {
                                        // EF maps keys such as F or UF to an embedded stream; the
                                        // same key in the file specification gives the file name
                                        // that goes with it.
                                        PdfDictionary refs = fs.GetAsDict(PdfName.EF);
                                        foreach (PdfName key in refs.Keys)
                                        {
                                            try
                                            {
                                                // A key whose stream cannot be read or whose name is
                                                // absent is passed over by the empty catch, and the
                                                // other attachments still go through.
                                                stream2 = (PrStream)PdfReader.GetPdfObject(refs.GetAsIndirectObject(key));

                                                if (stream2 != null)
                                                {
                                                    String name = fs.GetAsString(key).ToString();
                                                    // Only the last path segment of the stored name is
                                                    // kept; it serves as the attachment's description,
                                                    // file name and display name.
                                                    name = System.IO.Path.GetFileName(name);
                                                    writer.AddFileAttachment(name, PdfReader.GetStreamBytes(stream2), name, name);


                                                    stream2 = null;
                                                }
                                            }
                                            catch (Exception ex) { }
                                        }
                                        if (refs != null)
                                        {
                                            refs = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    // counter runs one past the last index, and each pass draws the current
                    // reader's pages and then opens the next readable source. Trace with two
                    // readable sources: pass 0 draws the first file and opens source 0, and pass 1
                    // draws source 0 and opens source 1. Pass 2 draws source 1 and opens nothing,
                    // and counter becomes 3, which ends the loop.
                    while (counter <= p_pdfSourceFiles.Length)
                    {
                        for (int i = 1; i <= page; i++)
                        {
                            // The size is set before each NewPage, so it applies to the page that
                            // follows; a null pdfPageDetails or an unknown name gives A4.
                            switch (objParams.pdfPageDetails?.Paper_Size)
                            {
                                case "A4": doc.SetPageSize(PageSize.A4); break;
                                case "A3": doc.SetPageSize(PageSize.A3); break;
                                case "A5": doc.SetPageSize(PageSize.A5); break;
                                case "B4": doc.SetPageSize(PageSize.B4); break;
                                case "B5": doc.SetPageSize(PageSize.B5); break;
                                case "Letter": doc.SetPageSize(PageSize.Letter); break;
                                case "Tabloid": doc.SetPageSize(PageSize.Tabloid); break;
                                case "Ledger": doc.SetPageSize(PageSize.Ledger); break;
                                case "Legal": doc.SetPageSize(PageSize.Legal); break;
                                case "Executive": doc.SetPageSize(PageSize.Executive); break;
                                default: doc.SetPageSize(PageSize.A4); break;
                            }
                            try
                            {
                                // Margins are set only when all four strings are present. A value
                                // that Convert.ToSingle cannot parse is swallowed, and the margins
                                // already in force stay.
                                if (objParams.pdfPageDetails != null)
                                {
                                    if (!String.IsNullOrEmpty(objParams.pdfPageDetails.Left_Margin) &&
                                    !String.IsNullOrEmpty(objParams.pdfPageDetails.Right_Margin) &&
                                    !String.IsNullOrEmpty(objParams.pdfPageDetails.Top_Margin) &&
                                    !String.IsNullOrEmpty(objParams.pdfPageDetails.Bottom_Margin))
                                        doc.SetMargins(Convert.ToSingle(objParams.pdfPageDetails.Left_Margin), Convert.ToSingle(objParams.pdfPageDetails.Right_Margin),
                                            Convert.ToSingle(objParams.pdfPageDetails.Top_Margin), Convert.ToSingle(objParams.pdfPageDetails.Bottom_Margin));
                                }
                            }
                            catch (Exception ex)
                            { }
                            doc.NewPage();

                            try
                            {
                                // i runs from 1 to the page count, the range PdfReader uses; a
                                // page that fails to import is skipped silently by the catch
                                // below.
                                PdfImportedPage importPage = writer.GetImportedPage(pdfReader, i);

                                // Only the exact string LANDSCAPE rotates. That branch uses matrix
                                // (0, -1, 1, 0, 0, h), which maps a point (x, y) to (y, h - x): a
                                // quarter turn clockwise, shifted up by h. With a rotated height h
                                // of 792, corner (0, 0) lands at (0, 792) and (612, 0) lands at
                                // (0, 180). Every other orientation places the page unchanged at
                                // the origin.
                                if (objParams.pdfPageDetails != null && objParams.pdfPageDetails.Paper_Orientation == "LANDSCAPE")
                                {
                                    cb.AddTemplate(importPage, 0, -1f, 1f, 0, 0, pdfReader.GetPageSizeWithRotation(i).Height);
                                }
                                else
                                {
                                    cb.AddTemplate(importPage, 1f, 0, 0, 1f, 0, 0);
                                }
                            }
                            catch (Exception e2)
                            { }
                        }

                        // Opens the next source that can be read. A file that throws is passed
                        // over by advancing counter, and the break leaves counter on the file just
                        // opened, so the increment below moves past it. Example: if source 0 fails
                        // and source 1 opens, counter goes from 0 to 1 here and to 2 below.
                        while (counter < p_pdfSourceFiles.Length)
                        {
                            try
                            {
                                pdfReader = new PdfReader(p_pdfSourceFiles[counter]);
                                page = pdfReader.NumberOfPages;
                                break;
                            }
                            catch (Exception ex)
                            {
                                counter++;
                            }
                        }
                        counter++;
                    }
                    // Counts as success even when pages or source files were skipped along the
                    // way.
                    result = true;
                }

            }
            catch (Exception e1)
            {
            }
            finally
            {

                // Release order is the document, the reader in use last, the stream, then the
                // writer. All four share one try, so an exception in one step skips the steps
                // after it.
                try
                {
                    if (doc != null)
                    {
                        doc.Close();
                        doc = null;
                    }
                    if (pdfReader != null)
                    {
                        pdfReader.Close();
                        pdfReader = null;
                    }
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                    if (writer != null)
                    {
                        writer.Close();
                        writer = null;
                    }

                }
                catch (Exception exc) { }

                // Runs whether or not the merge worked, including when the preconditions failed.
                // Each delete has its own try, so one failure does not stop the others.
                if (p_pdfSourceFiles != null)
                {
                    foreach (var item in p_pdfSourceFiles)
                    {
                        try
                        {
                            if (File.Exists(item))
                                File.Delete(item);
                        }
                        catch (Exception exc) { }
                    }
                }
            }

            return result;

        }

        #region :OLD CODE:
        /// <summary>
        /// Builds destinationFile from the non-blank entries of sourceFiles, in order, drawing each
        /// page onto a page whose paper size and margins come from p_objPdfSettings. Anything that
        /// throws inside the try gives false. The deletion and filtering before it sit outside the
        /// try, so an exception there, including a null sourceFiles, reaches the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MergeFiles(String destinationFile, String[] sourceFiles, PDFSettings p_objPdfSettings)
        {
            bool result = true;
            FileStream output = null;
            // An existing destination is removed up front, so after a failed merge the old file is
            // gone rather than kept.
            if (System.IO.File.Exists(destinationFile))
                System.IO.File.Delete(destinationFile);
            String[] source = new String[2];
            List<String> sourceFilesnew = new List<String>();

            // Null and whitespace-only entries are dropped: from { "a.pdf", null, " " } only a.pdf
            // remains.
            for (int i = 0; i <= sourceFiles.Length - 1; i++)
            {
                if (sourceFiles[i] != null)
                {
                    if (sourceFiles[i].Trim() != "")
                        sourceFilesnew.Add(sourceFiles[i].ToString());
                }
            }

            if (sourceFilesnew != null)
            {
                // Replaces the two-element array above with one of exactly the kept count. With no
                // entry kept, source is empty, and source[0] below throws, which the catch turns
                // into false.
                source = new String[sourceFilesnew.Count];
                for (int i = 0; i <= sourceFilesnew.Count - 1; i++)
                {
                    source[i] = sourceFilesnew[i].ToString();
                }
            }
            try
            {
                int pageno = 0;
                PdfReader reader1 = new PdfReader(source[pageno]);
                int n = reader1.NumberOfPages;
                Console.WriteLine("There are " + n.ToString() + " pages in the original file.");
                Document document = null;
                // The starting size comes from Paper_Size, with A4 when settings are null or the
                // name is unknown; the same switch runs again before every page below.
                if (p_objPdfSettings != null)
                {
                    switch (p_objPdfSettings.Paper_Size)
                    {
                        case "A4": document = new Document(PageSize.A4); break;
                        case "A3": document = new Document(PageSize.A3); break;
                        case "A5": document = new Document(PageSize.A5); break;
                        case "B4": document = new Document(PageSize.B4); break;
                        case "B5": document = new Document(PageSize.B5); break;
                        case "Letter": document = new Document(PageSize.Letter); break;
                        case "Tabloid": document = new Document(PageSize.Tabloid); break;
                        case "Ledger": document = new Document(PageSize.Ledger); break;
                        case "Legal": document = new Document(PageSize.Legal); break;
                        case "Executive": document = new Document(PageSize.Executive); break;
                        default: document = new Document(PageSize.A4); break;
                    }
                }
                else
                    document = new Document(PageSize.A4);
                output = new FileStream(destinationFile, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document, output);
                PdfDate date = new PdfDate(DateTime.Today);
                document.Open();

                PdfContentByte cb = writer.DirectContent;

                while (pageno < source.Length)
                {
                    int i = 0;

                    // i is raised before it is used, so pages 1 through n are drawn.
                    while (i < n)
                    {
                        i++;
                        switch (p_objPdfSettings?.Paper_Size)
                        {
                            case "A4": document.SetPageSize(PageSize.A4); break;
                            case "A3": document.SetPageSize(PageSize.A3); break;
                            case "A5": document.SetPageSize(PageSize.A5); break;
                            case "B4": document.SetPageSize(PageSize.B4); break;
                            case "B5": document.SetPageSize(PageSize.B5); break;
                            case "Letter": document.SetPageSize(PageSize.Letter); break;
                            case "Tabloid": document.SetPageSize(PageSize.Tabloid); break;
                            case "Ledger": document.SetPageSize(PageSize.Ledger); break;
                            case "Legal": document.SetPageSize(PageSize.Legal); break;
                            case "Executive": document.SetPageSize(PageSize.Executive); break;
                            default: document.SetPageSize(PageSize.A4); break;
                        }
                        // The margins are parsed on every page when settings are given. A value that
                        // cannot be parsed throws, and that makes the whole merge return false.
                        if (p_objPdfSettings != null)
                            document.SetMargins(Convert.ToSingle(p_objPdfSettings.Left_Margin), Convert.ToSingle(p_objPdfSettings.Right_Margin), Convert.ToSingle(p_objPdfSettings.Top_Margin), Convert.ToSingle(p_objPdfSettings.Bottom_Margin));
                        document.NewPage();
                        PdfImportedPage importPage = writer.GetImportedPage(reader1, i);
                        // Pages rotated 90 or 270 degrees both get the quarter-turn matrix (0, -1,
                        // 1, 0, 0, h), where h is the page's rotated height and (x, y) maps to (y,
                        // h - x). Any other rotation is placed unchanged at the origin.
                        int pageRotation = reader1.GetPageRotation(i);
                        if (pageRotation == 90)
                        {
                            cb.AddTemplate(importPage, 0, -1f, 1f, 0, 0, reader1.GetPageSizeWithRotation(i).Height);
                        }
                        else if (pageRotation == 270)
                        {
                            cb.AddTemplate(importPage, 0, -1f, 1f, 0, 0, reader1.GetPageSizeWithRotation(i).Height);
                        }
                        else
                        {
                            cb.AddTemplate(importPage, 1f, 0, 0, 1f, 0, 0);
                        }


                        Console.WriteLine("Processed page " + i.ToString());
                    }
                    // The next reader is opened only while files remain, so the loop leaves with
                    // reader1 on the last file.
                    pageno++;
                    if (pageno < source.Length)
                    {
                        reader1 = new PdfReader(source[pageno]);
                        n = reader1.NumberOfPages;
                        Console.WriteLine("There are " + n.ToString() + " pages in the original file.");
                    }
                }
                // Closing the document makes the writer finish the PDF in the output stream.
                document.Close();
            }
            catch (Exception e2)
            {
                result = false;
                // The partly written file is closed and left on disk, and the method reports
                // false.
                if (output != null) output.Close();
            }
            return result;
        }
        #endregion


        /// <summary>
        /// This methidf is used to merge mutiple PDF files
        /// * REF:  http://stackoverflow.com/questions/4080353/merging-many-pdf-files-into-a-single-with-itextsharp
        /// </summary>
        /// <param name="InFiles"></param>
        /// <param name="OutFile"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Merge(List<string> InFiles, String OutFile)
        {
            // Copies all pages of each input, in list order, into OutFile with PdfCopy, keeping
            // each page's own size. Unlike MergeWithWriterParams, it neither skips nor logs single
            // files: the first file that cannot be read aborts the whole merge. Inputs are never
            // deleted here.
            FileStream stream = null;
            PdfReader reader = null;
            try
            {
                stream = new FileStream(OutFile, FileMode.Create);
                Document doc = new Document();
                PdfCopy pdf = new PdfCopy(doc, stream);
                doc.Open();
                PdfImportedPage page = null;
                // A null InFiles throws here; the catch logs it, closes the stream and deletes the
                // new OutFile.
                foreach (var item in InFiles)
                {
                    reader = new PdfReader(item);
                    // Every page of the input is copied in order. FreeReader then
                    // releases that reader before the next file is opened.
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                        pdf.AddPage(pdf.GetImportedPage(reader, i));
                    pdf.FreeReader(reader);
                    reader.Close();
                    reader = null;
                }

                if (reader != null)
                {
                    reader.Dispose();
                    reader.Close();
                    reader = null;
                }
                // Reached only after every input was copied; the copier, document and stream are
                // released in that order to finish the output.
                if (pdf != null)
                {
                    pdf.Dispose();
                    pdf.Close();
                    pdf = null;
                }
                if (doc != null)
                {
                    doc.Dispose();
                    doc.Close();
                    doc = null;
                }
                if (stream != null)
                {
                    stream.Dispose();
                    stream.Close();
                    stream = null;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error(ex.Message);
                MessageClass.ObjLogger.Error(ex.StackTrace);
                // A failed merge still releases the open input, and the unfinished output file is
                // removed, so callers do not take it for a merged file.
                if (reader != null) reader.Close();
                if (stream != null) { stream.Close(); File.Delete(OutFile); }
            }

        }
        #endregion

        /// <summary>
        /// This method is used to convert Image document to PDF
        /// *p_imageFilePath : Image File path
        /// *p_pdfFilePath : PDfFilePath
        /// 
        /// * Ref: http://stackoverflow.com/questions/68339/cannot-adorn-figure-in-itextsharp-1-2-0
        /// </summary>
        /// <param name="p_imageFilePath"></param>
        /// <param name="p_pdfFilePath"></param>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertImageToPDF(string p_imageFilePath, string p_pdfFilePath)
        {
            // Places one image at half size on a default iTextSharp page and writes it to
            // p_pdfFilePath. Returns true only when the image was added and the document and
            // writer then closed without error.
            iTextSharp.text.Document doc = new iTextSharp.text.Document();
            bool result = false;
            PdfWriter writer = null;
            FileStream stream = null;
            try
            {
                // FileMode.Create replaces any existing PDF at that path.
                stream = new FileStream(p_pdfFilePath, FileMode.Create);
                writer = PdfWriter.GetInstance(doc, stream);
                doc.Open();

                // GetInstance loads the image from the path. An unreadable or unsupported file
                // throws and result stays false, after which the finally block closes a document
                // that has no page.
                iTextSharp.text.Image jpg = iTextSharp.text.Image.GetInstance(p_imageFilePath);
                // 50 percent halves both sides: an image of 800 by 600 units is drawn at 400 by
                // 300 points.
                jpg.ScalePercent(50f);
                doc.Add(jpg);
                result = true;
            }
            catch (Exception e1)
            {
            }
            finally
            {
                // The document is closed before the writer, so the page is written out first; a
                // failure in either step is handled below.
                try
                {
                    doc.Close();
                    if (writer != null)
                    {
                        writer.Close();
                    }
                }
                catch (Exception e2)
                {
                    // A document without a page cannot be written: false is returned and the
                    // output file is released.
                    result = false;
                    if (stream != null) stream.Close();
                }
            }
            return result;
        }


        /// <summary>
        /// Writes p_text as one paragraph in iTextSharp's default font, which wraps within the page
        /// margins and flows onto further pages as needed. Returns true only when the document and
        /// writer close without error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTextToPDF(string p_text, string p_pdfFilePath)
        {
            iTextSharp.text.Document doc = null;
            bool result = false;
            PdfWriter writer = null;
            FileStream stream = null;
            try
            {
                doc = new iTextSharp.text.Document();
                // FileMode.Create replaces any existing PDF at that path.
                stream = new FileStream(p_pdfFilePath, FileMode.Create);
                writer = PdfWriter.GetInstance(doc, stream);
                doc.Open();

                doc.Add(new iTextSharp.text.Paragraph(p_text));
                result = true;
            }
            catch (Exception e1)
            {
            }
            finally
            {
                try
                {
                    // doc was built before anything else that could throw, so it can be closed
                    // here even after an early failure; closing it writes the text page through
                    // the writer.
                    doc.Close();

                    if (writer != null)
                    {
                        writer.Close();
                        writer = null;
                    }
                }
                catch (Exception e2)
                {
                    // An empty text gives a document without a page, which cannot be written:
                    // false is returned and the output file is released.
                    result = false;
                    if (stream != null) stream.Close();
                }
            }
            return result;
        }
    }


}
