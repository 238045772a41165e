/*
 * Turns mail files and office documents into PDF output, using MailBee for mail parsing, Aspose
 * for documents, iTextSharp for page rotation and Chilkat for raw headers. For mail, a .msg file
 * is first converted to a sibling .eml file and processed again. An .eml file is rendered as an
 * HTML header table plus body: attachments are saved to a temp folder, inline images are pointed
 * at the saved copies, and the HTML goes to HTMLToPDFromHtmlString, whose output path is added to
 * f_objFilesLst. The first attached .eml or .msg is then rendered the same way. GetEmlAttachments
 * walks nested messages depth-first and collects every saved attachment path into the caller's
 * list.
 */
using System;
using TORTEZA;
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using log4net;
using SautinSoft;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using IWriter = TORTEZA.Writer.IWriter;
using System.Text;
using System.Security.Cryptography;
using MailBee.Mime;
using Attachment = MailBee.Mime.Attachment;
using System.Diagnostics;
using System.Management;
using System.Runtime.CompilerServices;
using NReco.PdfGenerator;
using Aspose.Words;

namespace PDFWriter
{
    partial class Methods
    {
        /// <summary>
        /// Renders one mail file to HTML and then to PDF. It returns true unless an exception is
        /// caught, and sets htmlContent to the full assembled page even when PDF creation itself
        /// fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool _GenerateHtmlForEmail_newdemo(out string htmlContent, string emlFile, CreateParams objWriterParam, string tempFolder, bool p_MailBee)
        {
            bool bRes = true;
            StringBuilder sb = null;
            Random rnd = new Random();
            htmlContent = string.Empty;
            MailBee.Mime.MailMessage mailmsg = null;

            StringBuilder lblAttach = new StringBuilder();
            List<string> lstNames = new List<string>();
            // The cast runs before the try block, so a generic message item that is not a Mail
            // throws to the caller instead of returning false.
            Mail tmpmailmsg = (Mail)objWriterParam.objGenericMsgItem;
            try
            {
                // For .msg input, an .eml file with the same base name is written beside it, for
                // example C:\in\a.msg gives C:\in\a.eml. The method then calls itself on that file
                // and returns its result, so nothing below runs for the .msg itself.
                if (emlFile.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        string msgPath = Path.GetDirectoryName(emlFile);
                        string emlPath = msgPath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(emlFile) + ".eml";
                        // Convert msg to eml
                        MailBee.Outlook.MsgConvert.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
                        MailBee.Outlook.MsgConvert converter = null;
                        converter = new MailBee.Outlook.MsgConvert();
                        converter.MsgAsUnicode = true;
                        converter.MsgToEml(emlFile, emlPath);
                        converter = null;
                        bRes = _GenerateHtmlForEmail_newdemo(out htmlContent, emlPath, objWriterParam, tempFolder, p_MailBee);
                        emlPath = null;
                        return bRes;
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion is logged and reported as false without building any
                        // HTML.
                        MessageClass.ObjLogger.Error("Methods->_GenerateHtmlForEmail_newdemo :: ", ex);
                        return false;
                    }

                }

                mailmsg = new MailBee.Mime.MailMessage();
                mailmsg.LoadMessage(emlFile);
                string strBody = mailmsg.BodyHtmlText;

                // When there is no HTML body, the plain text is wrapped in html tags with each
                // newline turned into a br tag, so "a\nb" becomes "<html>a<br>b</html>".
                if (string.IsNullOrEmpty(strBody) && !string.IsNullOrEmpty(mailmsg.BodyPlainText))
                    strBody = "<html>" + mailmsg.BodyPlainText.Replace("\n", "<br>") + "</html>";

                sb = new StringBuilder();
                // Every header value is passed through _FormatHtmlTag before it is placed in a
                // table cell.
                sb.Append("<html><body><font face=\"Courier New,Arial\" size=4>");
                sb.Append("<table>");
                sb.Append("<tr><td style = 'vertical-align:top;'><b>From:</b> </td><td>" + _FormatHtmlTag(mailmsg.From.ToString()) + "</td></tr>");
                sb.Append("<tr><td><b>Sent:</b> </td><td>" + _FormatHtmlTag(mailmsg.Date.ToString()) + "</td></tr>");
                var to = mailmsg.To;
                int itemCount = to.Count;
                sb.Append("<tr><td style = 'vertical-align:top;'><b>To:</b> </td>");
                sb.Append("<td>" + _FormatHtmlTag(to.ToString()) + "</td>");
                sb.Append("</tr>");
                sb.Append("<br>");

                // Email Cc:
                string CCRecp = null;
                CCRecp = mailmsg.Cc.ToString();
                // If the parsed Cc text contains "CN=" and the Mail item carries a CC string, that
                // string is shown instead. Semicolons become commas and trailing commas are
                // trimmed, so "a@x;b@y;" becomes "a@x,b@y".
                if (CCRecp.Contains("CN=") && tmpmailmsg.CC != null)
                {
                    CCRecp = null;
                    CCRecp = tmpmailmsg.CC;
                    CCRecp = CCRecp.Replace(';', ',').TrimEnd(',');
                }
                sb.Append("<tr><td style = 'vertical-align:top;'><b>Cc:</b> </td>");
                sb.Append("<td>" + _FormatHtmlTag(CCRecp.ToString()) + "</td>");
                sb.Append("</tr>");
                sb.Append("<br>");

                // Email Bcc:
                if (tmpmailmsg.BCC != null)
                {
                    // The Bcc row comes only from the Mail item, not from the parsed file, and is
                    // written only when that value is non-null. It uses the same separator
                    // normalisation as Cc.
                    string BCCRecp = tmpmailmsg.BCC;
                    BCCRecp = BCCRecp.Replace(';', ',');
                    BCCRecp = BCCRecp.TrimEnd(',');
                    itemCount = to.Count;
                    sb.Append("<tr><td style = 'vertical-align:top;'><b>Bcc:</b> </td>");
                    sb.Append("<td>" + _FormatHtmlTag(BCCRecp.ToString()) + "</td>");
                    sb.Append("</tr>");
                    sb.Append("<br>");
                }
                sb.Append(string.Format("<tr><td style = 'vertical-align:top;'><b>Subject:</b>{0}<br>\r\n</td>", "<td>" + _FormatHtmlTag(mailmsg.Subject) + "</td>"));
                sb.Append("</tr>");
                sb.Append("<br>");

                AttachmentCollection attachColl = mailmsg.Attachments;
                string mailAttachPath = null;
                itemCount = attachColl.Count;
                // The temp folder is created only when the message has attachments, and this
                // happens before any attachment is saved.
                if (itemCount > 0)
                {
                    if (!Directory.Exists(tempFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(tempFolder);
                        }
                        catch (IOException ex)
                        {
                            // Masking with (1 << 16) - 1, which is 0xFFFF, keeps the low 16 bits
                            // of the HRESULT. For example, 0x80070070 gives 112. When this is 39
                            // or 112, raiseEvent is called. Any other IOException is swallowed,
                            // and the later Save calls then fail into the outer catch.
                            int errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                            if (errorCode == 39 || errorCode == 112) // 112 The disk is full
                            {
                                raiseEvent();
                            }
                        }

                        // Create the directory if it does not exist
                    }
                    // Only the label cell is opened here. The value cell and the row and table
                    // closers after this block are appended whether or not there were attachments.
                    sb.Append("<tr><td style = 'vertical-align:top;'><b>Attachments:</b></td>");
                    for (int counter = 0; counter < itemCount; counter++)
                    {
                        string extractedFileName = null;
                        Attachment attach = attachColl[counter];
                        // The name comes from Name, else Filename, else the literal "Attach".
                        if (!string.IsNullOrEmpty(attach.Name))
                            extractedFileName = attach.Name;
                        else if (!string.IsNullOrEmpty(attach.Filename))
                            extractedFileName = attach.Filename;
                        else
                            extractedFileName = "Attach";

                        // The comparison is case-sensitive, so only an attachment named exactly
                        // winmail.dat is skipped.
                        if (string.Compare(extractedFileName, "winmail.dat") != 0)
                        {
                            string strExten = null;
                            // Names longer than 104 characters are cut to their first 96
                            // characters plus the extension from the last dot. For example, a
                            // 120-character name ending in ".pdf" becomes 100 characters. A name
                            // with no dot is cut to 96 characters.
                            if (extractedFileName.Length - 4 > 100)
                            {
                                string extFileName = extractedFileName;
                                strExten = string.Empty;
                                if (extFileName.Contains("."))
                                    strExten = extFileName.Substring(extFileName.LastIndexOf("."));
                                extractedFileName = extractedFileName.Substring(0, 96) + strExten;
                            }
                            // Any directory or drive part is stripped, so the save path stays
                            // inside tempFolder.
                            extractedFileName = GetAttachmentFileName(extractedFileName);
                            string attachpath = string.Format("{0}\\{1}", tempFolder, extractedFileName);
                            // Attachments with the same name resolve to the same path here. Unlike
                            // in GetEmlAttachments, no new name is chosen.
                            attach.Save(attachpath, true);
                            // Only the first attachment whose path ends in .eml or .msg, in any
                            // case, is remembered. It is rendered after this message is finished.
                            if (mailAttachPath == null && Regex.IsMatch(attachpath, @"\.(eml|msg)$", RegexOptions.IgnoreCase))
                                mailAttachPath = attachpath;
                            // A comma follows every name except the one at the last index.
                            if (counter == itemCount - 1)
                                lblAttach.Append("<font color='blue'><u>" + extractedFileName + "</u></font>");
                            else
                                lblAttach.Append("<font color='blue'><u>" + extractedFileName + "</u></font>,");
                            // An attachment with a ContentID has every "cid:ID" reference in the
                            // body replaced by its saved path, so the renderer loads the local
                            // file. An attachment without one whose content type starts with
                            // "image/", in any case, is appended to the body after an hr rule.
                            if (!string.IsNullOrEmpty(attach.ContentID) && attach.ContentID.Length > 0)
                                strBody = strBody.Replace("cid:" + attach.ContentID, attachpath);
                            else if (string.Compare(attach.ContentType, 0, "image/", 0, "image/".Length, true) == 0)
                                strBody += string.Format("<hr><img src=\"{0}\">", attachpath);


                        }
                    }
                }
                sb.Append("<td>" + lblAttach.ToString() + "</td>");
                sb.Append("</tr>");
                sb.Append("</table>");

                // Group 1 captures the text up to the charset value, including any quote.
                // Replacing with "$1utf-8" turns <meta charset="iso-8859-1"> into <meta
                // charset="utf-8">.
                Regex re = new Regex(@"(<meta[^>]*charset[ \t]*=[ \t""]*)([^<> \r\n""]*)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                strBody = re.Replace(strBody, @"$1utf-8");
                // When the body has no charset meta at all, a utf-8 meta tag is put at the very
                // front of the header HTML instead.
                if (!re.IsMatch(strBody))
                {
                    sb.Insert(0, "<meta HTTP-EQUIV=\"Content-Type\" Content=\"text-html; charset=utf-8\">");
                }

                strBody = ProcessTags(strBody);

                // The final page is the header table, an hr rule, then the body inside a span
                // limited to 700px with word wrapping, followed by closing tags.
                strBody = sb.ToString() + "<hr>" + "<span style='max-width:700px;word-wrap:break-word;'>" + strBody + "</span>" + "</table></body></html>";
                htmlContent = strBody;

                mailmsg.Dispose();
                sb = null;
                string strHtmlConvertedFile = strBody;
                string strFile = null;
                // A successful conversion adds this message's PDF to f_objFilesLst before the
                // nested message runs. The parent's PDF is therefore listed before the nested
                // message's PDF.
                if (HTMLToPDFromHtmlString(strBody, objWriterParam, out strFile))
                    f_objFilesLst.Add(strFile);

                // The nested message is rendered into TempStorageFolderPath with p_MailBee set to
                // true. Its return value and HTML are discarded, and only its PDF, through
                // f_objFilesLst, takes effect.
                if (mailAttachPath != null)
                    _GenerateHtmlForEmail_newdemo(out strHtmlConvertedFile, mailAttachPath, objWriterParam, objWriterParam.TempStorageFolderPath, true);
            }
            catch (Exception e)
            {
                bRes = false;
                MessageClass.ObjLogger.Error(e.Message + "\n" + e.StackTrace);
            }
            finally
            {
                if (sb != null)
                    sb = null;
                if (lblAttach != null)
                    lblAttach = null;
                if (tmpmailmsg != null)
                    tmpmailmsg = null;
            }
            return bRes;
        }

