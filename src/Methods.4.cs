/*
 * Turns mail messages into HTML and PDF, and adds extra content to those PDFs.
 * _GenerateHtmlForEmail renders an .eml or .msg file into one HTML page with a header table, saved
 * attachments and the body. The HTMLToPDF methods render HTML through an NReco converter built by
 * ApplyPDFPageSettings, which reads page size, orientation, header, footer and margins from
 * CreateParams.pdfPageDetails. ExportHTMLScript appends pages showing the body's HTML source to an
 * existing PDF. AttachAttachmnts embeds the message attachments into a new PDF, or the files in
 * AttachmentsName through AttachPDFOnPin. Intermediate files go to
 * CreateParams.TempStorageFolderPath, and most methods log failures to MessageClass.ObjLogger and
 * return a fallback path or flag rather than throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Aspose.Slides.Export;
using iTextSharp.text.pdf;
using iTextSharp.text;
using iTextSharp.text.pdf.security;

using TORTEZA;
using TORTEZA.Writer;
using MailBee.Mime;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using Attachment = TORTEZA.SysMessagingItems.Attachment;
using CreateParams = TORTEZA.Writer.CreateParams;
using Path = System.IO.Path;
namespace PDFWriter
{
    internal partial class Methods
    {
        /// <summary>
        /// Adds pages showing the message body's HTML source as literal text after the PDF at
        /// OutPdfPath. It renders that text to a second PDF and merges both into With_Script.pdf in
        /// the temp folder. Returns the merged path when that file exists at the end, otherwise
        /// OutPdfPath unchanged. A non-Mail objGenericMsgItem makes the cast below throw, which
        /// ends in the logging catch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExportHTMLScript(string OutPdfPath, CreateParams objParam)
        {
            // Fixed file name in the temp folder, so every call targets the same merged file; a
            // leftover one is deleted before rendering.
            string strOutPDFForHTMLScript = objParam.TempStorageFolderPath + "\\With_Script.pdf";
            string pdfPath = null;
            List<string> lsstMergFiles = new List<string>();
            string strHTMLScriptFile = null;
            string strHTMLScriptContent = null;
            ConvertToPDF objConverToPDF = null;
            Mail objmail = null;
            StringBuilder sbScriptContent = new StringBuilder();
            try
            {
                // The input PDF goes first in the merge list so the script pages follow its pages;
                // with an empty path the merged file holds only the script pages.
                if (!string.IsNullOrEmpty(OutPdfPath))
                    lsstMergFiles.Add(OutPdfPath);

                objConverToPDF = new ConvertToPDF();
                objmail = (Mail)objParam.objGenericMsgItem;

                // The class-level oMail message is used when its HTML body text is non-empty;
                // otherwise the Mail item's HTMLBody is taken.
                if (oMail != null && oMail.BodyHtmlText != "")
                    strHTMLScriptContent = oMail.BodyHtmlText;
                else if ((objmail.HTMLBody != null) || !string.IsNullOrEmpty(objmail.HTMLBody))
                    strHTMLScriptContent = objmail.HTMLBody;
                // With no HTML body there is nothing to show: the input PDF is returned as is and
                // no temp file is created.
                if (string.IsNullOrEmpty(strHTMLScriptContent))
                    return OutPdfPath;

                sbScriptContent.Append("<html><font face=\"Courier New,Arial\" size=4>");
                sbScriptContent.Append("<b>HTML Script:</b> ");
                // HtmlEncode makes the markup print as text instead of being rendered, e.g. a body
                // of <b>Hi</b> becomes &lt;b&gt;Hi&lt;/b&gt; and appears with its tags; pre keeps
                // line breaks and the span limits the width to 700 pixels.
                sbScriptContent.Append("<span style='max-width:700px;word-wrap:break-word;'><pre>" + System.Net.WebUtility.HtmlEncode(strHTMLScriptContent) + "</pre></span></html>");
                strHTMLScriptFile = objParam.TempStorageFolderPath + "\\" + "HScript.html";
                // The wrapped page replaces the raw body in this variable; only the wrapped
                // version is rendered.
                strHTMLScriptContent = sbScriptContent.ToString();

                //HTML to PDF; a leftover merged file is deleted first, so only this merge can write it
                if (File.Exists(strOutPDFForHTMLScript))
                    File.Delete(strOutPDFForHTMLScript);
                // Merging runs only when rendering succeeded; otherwise no merged file appears and
                // the return falls back to OutPdfPath.
                if (HTMLToPDFromHtmlString(strHTMLScriptContent, objParam, out pdfPath))
                {
                    lsstMergFiles.Add(pdfPath);
                    objConverToPDF.Merge(lsstMergFiles, strOutPDFForHTMLScript);
                }
                //File deletion; the input PDF only when the merged file was written
                try
                {
                    // Deleting the input is tied to the merged file existing, so the caller is
                    // left with either the merged PDF that is returned or the original.
                    if (!string.IsNullOrEmpty(OutPdfPath) && File.Exists(OutPdfPath) && File.Exists(strOutPDFForHTMLScript))
                        File.Delete(OutPdfPath);
                    // The rendered script PDF is only an intermediate and is removed whether or
                    // not the merge wrote output.
                    if (!string.IsNullOrEmpty(pdfPath) && File.Exists(pdfPath))
                        File.Delete(pdfPath);
                }
                catch (Exception el)
                {
                }
                sbScriptContent = null;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ExportHTMLScript :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (objmail != null)
                {
                    objmail = null;
                }
                if (objConverToPDF != null)
                {
                    objConverToPDF = null;
                }
            }
            // The file's existence decides the result, so an exception thrown after a successful
            // merge still returns the merged path.
            return File.Exists(strOutPDFForHTMLScript) ? strOutPDFForHTMLScript : OutPdfPath;
        }
        /// <summary>
        /// Renders an .eml file, or an .msg converted first, into htmlContent: a table of From,
        /// Sent, To, Cc, optional Bcc, Subject and attachment names, then a rule and the body.
        /// Attachments are saved to tempFolder, and inline images are pointed at those saved files.
        /// Returns true when htmlContent was built; any exception is logged and yields false.
        /// p_MailBee is only passed on to the recursive call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool _GenerateHtmlForEmail(out string htmlContent, string emlFile, CreateParams objWriterParam, string tempFolder, bool p_MailBee)
        {
            bool conversionDone = false;
            StringBuilder stbHeaderContent = null;
            Random random = new Random();
            htmlContent = string.Empty;
            MailMessage oMessage = null;
            StringBuilder fileNameString = new StringBuilder();
            List<string> FileName = new List<string>();

            // The item may be a task, appointment or other item whose attached mail is rendered.
            Mail objGenericMsg = objWriterParam.objGenericMsgItem as Mail;
            try
            {
                #region Convert MSG using EML
                // A .msg file is converted by MailBee into an .eml with the same base name in the
                // same folder, and the method calls itself on that file; because that path ends in
                // .eml, the recursion goes straight to the MIME parsing below and its result is
                // returned.
                if (emlFile.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        string dir = Path.GetDirectoryName(emlFile);
                        string convertedEmlfile = dir + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(emlFile) + ".eml";

                        MailBee.Outlook.MsgConvert.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
                        MailBee.Outlook.MsgConvert objmsgatt = null;
                        objmsgatt = new MailBee.Outlook.MsgConvert();
                        objmsgatt.MsgAsUnicode = true;
                        objmsgatt.MsgToEml(emlFile, convertedEmlfile);
                        objmsgatt = null;
                        conversionDone = _GenerateHtmlForEmail(out htmlContent, convertedEmlfile, objWriterParam, tempFolder, p_MailBee);
                        convertedEmlfile = null;
                        return conversionDone;
                    }
                    catch (Exception ex)
                    {
                        // When conversion throws, MSG_to_HTML renders the .msg instead; if it
                        // reports false, the code below still tries to load the .msg directly as a
                        // MIME message.
                        conversionDone = MSG_to_HTML(out htmlContent, emlFile, objWriterParam, tempFolder);
                    }
                }
                #endregion Convert MSG using EML

                if (!conversionDone)
                {
                    oMessage = new MailMessage();
                    // LoadMessage parses the file; a failure here goes to the outer catch and
                    // returns false.
                    oMessage.LoadMessage(emlFile);

                    // A message with only plain text gets a minimal HTML body with each newline
                    // turned into <br>, e.g. "Hi\nBye" becomes "<html>Hi<br>Bye</html>".
                    string HTMLBody = oMessage.BodyHtmlText;
                    if (string.IsNullOrEmpty(HTMLBody) && !string.IsNullOrEmpty(oMessage.BodyPlainText))
                        HTMLBody = "<html>" + oMessage.BodyPlainText.Replace("\n", "<br>") + "</html>";

                    #region Headers
                    stbHeaderContent = new StringBuilder();
                    // Every header value passes through _FormatHtmlTag before it is put in a table
                    // cell.
                    stbHeaderContent.Append("<html><body><font face=\"Courier New,Arial\" size=4>");

                    stbHeaderContent.Append("<table>");
                    stbHeaderContent.Append("<tr><td style = 'vertical-align:top;'><b>From:</b> </td><td>" + _FormatHtmlTag(oMessage.From.ToString()) + "</td></tr>");
                    stbHeaderContent.Append("<tr><td><b>Sent:</b> </td><td>" + _FormatHtmlTag(oMessage.Date.ToString()) + "</td></tr>");
                    EmailAddressCollection lstTo = oMessage.To;
                    int toCount = lstTo.Count;
                    stbHeaderContent.Append("<tr><td style = 'vertical-align:top;'><b>To:</b> </td>");
                    stbHeaderContent.Append("<td>" + _FormatHtmlTag(lstTo.ToString()) + "</td>");
                    stbHeaderContent.Append("</tr>");
                    stbHeaderContent.Append("<br>");
                    string cc = null;
                    cc = oMessage.Cc.ToString();
                    if (cc.Contains("CN=") && objGenericMsg?.CC != null)
                    {
                        cc = null;
                        cc = objGenericMsg.CC;
                        cc = cc.Replace(';', ',').TrimEnd(',');
                    }

                    stbHeaderContent.Append("<tr><td style = 'vertical-align:top;'><b>Cc:</b> </td>");
                    stbHeaderContent.Append("<td>" + _FormatHtmlTag(cc) + "</td>");
                    stbHeaderContent.Append("</tr>");
                    stbHeaderContent.Append("<br>");

                    // Bcc is not read from the MIME message; the row appears only when the generic
                    // Mail item carries a BCC string, cleaned the same way as Cc.
                    if (objGenericMsg?.BCC != null)
                    {
                        string bcc = objGenericMsg.BCC;
                        bcc = bcc.Replace(';', ',');
                        bcc = bcc.TrimEnd(',');
                        toCount = lstTo.Count;
                        stbHeaderContent.Append("<tr><td style = 'vertical-align:top;'><b>Bcc:</b> </td>");
                        stbHeaderContent.Append("<td>" + _FormatHtmlTag(bcc) + "</td>");
                        stbHeaderContent.Append("</tr>");
                        stbHeaderContent.Append("<br>");
                    }

                    // The subject value cell is passed in as the format argument, so the label
                    // cell and value cell come out of one Format call; the row is closed by the
                    // next append.
                    stbHeaderContent.Append(string.Format("<tr><td style = 'vertical-align:top;'><b>Subject:</b>{0}<br>\r\n</td>", "<td>" + _FormatHtmlTag(oMessage.Subject) + "</td>"));
                    stbHeaderContent.Append("</tr>");
                    stbHeaderContent.Append("<br>");

                    #endregion Headers

                    #region Attachments

                    MailBee.Mime.AttachmentCollection lstAttach = oMessage.Attachments;
                    int attachCount = lstAttach.Count;
                    if (attachCount > 0)
                    {
                        // A missing temp folder is created before any attachment is saved, because
                        // Save writes directly into it.
                        if (!Directory.Exists(tempFolder))
                        {
                            try
                            {
                                Directory.CreateDirectory(tempFolder);
                            }
                            catch (IOException ioc)
                            {
                                // GetHRForException gives the HRESULT, and the mask keeps its low
                                // 16 bits; only the values 39 and 112 call raiseEvent, and any
                                // other IOException is ignored here.
                                int errCode = Marshal.GetHRForException(ioc) & 0xFFFF;
                                if (errCode == 39 || errCode == 112)
                                {
                                    raiseEvent();
                                }
                            }
                        }

                        stbHeaderContent.Append("<tr><td style = 'vertical-align:top;'><b>Attachments:</b></td>");
                        for (int i = 0; i < attachCount; i++)
                        {
                            string fileName = null;
                            MailBee.Mime.Attachment objAttachment = lstAttach[i];

                            // The name is taken from Name, then Filename, then the fixed "Attach".
                            if (!string.IsNullOrEmpty(objAttachment.Name))
                                fileName = objAttachment.Name;
                            else if (!string.IsNullOrEmpty(objAttachment.Filename))
                                fileName = objAttachment.Filename;
                            else
                                fileName = "Attach";

                            // GetFileName keeps only the last path segment of the supplied name; a
                            // result that is empty, "." or ".." falls back to "Attach".
                            fileName = Path.GetFileName(fileName);
                            if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
                                fileName = "Attach";

                            // winmail.dat is neither saved nor listed; the comparison is
                            // case-sensitive.
                            if (string.Compare(fileName, "winmail.dat") == 0)
                            {
                                continue;
                            }

                            // Names longer than 104 characters are cut to their first 96
                            // characters plus the text from the last dot, e.g. a 120-character
                            // name ending in ".pdf" becomes 96 + 4 = 100 characters; a name
                            // without a dot keeps just 96.
                            if ((fileName.Length - 4) > 100)
                            {
                                string strFName = fileName;
                                string strExt = string.Empty;
                                if (strFName.Contains("."))
                                    strExt = strFName.Substring(strFName.LastIndexOf("."));
                                fileName = fileName.Substring(0, 96) + strExt;
                            }

                            // Saved under the cleaned name directly in tempFolder, so two
                            // attachments with the same name resolve to the same path.
                            string savingPath = string.Format("{0}\\{1}", tempFolder, fileName);

                            objAttachment.Save(savingPath, true);
                            // Names are joined with commas, with no comma after the last index.
                            if (i == attachCount - 1)
                                fileNameString.Append("<font color='blue'><u>" + fileName + "</u></font>");
                            else
                                fileNameString.Append("<font color='blue'><u>" + fileName + "</u></font>,");
                            // Attachments with a Content-ID are referenced from the body as cid:
                            // links; rewriting each link to the saved local path lets the renderer
                            // load the inline image from disk.
                            if (!string.IsNullOrEmpty(objAttachment.ContentID) && objAttachment.ContentID.Length > 0)
                            {
                                HTMLBody = HTMLBody.Replace("cid:" + objAttachment.ContentID, savingPath);
                            }
                            else if (string.Compare(objAttachment.ContentType, 0, "image/", 0, "image/".Length, true) == 0)
                            {
                                // Images without a Content-ID have no link in the body, so each
                                // one is appended after a horizontal rule at the end of the body.
                                HTMLBody += string.Format("<hr><img src=\"{0}\">", savingPath);
                            }
                        }
                    }
                    // The attachment cell and the row and table closings are appended in every
                    // case, so the table is closed even when the message has no attachments.
                    stbHeaderContent.Append("<td>" + fileNameString.ToString() + "</td>");
                    stbHeaderContent.Append("</tr>");
                    stbHeaderContent.Append("</table>");
                    #endregion Attachments

                    //Encoding to UTF8 for char not coming fine
                    var regex = new System.Text.RegularExpressions.Regex("(<meta[^>]*charset[ \t]*=[ \t\"]*)([^<> \r\n\"]*)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Multiline);
                    // Every meta charset declaration in the body is set to utf-8, e.g. <meta
                    // charset="iso-8859-1"> gives group one <meta charset=" and group two
                    // iso-8859-1, and becomes <meta charset="utf-8">.
                    HTMLBody = regex.Replace(HTMLBody, "$1utf-8");
                    // After the rewrite, IsMatch is true whenever the body declared a charset, so
                    // the utf-8 meta goes in front of the header only for bodies that declared
                    // none.
                    if (!regex.IsMatch(HTMLBody))
                    {
                        stbHeaderContent.Insert(0, "<meta HTTP-EQUIV=\"Content-Type\" Content=\"text-html; charset=utf-8\">");
                    }
                    // ProcessTags runs on the body alone, after the charset rewrite and before the
                    // header is put in front.
                    HTMLBody = ProcessTags(HTMLBody);
                    // The final page is the header table, a horizontal rule, and the body inside a
                    // span limited to 700 pixels with word wrapping.
                    HTMLBody = stbHeaderContent.ToString() + "<hr><span style='max-width:700px;word-wrap:break-word;'>" + HTMLBody + "</span></table></body></html>";
                    htmlContent = HTMLBody;
                    oMessage.Dispose();
                    stbHeaderContent = null;
                    conversionDone = true;
                }
            }
            catch (Exception ex)
            {
                conversionDone = false;
                MessageClass.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
                return false;
            }
            finally
            {
                if (stbHeaderContent != null)
                    stbHeaderContent = null;
                if (fileNameString != null)
                    fileNameString = null;
                if (objGenericMsg != null)
                    objGenericMsg = null;
            }
            return conversionDone;
        }
        /// <summary>
        /// Renders the HTML file at htmlName to a PDF with a random numeric name in the temp folder
        /// and returns its path in p_savedPdf. After a successful write the source HTML file is
        /// deleted, and a failed delete is ignored. A failure in reading, rendering or writing is
        /// logged and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HTMLToPDFConvert(string htmlName, CreateParams objWriterParam, out string p_savedPdf)
        {
            Random rand = null;
            NReco.PdfGenerator.HtmlToPdfConverter objHTMLToPDF = null;
            string html = string.Empty;
            bool retValue = true;
            p_savedPdf = string.Empty;
            string saveName = null;
            byte[] pdfBuf = null;
            try
            {
                rand = new Random();
                // Random.Next gives a non-negative number, e.g. 12345 produces 12345.pdf.
                saveName = objWriterParam.TempStorageFolderPath + "\\" + rand.Next().ToString() + ".pdf";
                objHTMLToPDF = ApplyPDFPageSettings(objWriterParam);
                // The whole file is read into one string and rendered with the page settings from
                // ApplyPDFPageSettings.
                pdfBuf = objHTMLToPDF.GeneratePdf(File.ReadAllText(htmlName));
                string fileName = System.IO.Path.GetFileName(saveName);
                // FileMode.Create replaces any existing file with the same name.
                FileStream fs = new FileStream(saveName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                fs.Write(pdfBuf, 0, pdfBuf.Length);
                p_savedPdf = saveName;
                fs.Close();
                fs = null;
                try
                {
                    if (!string.IsNullOrEmpty(htmlName) && System.IO.File.Exists(htmlName))
                        System.IO.File.Delete(htmlName);
                }
                catch (Exception ex1)
                {
                }
            }
            catch (Exception ex)
            {
                retValue = false;
                MessageClass.ObjLogger.Error("Methods->HTMLToPDFConvert :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (objHTMLToPDF != null)
                    objHTMLToPDF = null;
            }
            return retValue;
        }
        /// <summary>
        /// Renders an HTML string to a PDF with a GUID name in the temp folder and returns true
        /// with the path in p_savedPdf. If the first render throws and the HTML contains "http", it
        /// retries with web addresses changed so they no longer start with "http". The PDF is
        /// written from the first retry that succeeds; if none succeeds, false is returned and no
        /// file is written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HTMLToPDFromHtmlString(string html, CreateParams objWriterParam, out string p_savedPdf)
        {
            Random rand = null;
            NReco.PdfGenerator.HtmlToPdfConverter objHTMLToPDF = null;
            string strFile = string.Empty;
            bool retValue = true;
            byte[] pdfBuf = null;
            FileStream fs = null;
            string saveName = null;
            string meg = "Aspose";
            p_savedPdf = string.Empty;
            try
            {
                rand = new Random();

                objHTMLToPDF = ApplyPDFPageSettings(objWriterParam);
                // The GUID name is chosen before the first attempt, and a successful retry writes
                // to the same path.
                saveName = objWriterParam.TempStorageFolderPath + "\\" + Guid.NewGuid().ToString() + ".pdf";
                pdfBuf = objHTMLToPDF.GeneratePdf(html);
                // The buffer is written from offset zero over the new GUID file.
                fs = new FileStream(saveName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Write);
                fs.Write(pdfBuf, 0, pdfBuf.Length);
                p_savedPdf = saveName;
                fs.Dispose();
                fs = null;
            }
            catch (Exception ex)
            {
                retValue = false;
                // This message is logged on every first failure, before it is known whether a
                // retry can be made.
                MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString Trying to export again with modifying network paths in body :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                try
                {
                    // Without "http" in the HTML there is nothing to rewrite, so the first failure
                    // stands and false is returned.
                    if (html.Contains("http"))
                    {
                        var _strFisr = "img src=\"http";
                        var _strSec = "img src=\"htt p";
                        var _strThird = "src=\"https";
                        var _strFourth = "src=\"htt ps";
                        var _strFifth = "http";
                        var _strSixth = "htt p";

                        bool _firstOcc = html.Contains(_strFisr);
                        try
                        {
                            if (_firstOcc)
                            {
                                // First retry changes only img sources; it also turns img
                                // src="https into img src="htt ps, so the https pattern checked
                                // next matches only src attributes of other tags.
                                html = html.Replace(_strFisr, _strSec);
                                pdfBuf = objHTMLToPDF.GeneratePdf(html);
                                retValue = true;
                            }
                        }
                        catch (Exception ex1)
                        {
                            retValue = false;
                        }
                        bool _firstOccre = html.Contains(_strThird);
                        try
                        {
                            // The second retry runs only if the first was skipped or failed; the
                            // non-short-circuit & evaluates both operands but gives the same
                            // result as && here.
                            if (!retValue & _firstOccre)
                            {
                                html = html.Replace(_strThird, _strFourth);
                                pdfBuf = objHTMLToPDF.GeneratePdf(html);
                                retValue = true;
                            }
                        }
                        catch (Exception ex1)
                        {
                            retValue = false;
                        }
                        try
                        {
                            // The last retry changes every "http" in the text. It runs only if
                            // both earlier retries failed or were skipped and at least one of the
                            // two patterns was absent, so when both patterns were present and both
                            // renders failed, false is returned.
                            if (!retValue && (!_firstOcc || !_firstOccre) && html.Contains(_strFifth))
                            {
                                html = html.Replace(_strFifth, _strSixth);
                                pdfBuf = objHTMLToPDF.GeneratePdf(html);
                                retValue = true;
                            }
                        }
                        catch (Exception ex1)
                        {
                            objHTMLToPDF = null;
                            retValue = false;
                            MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString :: ", ex);
                            MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                        }
                        // The file is written only after a successful retry.
                        if (retValue)
                        {
                            fs = new FileStream(saveName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Write);
                            fs.Write(pdfBuf, 0, pdfBuf.Length);
                            p_savedPdf = saveName;
                            fs.Dispose();
                            fs = null;
                        }
                    }
                    else
                    {
                        objHTMLToPDF = null;
                        retValue = false;
                        MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString :: ", ex);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                    }
                }
                catch (Exception ex1)
                {
                    MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString :: ", ex);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                }
            }
            finally
            {
                if (objHTMLToPDF != null)
                    objHTMLToPDF = null;
                if (pdfBuf != null)
                    pdfBuf = null;
                if (html != null)
                    html = null;
                // Disposes the stream when a write threw before the normal dispose.
                if (fs != null)
                {
                    fs.Dispose();
                    fs = null;
                }
            }
            return retValue;
        }


        /// <summary>
        /// Returns the PDF bytes for an HTML string without writing any file, or null when
        /// rendering fails. On failure, the img src rewrite and then the src="https rewrite are
        /// each tried when their pattern is present. Each successful render overwrites the buffer,
        /// so the result comes from the last render that succeeded. A retry that throws stops the
        /// retries and keeps any buffer from an earlier one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] HTMLToPDFromHtmlString(string html, CreateParams objWriterParam)
        {
            Random rand = null;
            NReco.PdfGenerator.HtmlToPdfConverter objHTMLToPDF = null;
            string strFile = string.Empty;
            bool retValue = true;
            byte[] pdfBuf = null;
            try
            {
                rand = new Random();
                objHTMLToPDF = ApplyPDFPageSettings(objWriterParam);
                string saveName = objWriterParam.TempStorageFolderPath + "\\" + rand.Next().ToString() + ".pdf";

                pdfBuf = objHTMLToPDF.GeneratePdf(html);
            }
            catch (Exception ex)
            {
                try
                {
                    var _strFisr = "img src=\"http";
                    var _strSec = "img src=\"htt p";
                    var _strThird = "src=\"https";
                    var _strFourth = "src=\"htt ps";
                    bool _firstOcc = html.Contains(_strFisr);
                    if (_firstOcc)
                    {
                        html = html.Replace(_strFisr, _strSec);
                        pdfBuf = objHTMLToPDF.GeneratePdf(html);
                        retValue = true;
                    }
                    bool _firstOccre = html.Contains(_strThird);
                    if (_firstOccre)
                    {
                        html = html.Replace(_strThird, _strFourth);
                        pdfBuf = objHTMLToPDF.GeneratePdf(html);
                        retValue = true;
                    }
                }
                catch (Exception ex1)
                {
                    MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString :: ", ex);
                }
            }
            finally
            {
                if (objHTMLToPDF != null)
                    objHTMLToPDF = null;
                if (html != null)
                    html = null;
            }
            try
            {
                // Success or failure is carried only by the returned array, so callers must test
                // it for null.
                if (pdfBuf != null)
                {

                }
                else
                {
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                if (pdfBuf == null)
                {
                    retValue = false;
                    MessageClass.ObjLogger.Error("Methods->HTMLToPDFromHtmlString :: ", ex);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                }
            }
            return pdfBuf;
        }
        /// <summary>
        /// Passes the UTF-8 bytes of the string to SautinSoft UseOffice with the
        /// UNICODE_TEXT_to_PDF direction and writes the result to Sys.pdf in the temp folder.
        /// Returns true with that path, or logs the error and returns false with p_savedPdf empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ConvertToPDFUsingUseOffice(string html, CreateParams objWriterParam, out string p_savedPdf)
        {
            bool retValue = true;
            p_savedPdf = string.Empty;
            SautinSoft.UseOffice objUseOffice = null;
            try
            {
                objUseOffice = new SautinSoft.UseOffice();
                objUseOffice.Serial = @"YOUR-USEOFFICE-SERIAL";
                int res = 0;
                res = objUseOffice.InitOffice();
                byte[] pdfBytes = System.Text.Encoding.UTF8.GetBytes(html);
                byte[] outPdf = objUseOffice.ConvertBytes(pdfBytes, SautinSoft.UseOffice.eDirection.UNICODE_TEXT_to_PDF);
                objUseOffice.CloseOffice();
                objUseOffice.Dispose();
                // The fixed name and FileMode.Create mean each call overwrites the previous
                // Sys.pdf.
                FileStream fs = new FileStream(objWriterParam.TempStorageFolderPath + "\\" + "Sys.pdf", FileMode.Create, FileAccess.Write, FileShare.None);
                fs.Write(outPdf, 0, outPdf.Length);
                fs.Close();
                fs.Dispose();
                fs = null;
                p_savedPdf = objWriterParam.TempStorageFolderPath + "\\" + "Sys.pdf";
            }
            catch (Exception ex)
            {
                retValue = false;
                MessageClass.ObjLogger.Error("Methods->ConvertToPDFUsingUseOffice :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (objUseOffice != null)
                {
                    objUseOffice.Dispose();
                    objUseOffice = null;
                }
            }
            return retValue;
        }
        /// <summary>
        /// Builds an NReco converter from pdfPageDetails: page size through GetPageSize,
        /// orientation, header and footer HTML in the configured font color and family, and
        /// margins. Errors are logged, and the converter is returned with whatever settings were
        /// applied before the failure. It is null only when the failure comes before it is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private NReco.PdfGenerator.HtmlToPdfConverter ApplyPDFPageSettings(CreateParams objWriterParam)
        {
            NReco.PdfGenerator.HtmlToPdfConverter objHTMLToPDF = null;
            string paperSize = string.Empty;
            // Extra space is added to the top and bottom margins only: 2 normally and 6 with Bates
            // numbering, e.g. Top_Margin "10" gives 16 when BatesNumbering is on.
            int space = 2;
            try
            {
                if (objWriterParam.pdfPageDetails.BatesNumbering)
                    space = 6;
                objHTMLToPDF = new NReco.PdfGenerator.HtmlToPdfConverter();
                paperSize = GetPageSize(objWriterParam);
                // Enum.Parse ignores case, so "a4" and "A4" both match; an orientation text that
                // names no PageOrientation member throws, and the header, footer and margins are
                // then left unset.
                objHTMLToPDF.Size = (NReco.PdfGenerator.PageSize)Enum.Parse(typeof(NReco.PdfGenerator.PageSize), paperSize, true);
                objHTMLToPDF.Orientation = (NReco.PdfGenerator.PageOrientation)Enum.Parse(typeof(NReco.PdfGenerator.PageOrientation), objWriterParam.pdfPageDetails.Paper_Orientation, true);
                // Header and footer text come from a cast to PDFSettings2; if pdfPageDetails is
                // another type the cast throws and the margins below are skipped.
                objHTMLToPDF.PageFooterHtml = "<font size=4 color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">" + ((TORTEZA.Writer.SysWriterCommon.PDFSettings2)objWriterParam.pdfPageDetails).PageFooterText + "</font>";
                objHTMLToPDF.PageHeaderHtml = "<font size=4 color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">" + ((TORTEZA.Writer.SysWriterCommon.PDFSettings2)objWriterParam.pdfPageDetails).PageHeaderText + "</font>";

                // float.Parse uses the current culture; an empty margin string leaves that side at
                // the converter's default.
                if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Bottom_Margin))
                    objHTMLToPDF.Margins.Bottom = float.Parse(objWriterParam.pdfPageDetails.Bottom_Margin) + space;
                if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Left_Margin))
                    objHTMLToPDF.Margins.Left = float.Parse(objWriterParam.pdfPageDetails.Left_Margin);
                if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Right_Margin))
                    objHTMLToPDF.Margins.Right = float.Parse(objWriterParam.pdfPageDetails.Right_Margin);
                if (!string.IsNullOrEmpty(objWriterParam.pdfPageDetails.Top_Margin))
                    objHTMLToPDF.Margins.Top = float.Parse(objWriterParam.pdfPageDetails.Top_Margin) + space;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ApplyPDFPageSettings :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return objHTMLToPDF;
        }
        /// <summary>
        /// Passes the configured paper size through only for letter, a4 and a3, matched
        /// case-insensitively but returned in the caller's casing. Any other value, or null, gives
        /// the member name of default(PageSize), which ApplyPDFPageSettings parses back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetPageSize(CreateParams objWriterParam)
        {
            string strFinalPageSize = string.Empty;
            try
            {
                if (objWriterParam.pdfPageDetails.Paper_Size != null)
                {
                    switch (objWriterParam.pdfPageDetails.Paper_Size.ToLower())
                    {
                        case "letter":
                            strFinalPageSize = objWriterParam.pdfPageDetails.Paper_Size;
                            break;
                        case "a4":
                            strFinalPageSize = objWriterParam.pdfPageDetails.Paper_Size;
                            break;
                        case "a3":
                            strFinalPageSize = objWriterParam.pdfPageDetails.Paper_Size;
                            break;
                        default:
                            strFinalPageSize = Convert.ToString(default(NReco.PdfGenerator.PageSize));
                            break;
                    }
                }
                else
                    strFinalPageSize = Convert.ToString(default(NReco.PdfGenerator.PageSize));
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetPageSize :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return strFinalPageSize;
        }

        /// <summary>
        /// Builds a new PDF with a random name in the temp folder that carries embedded file
        /// attachments, and returns its path. Message attachments are stamped onto a copy of
        /// output_pdf; when the item has none but AttachmentsName is set, AttachPDFOnPin embeds
        /// those files into a copy of p_strPDFPath. On success p_strPDFPath is deleted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AttachAttachmnts(string p_strPDFPath, CreateParams p_objParams, string output_pdf)
        {
            FileStream objFileStream = null;
            string[] arrAttachments = null;
            string strNewPDFPath = null;
            iTextSharp.text.pdf.PdfStamper objPdfStamper = null;
            string strAttachmntPath = null;
            string strAtchmntFileName = null;
            string emlPath = null;
            ArrayList lstAttachment = null;
            Random objRand = new Random();
            string strAtchmntPath = null;
            FileStream fileStream = null;
            byte[] fileData = null;
            string strAtchmntFolderPath = p_objParams.TempStorageFolderPath;
            PdfReader objPdfReader = null;
            MailManipulator objMailManipulator = null;

            try
            {
                //Getting emlPAth
                try
                {
                    // A non-Mail item makes this cast throw; the exception is swallowed and
                    // emlPath stays null.
                    emlPath = ((Mail)p_objParams.objGenericMsgItem).m_strEMLFilePath;
                }
                catch (Exception ex)
                {   //Found no eml existence
                }

                //Created Margd Pdf on TempStorage Folder Path
                strNewPDFPath = p_objParams.TempStorageFolderPath + Path.DirectorySeparatorChar + objRand.Next().ToString() + MessageClass.FileExtension;
                // The stream stays open through stamping; the stamper writes into it and has to be
                // closed before the stream.
                objFileStream = new FileStream(strNewPDFPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);

                // A null item or an item with no attachments goes to the AttachmentsName branch.
                if (p_objParams.objGenericMsgItem != null && p_objParams.objGenericMsgItem.Attachments.Count > 0)
                {
                    objPdfReader = new iTextSharp.text.pdf.PdfReader(output_pdf);
                    objPdfStamper = new iTextSharp.text.pdf.PdfStamper(objPdfReader, objFileStream);
                    foreach (Attachment objAttachment in p_objParams.objGenericMsgItem.Attachments)
                    {
                        // Embedded attachments always get a name with an extension: ".eml" when
                        // neither Extension nor FileName has one, and Extension appended when only
                        // it is set, e.g. FileName "Report" with Extension ".docx" gives
                        // Report.docx.
                        if (objAttachment.IsEmbeded)
                        {
                            if (objAttachment.Extension == null && string.IsNullOrEmpty(System.IO.Path.GetExtension(objAttachment.FileName)))
                                strAtchmntPath = strAtchmntFolderPath + "\\" + objAttachment.FileName + ".eml";
                            else if (!string.IsNullOrEmpty(objAttachment.Extension) && string.IsNullOrEmpty(System.IO.Path.GetExtension(objAttachment.FileName)))
                                strAtchmntPath = strAtchmntFolderPath + "\\" + objAttachment.FileName + objAttachment.Extension;
                            else
                                strAtchmntPath = strAtchmntFolderPath + "\\" + objAttachment.FileName;
                            // The bytes come from GetAttachmentBytes, which also receives the temp
                            // folder path.
                            byte[] b = GetAttachmentBytes(objAttachment, p_objParams.TempStorageFolderPath);
                            fileData = b;
                            // The path is cleaned whole, then rebuilt from the folder and the
                            // cleaned file name and cleaned again, so only the last segment
                            // becomes the embedded name.
                            strAtchmntPath = RemoveInvalidCharsFromFilePath(strAtchmntPath);
                            strAtchmntPath = RemoveInvalidCharsFromFilePath(strAtchmntFolderPath + "\\" + Path.GetFileName(strAtchmntPath));
                        }
                        else
                        {
                            strAtchmntPath = strAtchmntFolderPath + "\\" + objAttachment.FileName;
                            strAtchmntPath = RemoveInvalidCharsFromFilePath(strAtchmntPath);
                            strAtchmntPath = RemoveInvalidCharsFromFilePath(strAtchmntFolderPath + "\\" + Path.GetFileName(strAtchmntPath));
                            // Non-embedded attachments supply their bytes directly from AsArray.
                            fileData = objAttachment.AsArray;
                        }

                        try
                        {
                            // The file name is used as the embedded file's description, stored
                            // name and display name.
                            objPdfStamper.AddFileAttachment(Path.GetFileName(strAtchmntPath), fileData, Path.GetFileName(strAtchmntPath), Path.GetFileName(strAtchmntPath));
                            // Any file already at that temp path is deleted after stamping; a
                            // failed stamp is logged, a failed delete is ignored, and the loop
                            // continues with the next attachment.
                            if (!string.IsNullOrEmpty(strAtchmntPath) && System.IO.File.Exists(strAtchmntPath))
                            {
                                try
                                {
                                    File.Delete(strAtchmntPath);
                                }
                                catch (Exception ex)
                                {
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods->AttachAttachmnts :: ", ex);
                            MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                        }
                    }
                }
                else if (p_objParams.AttachmentsName != null)
                {
                    this.AttachPDFOnPin(p_strPDFPath, p_objParams, objFileStream, strNewPDFPath);
                }

                // Closing the stamper writes the finished PDF into objFileStream, so it comes
                // before the reader and stream are closed; FormFlattening is set first so it
                // applies to that output.
                if (objPdfStamper != null)
                {
                    objPdfStamper.FormFlattening = true;
                    objPdfStamper.Dispose();
                    objPdfStamper.Close();
                    objPdfStamper = null;
                }
                if (objPdfReader != null)
                {
                    objPdfReader.Close();
                    objPdfReader.Dispose();
                    objPdfReader = null;
                }
                if (objFileStream != null)
                {
                    objFileStream.Dispose();
                    objFileStream.Close();
                    objFileStream = null;
                }

                // The input PDF is removed once the new one has been written; a failed delete is
                // ignored.
                if (!string.IsNullOrEmpty(p_strPDFPath) && System.IO.File.Exists(p_strPDFPath))
                {
                    try
                    { File.Delete(p_strPDFPath); }
                    catch (Exception ex)
                    { }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AttachAttachmnts :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                // The input PDF is kept and returned; the new file was not completed.
                return p_strPDFPath;
            }
            finally
            {
                if (lstAttachment != null)
                    lstAttachment = null;
                if (objMailManipulator != null)
                    objMailManipulator = null;
                // Closes whatever is still open when an exception left the normal close sequence
                // unfinished.
                if (objFileStream != null)
                {
                    objFileStream.Close();
                    objFileStream = null;
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                if (arrAttachments != null)
                {
                    arrAttachments = null;
                }
                if (objPdfStamper != null)
                {
                    objPdfStamper.Close();
                    objPdfStamper.Dispose();
                    objPdfStamper = null;
                }
                if (objPdfReader != null)
                {
                    objPdfReader.Close();
                    objPdfReader.Dispose();
                    objPdfReader = null;
                }
            }
            // Reached only on the success path, since the catch returns; the input file is
            // normally already gone by then.
            if (!string.IsNullOrEmpty(p_strPDFPath) && System.IO.File.Exists(p_strPDFPath))
            {
                try
                { File.Delete(p_strPDFPath); }
                catch (Exception ex)
                { }
            }
            p_strPDFPath = strNewPDFPath;
            return p_strPDFPath;
        }

        /// <summary>
        /// Embeds each file listed in AttachmentsName into a copy of the PDF at p_strPDFPath,
        /// writing through the caller's stream f_objStream. The source and target PDFs are skipped
        /// by case-insensitive path comparison, so neither is embedded into itself. A file that
        /// cannot be read or embedded is logged, and the rest are still processed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AttachPDFOnPin(string p_strPDFPath, CreateParams p_objParams, FileStream f_objStream, string f_strFinalPDFPath)
        {
            string[] arrAttachments = null;
            PdfStamper objPdfStamper = null;

            try
            {
                // ToArray(typeof(string)) throws if any element is not a string, which goes to the
                // outer catch before anything is stamped.
                arrAttachments = (string[])p_objParams.AttachmentsName.ToArray(typeof(string));

                // Leaving the using block closes the stamper, which writes the PDF into
                // f_objStream; the caller closes the stream afterwards.
                using (objPdfStamper = new iTextSharp.text.pdf.PdfStamper(new iTextSharp.text.pdf.PdfReader(p_strPDFPath), f_objStream))
                {
                    foreach (string strPath in arrAttachments)
                    {
                        if (strPath.Equals(p_strPDFPath, StringComparison.OrdinalIgnoreCase))
                            continue;

                        if (strPath.Equals(f_strFinalPDFPath, StringComparison.OrdinalIgnoreCase))
                            continue;

                        try
                        {
                            // The whole file is read into memory, and its file name becomes the
                            // embedded file's name.
                            PdfFileSpecification objPdfFSpec = PdfFileSpecification.FileEmbedded(objPdfStamper.Writer, strPath, Path.GetFileName(strPath), System.IO.File.ReadAllBytes(strPath));
                            objPdfStamper.AddFileAttachment(Path.GetFileName(strPath), objPdfFSpec);
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods->AttachPDFOnPin :: ", ex);
                            MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AttachPDFOnPin :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                if (objPdfStamper != null)
                {
                    objPdfStamper.Close();
                    objPdfStamper = null;
                }
            }

        }




    }
}
