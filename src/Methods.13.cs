/*
 * Combines PDFs and turns email messages and HTML into PDF-ready content, using iTextSharp for
 * merging and Aspose for mail, Word and PDF work. Merge_Multiple_Pdf reads the PDFs in a folder in
 * creation-time order and copies their pages into one document. It passes each source through
 * GetAttachments_From_Pdf to save its embedded files into a scratch subfolder, then embeds those
 * files in the merged result. It then deletes the sources and renames the merged file after the
 * folder. MSG_to_HTML turns a mail message into one HTML string with a header table, saved
 * attachments and rewritten inline image links. HTMLToPDFromHtmlString_FromAspose loads HTML,
 * applies margins, paper, orientation and header/footer text through ApplyPDFPageSettings and
 * SetHeader_Footer, and saves a PDF under a random name.
 */
using TORTEZA.Writer.SysWriterCommon;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace PDFWriter
{
    internal partial class Methods
    {
        /// <summary>
        /// Merges the *.pdf files directly inside p_destinationPath into one file and replaces the
        /// sources with it. Everything runs inside one try, so any failure, including the rethrow
        /// from the close step, ends in the log at the bottom and is never thrown to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Merge_Multiple_Pdf(string p_destinationPath, bool SaveAttachOnPin, string SourceFolderName)
        {

            string DestinationFilePath = null;
            int tempSortIndex = 0;
            string method = "MergePdf";
            try
            {

                List<string> sourceFiles = new List<string>();
                DirectoryInfo di = new DirectoryInfo(p_destinationPath);
                // Sorting by CreationTime puts the oldest file's pages first in the merged output.
                // The listing is taken before the output stream below creates Merge.pdf, so a
                // newly created output file is not among the sources.
                FileInfo[] destFiles = di.GetFiles("*.pdf").OrderBy(f => f.CreationTime).ToArray();

                foreach (FileInfo pdffiles in destFiles)
                {

                    sourceFiles.Add(pdffiles.FullName);
                }


                iTextSharp.text.pdf.PdfReader pdfReader = null;
                iTextSharp.text.Document sourceDocument = null;
                iTextSharp.text.pdf.PdfCopy pdfCopyProvider = null;
                iTextSharp.text.pdf.PdfImportedPage importedPage = null;
                string[] bookmarksRelatviePgNo = new string[] { };

                // The merge is first written under the fixed name Merge.pdf in the same folder and
                // renamed only at the end. Attachments taken from the sources are collected in the
                // PDF_Attachments subfolder.
                DestinationFilePath = p_destinationPath + "\\Merge.pdf";
                string AttachmentSavepath = p_destinationPath + "\\PDF_Attachments";


                sourceDocument = new iTextSharp.text.Document();
                // FileMode.Create truncates any existing Merge.pdf. PdfCopy copies whole pages as
                // they are, and the document must be opened before the first page is added.
                FileStream stream = new FileStream(DestinationFilePath, FileMode.Create);
                pdfCopyProvider = new iTextSharp.text.pdf.PdfCopy(sourceDocument, stream);
                sourceDocument.Open();

                for (int f = 0; f < sourceFiles.Count; f++)
                {
                    pdfReader = new iTextSharp.text.pdf.PdfReader(sourceFiles[f]);
                    tempSortIndex++;
                    // Attachments are taken from each source before its pages are copied. By the
                    // end of the loop the scratch folder holds the embedded files of every source
                    // processed.
                    if (SaveAttachOnPin)
                        GetAttachments_From_Pdf(sourceFiles[f], AttachmentSavepath, f, false);
                    string[] relPgnoArray = new string[] { };

                    relPgnoArray = null;
                    if (f <= bookmarksRelatviePgNo.Length)
                    {
                        if (bookmarksRelatviePgNo.Length != 0)
                        {
                            try
                            {
                                relPgnoArray = bookmarksRelatviePgNo[f].Split(' ');
                            }
                            catch (Exception)
                            {
                                relPgnoArray = null;
                            }
                        }
                    }

                    // iTextSharp page numbers are 1-based, so the loop runs from 1 to
                    // NumberOfPages inclusive.
                    for (int page = 1; page <= pdfReader.NumberOfPages; page++)
                    {

                        importedPage = pdfCopyProvider.GetImportedPage(pdfReader, page);
                        pdfCopyProvider.AddPage(importedPage);


                    }
                    pdfReader.Close();

                    relPgnoArray = null;

                }

                //attach files to pdf package
                if (Directory.Exists(AttachmentSavepath))
                {
                    // Every file in the scratch folder is embedded into the merged PDF as a
                    // document-level attachment, named by its file name alone.
                    string[] atachedFiles = Directory.GetFiles(AttachmentSavepath);
                    foreach (string filePath in atachedFiles)
                    {
                        PdfFileSpecification fs = PdfFileSpecification.FileEmbedded(pdfCopyProvider, filePath.ToString(), Path.GetFileName(filePath), null);
                        pdfCopyProvider.AddFileAttachment(fs);
                        fs = null;
                    }
                }


                try
                {
                    // Closing the document finishes writing the PDF to the stream. If it throws,
                    // the rethrow below lands in the outer catch, which only logs it.
                    sourceDocument.Close();
                }
                catch (Exception ex)
                {
                    // A merge that did not close is not kept, and the source PDFs are not deleted.
                    stream.Close();
                    File.Delete(DestinationFilePath);
                    throw;
                }


                // This cleanup runs only after a successful close: the scratch attachments folder
                // and every source PDF are deleted, leaving the merged file in place of the
                // sources.
                if (System.IO.Directory.Exists(AttachmentSavepath))
                {
                    System.IO.Directory.Delete(AttachmentSavepath, true);
                }
                foreach (string tmpFile in sourceFiles)
                    File.Delete(tmpFile);

                if (stream != null)
                {
                    stream.Close();
                    pdfCopyProvider.Close();
                }
                // The merged file is renamed after the last segment of p_destinationPath, with
                // everything from the last ".PST" cut off; the check is case-sensitive. For a
                // folder named Box.PST the result is Box.pdf inside that same folder. If getting
                // the name throws, a fixed fallback name is used. If the move fails, for example
                // because the target file already exists, a message box is shown and Merge.pdf
                // stays as it is.
                FileInfo oldFile = new FileInfo(DestinationFilePath);

                if (oldFile.Exists)
                {
                    try
                    {
                        string FileName = null;
                        if (p_destinationPath != null)
                        {
                            try
                            {
                                FileName = Path.GetFileName(p_destinationPath);
                                if (FileName.Contains(".PST")) FileName = FileName.Substring(0, FileName.LastIndexOf(".PST"));
                            }
                            catch (Exception ex)
                            {
                                FileName = "PrinoVex";
                            }
                        }

                        oldFile.MoveTo(p_destinationPath + "\\" + FileName + ".pdf");
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("merge PDF File not Move ");
                    }


                }



            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->" + method + " :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
        }


        /// <summary>
        /// Saves the document-level embedded files of the PDF at p_strSourcepath into
        /// p_AttachmentSavepath. It walks from the catalog to Names, then EmbeddedFiles, then that
        /// dictionary's Names array, whose entries alternate name strings and file specification
        /// dictionaries. The reader is opened outside the try, so an unreadable source throws to
        /// the caller. Later errors are swallowed. The save folder is created only when the PDF has
        /// an EmbeddedFiles dictionary.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetAttachments_From_Pdf(string p_strSourcepath, string p_AttachmentSavepath, int p_index = 0, bool p_flag = false)
        {

            string method = "GetAttachments";
            PdfDictionary catalog = null;
            PdfDictionary names = null;
            PdfDictionary documentNames = null;
            PdfDictionary fileSpec = null;
            PdfDictionary refs = null;
            iTextSharp.text.pdf.PdfReader reader = null;

            string attachedFile = "";
            string newDumpFilePath = "";
            iTextSharp.text.pdf.PrStream stream = null;
            reader = new iTextSharp.text.pdf.PdfReader(p_strSourcepath);
            try
            {
                catalog = reader.Catalog;
                names = (PdfDictionary)PdfReader.GetPdfObject(catalog.Get(PdfName.Names));
                if (names != null)
                {
                    documentNames = (PdfDictionary)PdfReader.GetPdfObject(names.Get(PdfName.Embeddedfiles));
                    if (documentNames != null)
                    {
                        if (!Directory.Exists(p_AttachmentSavepath))
                        {
                            Directory.CreateDirectory(p_AttachmentSavepath);
                        }


                        PdfArray documentNamesList = documentNames.GetAsArray(PdfName.Names);

                        try
                        {
                            for (int r = 0; r < documentNamesList.Size; r++)
                            {
                                // The extra increment moves r from a name entry at an even index
                                // to the file specification that follows it. The loop's own
                                // increment then lands on the next name. For an array [n0, s0, n1,
                                // s1], r takes the values 1 and 3.
                                r = r + 1;
                                fileSpec = documentNamesList.GetAsDict(r);
                                refs = fileSpec.GetAsDict(PdfName.EF);
                                try
                                {
                                    // EF maps keys such as /F or /UF to the embedded stream, and
                                    // the same key is used to read the file name string from the
                                    // specification. A specification carrying both keys is
                                    // therefore written once per key, and the second copy gets an
                                    // index suffix.
                                    foreach (PdfName key in refs.Keys)
                                    {
                                        stream = (PrStream)PdfReader.GetPdfObject(refs.GetAsIndirectObject(key));
                                        newDumpFilePath = "";
                                        attachedFile = "";

                                        // Path.GetFileName drops any folder part stored in the
                                        // name, so the file lands directly in the save folder. A
                                        // specification without that name string fails the cast,
                                        // and the inner catch skips the rest of that
                                        // specification.
                                        attachedFile = Path.GetFileName(((PdfString)fileSpec.GetAsString(key)).ToString());
                                        // An attachment whose name is already taken in the directory gets
                                        // the index appended so that attachments with the same name are all kept.
                                        DirectoryInfo dir = new DirectoryInfo(p_AttachmentSavepath);
                                        FileInfo[] info = dir.GetFiles();
                                        for (int i = 0; i < info.Length; i++)
                                        {
                                            if (info[i].Name.Equals(attachedFile))
                                            {
                                                // i is the clashing file's position in the directory
                                                // listing, not a counter. If report.pdf is the third
                                                // entry (i = 2), the new name is report2.pdf, and
                                                // later entries in the same pass are compared with
                                                // the changed name.
                                                attachedFile = Path.GetFileNameWithoutExtension(attachedFile) + i + Path.GetExtension(attachedFile);
                                            }
                                        }

                                       
                                        newDumpFilePath = p_AttachmentSavepath + "\\" + attachedFile;
                                        // GetStreamBytes returns the decoded stream content, and
                                        // WriteAllBytes replaces any file already at the computed
                                        // path.
                                        byte[] xy = PdfReader.GetStreamBytes(stream);
                                        File.WriteAllBytes(newDumpFilePath, xy);

                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                                }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                reader.Close();
                reader.Dispose();
                reader = null;

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Converts an HTML string into a PDF file in the temp storage folder and returns its path
        /// through p_savedPdf. The HTML is encoded as UTF-8 and loaded with default
        /// HtmlLoadOptions, then page settings are applied. Save picks the PDF format from the .pdf
        /// extension. A GUID file name gives each call its own output file. On any exception the
        /// method returns false and p_savedPdf stays empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HTMLToPDFromHtmlString_FromAspose(string html, TORTEZA.Writer.CreateParams objWriterParam, out string p_savedPdf)
        {
            bool flag = true;
            byte[] byteArray = null;
            string savefilepath = null;
            p_savedPdf = string.Empty;
            Aspose.Words.Loading.HtmlLoadOptions hlo = null;
            Aspose.Words.Document htmldocument = null;
            try
            {

                savefilepath = objWriterParam.TempStorageFolderPath + "\\" + Guid.NewGuid().ToString() + ".pdf";

                byteArray = System.Text.Encoding.UTF8.GetBytes(html);
                hlo = new Aspose.Words.Loading.HtmlLoadOptions();
                using (MemoryStream stream = new MemoryStream(byteArray))
                {
                    htmldocument = new Aspose.Words.Document(stream, hlo);
                }

                // Page settings have to be applied before Save, because the PDF layout is produced
                // when the document is saved.
                ApplyPDFPageSettings(htmldocument, objWriterParam);
                htmldocument.Save(savefilepath);
                p_savedPdf = savefilepath;

            }

            catch (Exception ex)
            {
                flag = false;
                MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString_FromAspose Trying to export again with modifying network paths in body :: ", ex);
                MessageClass.ObjLogger.Error(("Stack Strace :: " + ex.StackTrace));

            }
            finally
            {
                if (byteArray != null) byteArray = null;
                if (html != null) html = null;
                if (hlo != null) hlo = null;
                if (htmldocument != null) htmldocument = null;
            }


            return flag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PdfPageSettingsFromAspose(string outputfilepath)
        {
            Aspose.Words.Document htmldocumentUpdated = new Aspose.Words.Document(outputfilepath);
        }

        /// <summary>
        /// Copies margins, orientation and paper size from pdfPageDetails onto the PageSetup of
        /// each section, then calls SetHeader_Footer for that section. An empty margin string, or a
        /// null orientation or size, leaves that section's existing value. A margin that
        /// float.Parse rejects throws, is logged, and stops processing of the remaining sections.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyPDFPageSettings(Aspose.Words.Document htmlDocument, TORTEZA.Writer.CreateParams objWriterParam)
        {
            Aspose.Words.PageSetup ps = null;
            string method = "ApplyPDFPageSettings";

            try
            {

                foreach (Aspose.Words.Node node in htmlDocument.Sections)
                {
                    Aspose.Words.Section section = (Aspose.Words.Section)node;
                    ps = section.PageSetup;

                    if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Bottom_Margin))
                        ps.BottomMargin = (float.Parse(objWriterParam.pdfPageDetails.Bottom_Margin) * 0.0393701) * 72;

                    if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Left_Margin))
                        ps.LeftMargin = (float.Parse(objWriterParam.pdfPageDetails.Left_Margin) * 0.0393701) * 72;

                    if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Right_Margin))
                        ps.RightMargin = (float.Parse(objWriterParam.pdfPageDetails.Right_Margin) * 0.0393701) * 72;

                    if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Top_Margin))
                        ps.TopMargin = (float.Parse(objWriterParam.pdfPageDetails.Top_Margin) * 0.0393701) * 72;

                    if (objWriterParam.pdfPageDetails.Paper_Orientation != null)
                    {
                        // Only the exact text "Landscape" selects landscape. Any other non-null
                        // value, including a different letter case, falls back to portrait.
                        switch (objWriterParam.pdfPageDetails.Paper_Orientation.ToString())
                        {
                            case "Portrait":
                                ps.Orientation = Aspose.Words.Orientation.Portrait;
                                break;
                            case "Landscape":
                                ps.Orientation = Aspose.Words.Orientation.Landscape;
                                break;
                            default:
                                ps.Orientation = Aspose.Words.Orientation.Portrait;
                                break;
                        }
                    }

                    if (objWriterParam.pdfPageDetails.Paper_Size != null)
                    {
                        // Size names are compared in lower case, so "A4" and "a4" both match.
                        // Unknown sizes fall back to A4.
                        switch (objWriterParam.pdfPageDetails.Paper_Size.ToLower())
                        {
                            case "letter":
                                ps.PaperSize = Aspose.Words.PaperSize.Letter;
                                break;
                            case "a4":
                                ps.PaperSize = Aspose.Words.PaperSize.A4;
                                break;
                            case "a3":
                                ps.PaperSize = Aspose.Words.PaperSize.A3;
                                break;
                            default:
                                ps.PaperSize = Aspose.Words.PaperSize.A4;
                                break;
                        }
                    }

                    // SetHeader_Footer is called once for each section and receives that section's
                    // PageSetup along with the whole document.
                    this.SetHeader_Footer(htmlDocument, objWriterParam, ps);
                }

            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->" + method + " :: ", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetHeader_Footer()
        {
            Aspose.Pdf.Document documentPdf = new Aspose.Pdf.Document(@"C:\Users\User.A\Desktop\Sample\我們正在 123225 我們正在測試中國人物 것입니다.pdf");
            Aspose.Pdf.TextStamp headerText = new Aspose.Pdf.TextStamp("Header Text");
            Aspose.Pdf.TextStamp footerText = new Aspose.Pdf.TextStamp("Footer text");

            headerText.TopMargin = 10;
            headerText.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
            headerText.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Top;

            footerText.BottomMargin = 10;
            footerText.HorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
            footerText.VerticalAlignment = Aspose.Pdf.VerticalAlignment.Bottom;

            foreach (Aspose.Pdf.Page pag in documentPdf.Pages)
            {
                pag.AddStamp(headerText);
                pag.AddStamp(footerText);
            }
            documentPdf.Save(@"C:\Users\User.A\Desktop\Sample\PdfHeaderFooterText3.pdf");
        }

        /// <summary>
        /// Turns on separate first-page and odd/even headers and footers, then writes the same
        /// header text into all three header kinds and the same footer text into all three footer
        /// kinds. Every page therefore carries them, whichever variant it uses. Errors are caught
        /// and logged, including an InvalidCastException when pdfPageDetails is not a PDFSettings2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetHeader_Footer(Aspose.Words.Document htmlDocument, TORTEZA.Writer.CreateParams objWriterParam, Aspose.Words.PageSetup ps)
        {
            string method = "SetHeader_Footer";
         Aspose.Words.DocumentBuilder builder = null;
            try
            {
                ps.DifferentFirstPageHeaderFooter = true;
                ps.DifferentFirstPageHeaderFooter = true;
                ps.OddAndEvenPagesHeaderFooter = true;

                // PageSetup distances are in points, measured from the page edge to the header and
                // to the footer.
                ps.HeaderDistance = 25;
                ps.FooterDistance = 15;
            
                // A new DocumentBuilder starts at the beginning of the document, so the line break
                // below is inserted there. The font settings made after it apply to the header and
                // footer text written next.
                builder = new Aspose.Words.DocumentBuilder(htmlDocument);
                builder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Left;
                
                builder.InsertBreak(Aspose.Words.BreakType.LineBreak);
                builder.Font.Name = objWriterParam.pdfPageDetails.Font_Family;
                builder.Font.Bold = true;
                builder.Font.Size = 14;

                // MoveToHeaderFooter creates the header or footer if it does not exist yet and
                // puts the cursor in it, so each Write fills one variant.
                builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.HeaderFirst);
                builder.Write(((PDFSettings2)objWriterParam.pdfPageDetails).PageHeaderText);

                builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.HeaderEven);
                builder.Write(((PDFSettings2)objWriterParam.pdfPageDetails).PageHeaderText);

                builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.HeaderPrimary);
                builder.Write(((PDFSettings2)objWriterParam.pdfPageDetails).PageHeaderText);

                builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.FooterFirst);
                builder.Write(((PDFSettings2)objWriterParam.pdfPageDetails).PageFooterText);

                builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.FooterEven);
                builder.Write(((PDFSettings2)objWriterParam.pdfPageDetails).PageFooterText);

                builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.FooterPrimary);
                builder.Write(((PDFSettings2)objWriterParam.pdfPageDetails).PageFooterText);


            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->" + method + " :: ", ex);
            }
        }

        /// <summary>
        /// Builds an HTML view of the message file: a header table with From, Sent, To, Cc, Bcc,
        /// Subject and attachment names, followed by the message body. Attachments are saved into
        /// tempFolder so that images can be referenced by local path. Returns false when the file
        /// is missing or when an exception is thrown and logged, and htmlContent is then empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MSG_to_HTML(out string htmlContent, string msgFile, TORTEZA.Writer.CreateParams objWriterParam, string tempFolder)
        {
            string method = "MSG_to_HTML";
            bool flag = true;
            StringBuilder body = null;
            Random r = new Random();
            htmlContent = string.Empty;
            StringBuilder attachlist = new StringBuilder();
            string temp = string.Empty;

            try
            {
                // A null or empty path skips this check and goes straight to Load, whose exception
                // is caught below.
                if (!string.IsNullOrEmpty(msgFile) && !File.Exists(msgFile))
                {
                    return false;
                }


                var msg = Aspose.Email.MailMessage.Load(msgFile);
                if (msg == null)
                    return false;
                // The HTML body is preferred. The plain-text body is used only when no HTML body
                // is present, with each newline turned into <br> so the line breaks survive in
                // HTML.
                if (msg.IsBodyHtml)
                {
                    temp = msg.HtmlBody;
                }
                if (string.IsNullOrEmpty(temp) && !string.IsNullOrEmpty(msg.Body))
                    temp = "<html> <meta http-equiv=\"content-type\" content=\"text/html\"; charset=\"utf-8\"/>" + msg.Body.Replace("\n", "<br>") + "</html>";

                body = new StringBuilder();
                body.Append("<html><body> <meta http-equiv=\"content-type\" content=\"text/html\"; charset=\"utf-8\"/><font face=\"Courier New,Arial\" size=4>");

                // Append from
                body.Append("<table>");

                if (msg.From != null)
                    body.Append("<tr><td style = 'vertical-align:top;'><b>From:</b> </td><td>" + _FormatHtmlTag(msg.From.ToString()) + "</td></tr>");

                // msg.Date.ToString() formats the date with the current culture.
                body.Append("<tr><td><b>Sent:</b> </td><td>" + _FormatHtmlTag(msg.Date.ToString()) + "</td></tr>");

                // Recipiants
                body.Append("<tr><td style = 'vertical-align:top;'><b>To:</b> </td>");
                foreach (Aspose.Email.MailAddress add in msg.To)
                {
                    // When the display name and the address match after angle brackets are removed
                    // and both are lower-cased, only the display name is shown. Otherwise both are
                    // written one after the other. A recipient with only an address shows the
                    // address; any other recipient shows its display name, which may be empty. The
                    // Cc and Bcc loops below follow the same rules.
                    if (!string.IsNullOrEmpty(add.DisplayName) && !string.IsNullOrEmpty(add.Address))
                    {
                        string tempdisplayname = add.DisplayName.Replace("<", "").ToLower();
                        tempdisplayname = tempdisplayname.Replace(">", "");

                        string tempAddrr = add.Address.Replace("<", "").ToLower();
                        tempAddrr = tempAddrr.Replace(">", "");

                        if (tempdisplayname.Equals(tempAddrr))
                        {
                            body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + "</td>");
                        }
                        else
                            body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + _FormatHtmlTag(add.Address) + "</td>");
                    }
                    else if (!string.IsNullOrEmpty(add.Address))
                    {
                        body.Append("<td>" + _FormatHtmlTag(add.Address) + "</td>");
                    }
                    else
                        body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + "</td>");
                }
                body.Append("</tr>");
                body.Append("<br>");

                // Cc recipients
                body.Append("<tr><td style = 'vertical-align:top;'><b>Cc:</b> </td>");
                foreach (Aspose.Email.MailAddress add in msg.CC)
                {
                    if (!string.IsNullOrEmpty(add.DisplayName) && !string.IsNullOrEmpty(add.Address))
                    {
                        string tempdisplayname = add.DisplayName.Replace("<", "").ToLower();
                        tempdisplayname = tempdisplayname.Replace(">", "");

                        string tempAddrr = add.Address.Replace("<", "").ToLower();
                        tempAddrr = tempAddrr.Replace(">", "");

                        if (tempdisplayname.Equals(tempAddrr))
                        {
                            body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + "</td>");
                        }
                        else
                            body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + _FormatHtmlTag(add.Address) + "</td>");
                    }
                    else if (!string.IsNullOrEmpty(add.Address))
                    {
                        body.Append("<td>" + _FormatHtmlTag(add.Address) + "</td>");
                    }
                    else
                        body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + "</td>");
                }
                body.Append("</tr>");
                body.Append("<br>");

                // Bcc recipients
                body.Append("<tr><td style = 'vertical-align:top;'><b>Bcc:</b> </td>");
                foreach (Aspose.Email.MailAddress add in msg.Bcc)
                {
                    if (!string.IsNullOrEmpty(add.DisplayName) && !string.IsNullOrEmpty(add.Address))
                    {
                        string tempdisplayname = add.DisplayName.Replace("<", "").ToLower();
                        tempdisplayname = tempdisplayname.Replace(">", "");

                        string tempAddrr = add.Address.Replace("<", "").ToLower();
                        tempAddrr = tempAddrr.Replace(">", "");

                        if (tempdisplayname.Equals(tempAddrr))
                        {
                            body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + "</td>");
                        }
                        else
                            body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + _FormatHtmlTag(add.Address) + "</td>");
                    }
                    else if (!string.IsNullOrEmpty(add.Address))
                    {
                        body.Append("<td>" + _FormatHtmlTag(add.Address) + "</td>");
                    }
                    else
                        body.Append("<td>" + _FormatHtmlTag(add.DisplayName) + "</td>");
                }
                body.Append("</tr>");
                body.Append("<br>");
                if (!string.IsNullOrEmpty(msg.Subject))
                    body.Append("<tr><td style = 'vertical-align:top;'><b>Subject:</b> </td><td>" + _FormatHtmlTag(msg.Subject.ToString()) + "</td></tr>");
                else
                    body.Append("<tr><td style = 'vertical-align:top;'><b>Subject:</b> </td><td></td></tr>");
                // Attachment
                Aspose.Email.AttachmentCollection coll = msg.Attachments;
                int count = coll.Count;
                if (count > 0)
                {
                    if (!Directory.Exists(tempFolder)) Directory.CreateDirectory(tempFolder);
                    body.Append("<tr><td style = 'vertical-align:top;'><b>Attachments:</b></td>");
                    for (int i = 0; i < count; i++)
                    {
                        string attachName = null;
                        Aspose.Email.Attachment at = coll[i];

                        if (!string.IsNullOrEmpty(at.Name))
                            attachName = at.Name;
                        else
                            attachName = "Attach";
                        // An attachment named winmail.dat, compared case-sensitively, is skipped
                        // entirely: it is not saved, not listed and not used for image links.
                        if (string.Compare(attachName, "winmail.dat") == 0)
                            continue;
                        // Only the file name part is kept, so the attachment is written directly
                        // into tempFolder. Two attachments with the same name map to the same
                        // path.
                        attachName = Path.GetFileName(attachName);
                        string path;
                        path = string.Format(@"{0}\{1}", tempFolder, attachName);

                        at.Save(path);

                        if (i == count - 1)
                            attachlist.Append("<font color='blue'><u>" + attachName + "</u></font>");
                        else
                            attachlist.Append("<font color='blue'><u>" + attachName + "</u></font>,");
                        //IMP part to embed inline attachments
                        if (!string.IsNullOrEmpty(at.ContentId) && at.ContentId.Length > 0)
                        {
                            // References of the form cid:<ContentId> in the body are replaced with
                            // the saved file's path, so an inline image points at the file just
                            // written.
                            temp = temp.Replace("cid:" + at.ContentId, path);
                        }
                        // embedded images
                        else if (string.Compare(at.ContentType.MediaType, 0, "image/", 0, "image/".Length, true) == 0)
                        {
                            // An image attachment without a content id is appended after a
                            // horizontal rule at the end of the body. The media-type prefix test
                            // ignores case, so IMAGE/PNG also matches.
                            temp += string.Format("<hr><img src=\"{0}\">", path);
                        }
                    }
                }

                body.Append("<td>" + attachlist.ToString() + "</td>");
                body.Append("</tr>");
                body.Append("</table>");

                // Group 1 captures a meta tag up to its charset value and group 2 captures the
                // value. Replacing with "$1utf-8" rewrites every declared charset, so
                // charset="windows-1252" becomes charset="utf-8".
                var rgx = new System.Text.RegularExpressions.Regex("(<meta[^>]*charset[ \t]*=[ \t\"]*)([^<> \r\n\"]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
                temp = rgx.Replace(temp, "$1utf-8");
                //Check for charset
                if (!rgx.IsMatch(temp))
                {
                    body.Insert(0, "<meta HTTP-EQUIV=\"Content-Type\" Content=\"text-html; charset=utf-8\">");
                }

                // ProcessTags is applied to the message body only; the generated header table is
                // joined on afterwards and does not pass through it.
                temp = ProcessTags(temp);
                // The body is wrapped in a span at most 700px wide with word wrapping, so long
                // unbroken text is wrapped instead of widening the page.
                temp = body.ToString() + "<hr><span style='max-width:700px;word-wrap:break-word;'>" + temp + "</span></table></body></html>";

                htmlContent = temp;
                msg.Dispose();
                body = null;
            }
            catch (Exception ex)
            {
                flag = false;
                 MessageClass.ObjLogger.Error("Methods->" + method + " :: ", ex);
            }
            return flag;
        }
    }


}