        /// <summary>
        /// Saves every attachment of an .eml file, except winmail.dat, into tempFolder and appends
        /// each saved path to p_strAttachs. It recurses into .eml and .emlx attachments and passes
        /// .msg attachments to embed_content_loading. On an exception it logs, and the paths added
        /// so far stay in the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetEmlAttachments(string emlFile, CreateParams objWriterParam, string tempFolder, bool p_MailBee, ref System.Collections.ArrayList p_strAttachs)
        {
            try
            {
                MailBee.Mime.MailMessage mailmsg = null;
                string strExten = "";
                mailmsg = new MailBee.Mime.MailMessage();
                mailmsg.LoadMessage(emlFile);

                AttachmentCollection attachColl = mailmsg.Attachments;
                int itemCount = attachColl.Count;
                if (itemCount > 0)
                {
                    // The creation and error handling here match the HTML renderer: only the
                    // low-word codes 39 and 112 trigger raiseEvent.
                    if (!Directory.Exists(tempFolder))
                    {
                        try
                        {
                            Directory.CreateDirectory(tempFolder);
                        }
                        catch (IOException ex)
                        {
                            int errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ex) & ((1 << 16) - 1);
                            if (errorCode == 39 || errorCode == 112) // 112 The disk is full
                            {
                                raiseEvent();
                            }
                        }

                        // Create the directory if it does not exist
                    }
                    for (int counter = 0; counter < itemCount; counter++)
                    {
                        string extractedFileName = null;
                        Attachment attach = attachColl[counter];

                        if (!string.IsNullOrEmpty(attach.Name))
                            extractedFileName = attach.Name;
                        else if (!string.IsNullOrEmpty(attach.Filename))
                            extractedFileName = attach.Filename;
                        else
                            extractedFileName = "Attach";
                        

                        if (string.Compare(extractedFileName, "winmail.dat") != 0)
                        {
                            
                            if (extractedFileName.Length - 4 > 100)
                            {
                                string extFileName = extractedFileName;
                                strExten = string.Empty;
                                if (extFileName.Contains("."))
                                    strExten = extFileName.Substring(extFileName.LastIndexOf("."));
                                extractedFileName = extractedFileName.Substring(0, 96) + strExten;
                            }
                            extractedFileName = GetAttachmentFileName(extractedFileName);
                            string attachpath = string.Format("{0}\\{1}", tempFolder, extractedFileName);
                            // If a file with that name already exists,
                            // CreateNewFileIsFileExistAlready supplies another path, so an earlier
                            // attachment is not overwritten.
                            if (File.Exists(attachpath))
                            {
                                attachpath = CreateNewFileIsFileExistAlready(attachpath);
                            }
                            attach.Save(attachpath, true);
                           
                            // The path is added before any recursion, so the list is in
                            // depth-first order: an attached message appears before its own
                            // attachments.
                            p_strAttachs.Add(attachpath);

                            string strAttachExtn = Path.GetExtension(attachpath);
                            // The extension checks are case-sensitive, so ".EML" or ".MSG"
                            // attachments are kept as files but not opened.
                            if (strAttachExtn == ".eml" || strAttachExtn == ".emlx")
                                GetEmlAttachments(attachpath, objWriterParam, tempFolder, p_MailBee, ref p_strAttachs);
                            else if (strAttachExtn == ".msg")
                                embed_content_loading(attachpath, null, tempFolder, null, ref p_strAttachs,0);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error(e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Adds the given path to ProcessAttachments unless its extension is exactly ".msg". The
        /// other parameters are not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ProcessEmbededAttachments(string Attachments, CreateParams objWriterParam, string tempFolder, bool p_MailBee)
        {
            try
            {
                string strExtn = Path.GetExtension(Attachments);
                if (strExtn != ".msg")
                    ProcessAttachments.Add(Attachments);
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error(e.Message + "\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Opens a Word document with Aspose.Words and applies the orientation and paper size from
        /// pdfPageDetails to each section. It then saves to outputfilename and returns true, or
        /// logs the error and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertDocToPDF(string inpuFileName, string outputfilename, CreateParams objWriterPara)
        {
            Aspose.Words.Document doc = null;
            Aspose.Words.PageSetup pSetup = null;
            bool ret = false;

            try
            {
                doc = new Aspose.Words.Document(inpuFileName);
                foreach (Aspose.Words.Node aNode in doc.Sections)
                {
                    Aspose.Words.Section section = (Aspose.Words.Section)aNode;
                    pSetup = section.PageSetup;
                    // A null orientation leaves each section's own setting. Only the exact strings
                    // "Portrait" and "Landscape" are matched, and any other value falls back to
                    // Portrait.
                    if (objWriterPara.pdfPageDetails.Paper_Orientation != null)
                    {
                        switch (objWriterPara.pdfPageDetails.Paper_Orientation.ToString())
                        {
                            case "Portrait":
                                pSetup.Orientation = Aspose.Words.Orientation.Portrait;
                                break;
                            case "Landscape":
                                pSetup.Orientation = Aspose.Words.Orientation.Landscape;
                                break;
                            default:
                                pSetup.Orientation = Aspose.Words.Orientation.Portrait;
                                break;
                        }
                    }
                    if (objWriterPara.pdfPageDetails.Paper_Size != null)
                    {
                        // Paper size is matched without regard to case, so "Letter" maps to
                        // Letter. An unknown size such as "Legal" falls back to A4.
                        switch (objWriterPara.pdfPageDetails.Paper_Size.ToLower())
                        {
                            case "letter":
                                pSetup.PaperSize = Aspose.Words.PaperSize.Letter;
                                break;
                            case "a4":
                                pSetup.PaperSize = Aspose.Words.PaperSize.A4;
                                break;
                            case "a3":
                                pSetup.PaperSize = Aspose.Words.PaperSize.A3;
                                break;
                            default:
                                pSetup.PaperSize = Aspose.Words.PaperSize.A4;
                                break;
                        }
                    }
                }
                doc.Save(outputfilename);
                ret = true;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
                ret = false;
            }
            finally
            {
                doc = null;
                pSetup = null;
            }
            return ret;
        }

        /// <summary>
        /// Does the same as ConvertDocToPDF for each worksheet of an Aspose.Cells workbook. Before
        /// the page settings are applied, the left and right margins are first set to one fixed
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertXlsxToPDF(string inpuFileName, string outputfilename, CreateParams objWriterPara)
        {
            Aspose.Cells.Workbook w = null;
            Aspose.Cells.PageSetup pSetup = null;
            bool ret = false;

            try
            {
                w = new Aspose.Cells.Workbook(inpuFileName);
                foreach (Aspose.Cells.Worksheet aSheet in w.Worksheets)
                {
                    pSetup = aSheet.PageSetup;
                    pSetup.LeftMargin = 0.20025;
                    pSetup.RightMargin = 0.20025;
                    if (objWriterPara.pdfPageDetails.Paper_Orientation != null)
                    {
                        switch (objWriterPara.pdfPageDetails.Paper_Orientation.ToString())
                        {
                            case "Portrait":
                                pSetup.Orientation = Aspose.Cells.PageOrientationType.Portrait;
                                break;
                            case "Landscape":
                                pSetup.Orientation = Aspose.Cells.PageOrientationType.Landscape;
                                break;
                            default:
                                pSetup.Orientation = Aspose.Cells.PageOrientationType.Portrait;
                                break;
                        }
                    }
                    if (objWriterPara.pdfPageDetails.Paper_Size != null)
                    {
                        switch (objWriterPara.pdfPageDetails.Paper_Size.ToLower())
                        {
                            case "letter":
                                pSetup.PaperSize = Aspose.Cells.PaperSizeType.PaperLetter;
                                break;
                            case "a4":
                                pSetup.PaperSize = Aspose.Cells.PaperSizeType.PaperA4;
                                break;
                            case "a3":
                                pSetup.PaperSize = Aspose.Cells.PaperSizeType.PaperA3;
                                break;
                            default:
                                pSetup.PaperSize = Aspose.Cells.PaperSizeType.PaperA4;
                                break;
                        }
                    }
                }
                w.Save(outputfilename);
                ret = true;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
                ret = false;
            }
            finally
            {
                w = null;
                pSetup = null;
            }

            return ret;
        }

        /// <summary>
        /// Saves a presentation as PDF with Aspose.Slides. No page settings are applied, and
        /// objWriterPara is not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertpptxToPDF(string inpuFileName, string outputfilename, CreateParams objWriterPara)
        {
            bool ret = false;
            Aspose.Slides.Presentation pres = null;

            try
            {
                pres = new Aspose.Slides.Presentation(inpuFileName);
                pres.Save(outputfilename, Aspose.Slides.Export.SaveFormat.Pdf);
                ret = true;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
                ret = false;
            }
            finally
            {
                pres = null;
            }

            return ret;
        }

        /// <summary>
        /// Turns the pages of a converted PDF to the paper orientation of the settings; pdfPath then
        /// names the turned copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setPDFPaperOrintation(CreateParams p_objParams, ref string pdfPath)
        {
            try
            {
                // Only the exact string "Landscape" asks for landscape pages. Any other value,
                // null included, asks for portrait.
                bool landscape = p_objParams.pdfPageDetails.Paper_Orientation == "Landscape";
                string turnedPath = Path.Combine(Path.GetDirectoryName(pdfPath), Guid.NewGuid() + MessageClass.FileExtension);
                PdfReader reader = new PdfReader(pdfPath);
                for (int i = 1; i <= reader.NumberOfPages; i++)
                {
                    iTextSharp.text.Rectangle size = reader.GetPageSizeWithRotation(i);
                    // A page counts as landscape when its width exceeds its height after its
                    // current rotation. A page that does not match gets 90 more degrees, wrapped
                    // at 360. For example, a 612x792 page at rotation 0 becomes 90 when landscape
                    // is wanted, and a page at 270 becomes 0.
                    if ((size.Width > size.Height) != landscape)
                        reader.GetPageN(i).Put(PdfName.Rotate, new PdfNumber((reader.GetPageRotation(i) + 90) % 360));
                }
                // The stamper writes the changed page dictionaries to the new file, which is named
                // with a GUID and placed in the same folder.
                using (FileStream fs = new FileStream(turnedPath, FileMode.Create))
                    new PdfStamper(reader, fs).Close();
                reader.Close();
                // The original file is deleted and the ref path is switched to the copy only after
                // the copy is written. After an exception, pdfPath keeps its old value.
                File.Delete(pdfPath);
                pdfPath = turnedPath;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->setPDFPaperOrintation :: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the input as an Aspose.Pdf document and saves it to outputfilename. Page settings
        /// are not applied here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertMDBFileToPDF(string inpuFileName, string outputfilename, CreateParams objWriterPara)
        {
            bool ret = false;
            Aspose.Pdf.Document pdf = null;

            try
            {
                pdf = new Aspose.Pdf.Document(inpuFileName);
                pdf.Save(outputfilename);
                ret = true;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Returns the raw header block of a mail file with its Subject field replaced by "Subject:
        /// " plus the Subject value Chilkat reports. If loading fails, the error is logged and an
        /// empty string is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetInternateHeaderFromChilkat(string p_strMailFile)
        {
            string _strInrenetHeader = "";
            string tempFetchedSubject = null;
            string currentHeaderName = null;
            Chilkat.Email newEml;
            try
            {
                newEml = new Chilkat.Email();
                newEml.LoadEml(p_strMailFile);

                _strInrenetHeader = newEml.Header;

                // This finds the name of the header field that follows Subject. For fields [From,
                // Subject, To], index 1 sets "Subject", and index 2 then sets "To" and stops. If
                // Subject is the last field, the name stays "Subject".
                for (int i = 0, ic = newEml.NumHeaderFields; i < ic; i++)
                {
                    if (currentHeaderName != null)
                        if (currentHeaderName.Equals("Subject"))
                        {
                            currentHeaderName = newEml.GetHeaderFieldName(i);
                            break;
                        }

                    if (newEml.GetHeaderFieldName(i).Equals("Subject"))
                    {
                        currentHeaderName = "Subject";
                    }
                }

                // The cut starts after the CRLF that comes before "Subject" and ends before the
                // CRLF that comes before the next field's name. This captures the whole Subject
                // field, including any folded lines, and that exact text is then replaced.
                if (_strInrenetHeader.Contains("\r\nSubject"))
                {
                    tempFetchedSubject = _strInrenetHeader.Substring(_strInrenetHeader.IndexOf("\r\nSubject") + 2);
                    if (tempFetchedSubject.Contains("\r\n" + currentHeaderName))
                        tempFetchedSubject = tempFetchedSubject.Substring(0, tempFetchedSubject.IndexOf("\r\n" + currentHeaderName));
                    _strInrenetHeader = _strInrenetHeader.Replace("\r\n" + tempFetchedSubject, "\r\nSubject: " + newEml.Subject);
                }
            }
            catch (Exception E)
            {
                MessageClass.ObjLogger.Error(E.Message + "\n" + E.StackTrace);
            }
            finally
            {
                newEml = null;
            }
            return _strInrenetHeader;
        }


        /// <summary>
        /// Keeps only the text after the last \, / or :. When none occurs, LastIndexOfAny gives -1
        /// and the whole name is kept. For example, "C:\x\report.pdf" gives "report.pdf", and
        /// "dir/.." or an empty result becomes "Attach".
        /// </summary>
        private static string GetAttachmentFileName(string name)
        {
            string fileName = name.Substring(name.LastIndexOfAny(new[] { '\\', '/', ':' }) + 1);
            if (fileName.Length == 0 || fileName == "." || fileName == "..")
                fileName = "Attach";
            return fileName;
        }

        /// <summary>
        /// ExportDriveFullInfo takes no arguments, while ExportFileNameChanged passes an
        /// ExportFileInfo.
        /// </summary>
        public delegate void ExportDriveFullInfo();
        public delegate void ExportFileNameChanged(ExportFileInfo p_exportFileNameChangedInfo);
        /// <summary>
        /// None is the first member, so it is the enum's default value.
        /// </summary>
        public enum PDFWriteMode
        {
            None,
            PDFWriteWithAspose,
            PDFWriteWithNReco
        }

    }
    #region InitClass declarations
    /// <summary>
    /// Holds option values that start as false flags and empty strings, including page size,
    /// orientation and the four margins, which are kept as text.
    /// </summary>
    class OptionStringParams
    {
        internal bool ShowSender = false;
        internal bool ShowReceiver = false;
        internal bool ShowCC = false;
        internal bool ShowSubject = false;
        internal bool ShowDate = false;
        internal bool ShowAttachment = false;
        internal bool ShowImages = false;
        internal bool ShowRfcHeaders = false;
        internal bool CreateSeperateFoldForAttach = false;
        internal string ConversionFormat = string.Empty;
        internal string Page_Size = string.Empty;
        internal string Page_Orientation = string.Empty;
        internal string Top_Margin = string.Empty;
        internal string Bottom_Margin = string.Empty;
        internal string Left_Margin = string.Empty;
        internal string Right_Margin = string.Empty;
    }
    #endregion InitClass declarations
}
