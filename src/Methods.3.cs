/*
 * Stamps Bates numbers, and optionally today's date, onto every page of a PDF, and adds generated
 * pages (mail properties, raw RTF source, custodian details) by rendering HTML to a PDF page and
 * merging it with the input. GeneratePdfBates drives the stamping. writeBatesNumber opens the
 * input with iTextSharp and, for each page, asks getFormatedNumber for the label; that method pads
 * and advances the page counter and hands off to setBatesNumberOnPage, while setTextOrientation
 * and setDateOrientation place the text. The stamped bytes go to a new temp file whose path is
 * returned. When numbering runs across PDFs, the last page number is kept in the static
 * Methods.BatesNumberAcrossPDF and becomes the next file's start, so the order of calls sets the
 * numbering. The append methods write to fixed names in the temp folder and return that path, or
 * the input path when no merged file exists.
 */
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NReco.PdfGenerator;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using ipdf = iTextSharp.text.pdf;

namespace PDFWriter
{
    internal partial class Methods
    {
        #region Generate Bates Numbers

        /// <summary>
        /// Generate the Bates Numbers over PDF file
        /// </summary>
        /// <param name="OutPdfPath">Path string of the input pdf</param>
        /// <param name="objParam">CreateParam object with all Objects.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GeneratePdfBates(string OutPdfPath, CreateParams objParam)
        {
            // Holds the returned path. It stays null unless the stamped bytes are written and
            // closed, so a null result means no Bates settings were present or some step threw.
            string tempPdfPath = null;
            string tempPath = null;
            Random rand = null;
            FileStream fs = null;
            try
            {
                Int64 seedForPage = 0, seedForFile = 0;
                if (objParam.pdfPageDetails.PdfBatesNum != null)
                {
                    // Convert.ToInt32 turns a null string into 0, so an unset file start number
                    // gives file number 0. An empty or non-numeric string, or a value beyond
                    // Int32, throws, and the call returns null even though the variables are
                    // Int64.
                    seedForPage = Convert.ToInt32(objParam.pdfPageDetails.PdfBatesNum.BatesStartNo);
                    seedForFile = Convert.ToInt32(objParam.pdfPageDetails.PdfBatesNum.BatesStartNoForFile);
                    string batesNumber;
                    // seedForPage is passed by value, so the counter advanced page by page inside
                    // writeBatesNumber is not seen here. The carry to the next file goes through
                    // Methods.BatesNumberAcrossPDF instead.
                    var pdf = writeBatesNumber(OutPdfPath, seedForPage, seedForFile, out batesNumber, objParam);

                    Int64 newSeed = 0;
                    if (!string.IsNullOrEmpty(objParam.pdfPageDetails.PdfBatesNum.BatesStartNo) && !string.IsNullOrEmpty(objParam.pdfPageDetails.PdfBatesNum.IncrementedBy))
                    {
                        newSeed = Convert.ToInt64(objParam.pdfPageDetails.PdfBatesNum.BatesStartNo) + Convert.ToInt64(objParam.pdfPageDetails.PdfBatesNum.IncrementedBy);
                    }
                    // With numbering across PDFs, the next file starts one increment past the last
                    // number stamped here. Example: start 100, increment 1, three pages give 100,
                    // 101 and 102. BatesNumberAcrossPDF then holds "102", so BatesStartNo becomes
                    // "103" for the next call. A failure here is logged and the temp file is still
                    // written.
                    if (!string.IsNullOrEmpty(objParam.pdfPageDetails.PdfBatesNum.BatesStartNo) && !string.IsNullOrEmpty(objParam.pdfPageDetails.PdfBatesNum.IncrementedBy) && objParam.pdfPageDetails.PdfBatesNum.BatesAcrossPDF)
                    {
                        try
                        {
                            objParam.pdfPageDetails.PdfBatesNum.BatesStartNo = (Convert.ToInt64(Methods.BatesNumberAcrossPDF) + Convert.ToInt64(objParam.pdfPageDetails.PdfBatesNum.IncrementedBy)).ToString();
                        }
                        catch (Exception exp)
                        {
                            MessageClass.ObjLogger.Error("Methods->GeneratePdfBates :: ", exp);
                        }
                    }
                    // The temp name is a new GUID, so two calls in the same clock tick do not pick
                    // the same name. CreateNew throws if the name already exists, and the catch
                    // then makes this call return null.
                    rand = new Random();
                    tempPdfPath = objParam.TempStorageFolderPath + "\\" + Guid.NewGuid().ToString() + ".pdf";
                    fs = new FileStream(tempPdfPath, FileMode.CreateNew);
                    fs.Write(pdf, 0, pdf.Length);
                    fs.Close();
                    // tempPath is set only after the write and close succeed. If the write fails,
                    // the file may stay on disk but the call returns null.
                    tempPath = tempPdfPath;
                }
            }
            catch (Exception exec)
            {
                // A null byte array from writeBatesNumber makes pdf.Length throw, so a failed
                // stamping also ends here and returns null.
                MessageClass.ObjLogger.Error("Methods->GeneratePdfBates :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);

            }
            finally
            {
                // On success Close has already run. Dispose here covers the case where Write threw
                // with the stream still open.
                if (fs != null)
                    fs.Dispose();
            }
            return tempPath;
        }

        /// <summary>
        /// Stamps the label on every page of the PDF at pdfFile and, when enabled, the date as
        /// well. It returns the whole stamped document as bytes, or null on any failure. The page
        /// counter starts at seedForPage and moves as getFormatedNumber advances it, while the file
        /// number stays the same for all pages. batesNumber receives the first page's label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private byte[] writeBatesNumber(string pdfFile, Int64 seedForPage, Int64 SeedForFile, out string batesNumber, CreateParams p_objParam)
        {
            byte[] pdfBytes = null;
            string batesNo = null;
            ipdf.PdfReader pdfReader = null;
            try
            {
                string dateFormat = null;
                pdfReader = new ipdf.PdfReader(pdfFile);
                if (p_objParam.pdfPageDetails.PdfBatesNum != null)
                    batesNo = p_objParam.pdfPageDetails.PdfBatesNum.PrefixText;

                if (!string.IsNullOrEmpty(batesNo))
                    dateFormat = batesNo.Trim();
                // The out parameter must hold a value on every path. It is set here and set again
                // to null in the catch.
                batesNumber = null;

                // The stamper writes the whole modified document into this in-memory stream when
                // it is closed, so the input file itself is never changed.
                MemoryStream memoryStream = new MemoryStream();
                ipdf.PdfStamper pdfStamper = new ipdf.PdfStamper(pdfReader, memoryStream);
                // Marks that the first page's label has been captured, so batesNumber carries the
                // document's first number, not its last.
                Boolean blnForBateNo = false;
                // iTextSharp numbers pages from 1. Each pass stamps one page and advances
                // seedForPage, so the labels run in page order.
                for (int i = 1; i <= pdfReader.NumberOfPages; i++)
                {
                    // The size with rotation applied swaps width and height for pages turned by 90
                    // or 270 degrees. The placement methods use this size for their offsets.
                    Rectangle pageSize = pdfReader.GetPageSizeWithRotation(i);
                    // Over-content is drawn above the existing page content, so the label is not
                    // covered by the page's own graphics.
                    ipdf.PdfContentByte pdfPageContents = pdfStamper.GetOverContent(i);
                    // The text object opened here is closed by EndText at the end of each page,
                    // whether or not a label or date was drawn.
                    pdfPageContents.BeginText();

                        ipdf.BaseFont font = getBaseFont(p_objParam.pdfPageDetails.PdfBatesNum._FontType= p_objParam.pdfPageDetails.PdfBatesNum._FontType);
                    // FontSize must parse as an Int32. A non-numeric value throws and the whole
                    // document yields null.
                    pdfPageContents.SetFontAndSize(font, Convert.ToInt32(p_objParam.pdfPageDetails.PdfBatesNum.FontSize));
                    // ColorSelected is nullable. Without a value, the fill colour stays at the
                    // content stream default, which in PDF is black.
                    if (p_objParam.pdfPageDetails.PdfBatesNum.ColorSelected != null)
                    {
                        pdfPageContents.SetRgbColorFill((int)p_objParam.pdfPageDetails.PdfBatesNum.ColorSelected.Value.R,
                                                           (int)p_objParam.pdfPageDetails.PdfBatesNum.ColorSelected.Value.G,
                                                           (int)p_objParam.pdfPageDetails.PdfBatesNum.ColorSelected.Value.B);
                    }

                    // Returns this page's label and, unless SameBatesNo is set, adds IncrementedBy
                    // to seedForPage, so the next page gets the next number.
                    string msg = getFormatedNumber(ref seedForPage, SeedForFile, p_objParam);
                    if (!blnForBateNo)
                    {
                        batesNumber = msg;
                        blnForBateNo = true;
                    }

                    // A null or empty label draws nothing for the number. The date stamp below is
                    // handled independently of it.
                    if (!string.IsNullOrEmpty(msg))
                    {
                        setTextOrientation(pageSize, pdfPageContents, p_objParam, msg);
                        // The position is computed from the untrimmed label, but the text shown is
                        // trimmed.
                        pdfPageContents.ShowText(msg.Trim());
                    }

                    if (p_objParam.pdfPageDetails.PdfBatesNum.ChkDateTime)
                    {
                        // The date gets its own start point from _DateStampPosition and is shown
                        // with two leading spaces.
                        string dtText = getDateText(p_objParam.pdfPageDetails.PdfBatesNum._DateTimeFormat);
                        setDateOrientation(pageSize, pdfPageContents, p_objParam);
                        pdfPageContents.ShowText("  " + dtText);
                    }
                    pdfPageContents.EndText();
                }

                if (pdfStamper != null)
                {
                    // Flattening turns any form fields into static page content. Closing the
                    // stamper flushes the stamped document into memoryStream, so it must happen
                    // before ToArray.
                    pdfStamper.FormFlattening = true;
                    pdfStamper.Close();
                }
                pdfStamper = null;
                if (pdfReader != null)
                {
                    // The reader is released only after the stamper, which reads from it, has been
                    // closed.
                    pdfReader.Dispose();
                    pdfReader.Close();
                }
                pdfReader = null;

                // MemoryStream.ToArray still returns the contents after the stamper has closed the
                // stream.
                return memoryStream.ToArray();
            }
            catch (Exception exec)
            {
                // Any failure in reading, stamping or closing ends here. The partial output is
                // discarded and null is returned.
                MessageClass.ObjLogger.Error("Methods->writeBatesNumber :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);
                if (pdfReader != null)
                    pdfReader.Close();
                batesNumber = null;
                return pdfBytes;
            }
        }

        /// <summary>
        /// Sets the Bates label's start point from _BatesNumberPosition. PDF coordinates start at
        /// the bottom-left corner, so top positions subtract from the page height and bottom
        /// positions use a fixed y of 7 points. Centre and right positions shift left by amounts
        /// based on the label length. Any Paper_Orientation other than "landscape" (compared
        /// case-insensitively) takes the portrait offsets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setTextOrientation(Rectangle pageSize, ipdf.PdfContentByte pdfPageContents, CreateParams p_objParam, string word)
        {
            int height = 0;
            switch (p_objParam.pdfPageDetails.PdfBatesNum._BatesNumberPosition)
            {
                case Position.topLeft:
                    pdfPageContents.SetTextMatrix(15, pageSize.Height - 15);
                    break;
                case Position.topCenter:

                    if (p_objParam.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                    {
                        // Labels shorter than 5 characters move left less. Example: a landscape
                        // width of 792 and the label "0012" give x = 396 - 30 = 366, while a
                        // 10-character label gives 396 - 80 = 316.
                        if (word.Length < 5)
                        {
                            pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 30, pageSize.Height - 20);
                        }
                        else
                            pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 80, pageSize.Height - 20);
                    }
                    else
                    {
                        pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 60, pageSize.Height - 20);
                    }
                    break;
                case Position.topRight:
                    int lenForBatesNo = 0;
                    // Right alignment is estimated from the character count. Example: a
                    // 9-character label gives 109, so on a page 612 points wide the text starts at
                    // x = 503.
                    lenForBatesNo = word_count_pixel_approximation(word);

                    pdfPageContents.SetTextMatrix(pageSize.Width - lenForBatesNo, pageSize.Height - 30);
                    break;
                // Bottom positions sit at y = 7, just above the page's lower edge.
                case Position.bottomLeft:
                    height = 7;
                    pdfPageContents.SetTextMatrix(10, height);
                    break;
                case Position.bottomCenter:
                    height = 7;
                    if (p_objParam.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                    {

                        if (word.Length < 5)
                        {
                            pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 10, height);
                        }
                        else
                            pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 50, height);
                    }
                    else
                    {
                        if (word.Length < 5)
                        {
                            pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 30, height);
                        }
                        else
                            pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 60, height);
                    }
                    break;
                case Position.bottomRight:
                    int lenForBatesNo1 = 0;
                    lenForBatesNo1 = word_count_pixel_approximation(word);
                    height = 7;
                    pdfPageContents.SetTextMatrix(pageSize.Width - (lenForBatesNo1), height);
                    break;


                default:
                    pdfPageContents.SetTextMatrix(15, pageSize.Height - 15);
                    break;
            }
        }
        /// <summary>
        /// Maps a lower-case font name to a built-in PDF Type 1 font with Cp1250 encoding and no
        /// embedding. The match is case-sensitive, so "Courier", any unknown name or null falls
        /// back to Courier. "times" selects the bold face, while "times-roman" gives the regular
        /// one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ipdf.BaseFont getBaseFont(string font)
        {
            switch (font)
            {
                case "courier":
                    return ipdf.BaseFont.CreateFont("Courier", "Cp1250", false);
                case "helvetica":
                    return ipdf.BaseFont.CreateFont("Helvetica", "Cp1250", false);
                case "symbol":
                    return ipdf.BaseFont.CreateFont("Symbol", "Cp1250", false);
                case "times":
                    return ipdf.BaseFont.CreateFont("Times-Bold", "Cp1250", false);
                case "times-roman":
                    return ipdf.BaseFont.CreateFont("Times-Roman", "Cp1250", false);
                case "zapfdingbats":
                    return ipdf.BaseFont.CreateFont("ZapfDingbats", "Cp1250", false);
                default:
                    return ipdf.BaseFont.CreateFont("Courier", "Cp1250", false);
            }
        }
        /// <summary>
        /// Estimates, in points, how far left of the right edge the label must start, as its length
        /// plus a band offset. The offsets that take effect are: under 5 characters +60, 5 to 9
        /// +100, 10 to 29 +150, 30 to 49 +250, 50 to 100 +260, 101 to 150 +300, above 150 +400.
        /// Example: a 12-character label returns 162 and a 35-character one returns 285. The
        /// estimate does not depend on font or size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int word_count_pixel_approximation(string data)
        {
            int offSetbutton = 0;
            if (data.Length < 10)
            {
                if (data.Length < 5)
                {
                    offSetbutton = data.Length + 60;
                }
                else
                    offSetbutton = data.Length + 100;
            }

            else if (data.Length < 20)
            {
                if (data.Length < 10)
                {
                    offSetbutton = data.Length + 120;
                }
                else
                    offSetbutton = data.Length + 150;
            }

            else if (data.Length < 30)
            {
                if (data.Length < 20)
                {
                    offSetbutton = data.Length + 200;
                }
                else
                    offSetbutton = data.Length + 150;
            }
            else if (data.Length < 50)
            {
                if (data.Length < 30)
                {
                    offSetbutton = data.Length + 280;
                }
                else
                    offSetbutton = data.Length + 250;
            }
            else if (data.Length <= 100)
            {
                if (data.Length < 50)
                {
                    offSetbutton = data.Length + 300;
                }
                else
                    offSetbutton = data.Length + 260;
            }
            else if (data.Length <= 150)
            {
                if (data.Length < 100)
                {
                    offSetbutton = data.Length + 350;
                }
                else
                    offSetbutton = data.Length + 300;
            }
            else
                offSetbutton = data.Length + 400;
            return offSetbutton;
        }
        /// <summary>
        /// Places the date at the left edge, 20 points below the top, whatever position is
        /// configured.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setDateOrientation(Rectangle pageSize, ipdf.PdfContentByte pdfPageContents)
        {
            pdfPageContents.SetTextMatrix(0, pageSize.Height - 20);
        }
        /// <summary>
        /// Sets the date's start point from _DateStampPosition. The offsets follow those of the
        /// Bates label, but top positions sit 22 or 23 points below the top edge. Right positions
        /// use a fixed 100 or 101 points from the right edge instead of a length estimate. As with
        /// the label, any orientation other than "landscape" uses the portrait offsets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setDateOrientation(Rectangle pageSize, ipdf.PdfContentByte pdfPageContents, CreateParams p_objParam)
        {
            int height = 0;
            switch (p_objParam.pdfPageDetails.PdfBatesNum._DateStampPosition)
            {
                case Position.topLeft:
                    pdfPageContents.SetTextMatrix(15, pageSize.Height - 23);
                    break;
                case Position.topCenter:
                    if (p_objParam.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                    {
                        pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 80, pageSize.Height - 22);
                    }
                    else
                    {
                        pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 60, pageSize.Height - 22);
                    }
                    break;
                case Position.topRight:
                    pdfPageContents.SetTextMatrix(pageSize.Width - 100, pageSize.Height - 22);
                    break;
                case Position.bottomLeft:
                    height = 7;
                    pdfPageContents.SetTextMatrix(10, height);
                    break;
                case Position.bottomCenter:
                    height = 7;
                    if (p_objParam.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                    {
                        pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 50, height);
                    }
                    else
                    {
                        pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 60, height);
                    }
                    break;
                case Position.bottomRight:
                    int offSetbutton = 0;
                    offSetbutton = 101;
                    height = 7;
                    pdfPageContents.SetTextMatrix(pageSize.Width - offSetbutton, height);
                    break;

                default:
                    pdfPageContents.SetTextMatrix(15, pageSize.Height - 15);
                    break;
            }
        }

        /// <summary>
        /// Sets a start point for the given position. Bottom positions sit 10 points above
        /// PDFLayout.BottomHeight, and bottom-right starts PDFLayout.BottomRightX points from the
        /// right edge. Any other position starts at x 0, 20 points below the top.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setTextOrientationForConfidential(Rectangle pageSize, ipdf.PdfContentByte pdfPageContents, Position position)
        {
            int height = 0;
            switch (position)
            {
                case Position.topLeft:
                    pdfPageContents.SetTextMatrix(30, pageSize.Height - 60);
                    break;
                case Position.topCenter:
                    pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 100, pageSize.Height - 20);
                    break;
                case Position.topRight:
                    pdfPageContents.SetTextMatrix(pageSize.Width - 120, pageSize.Height - 20);
                    break;
                case Position.bottomLeft:
                    height = PDFLayout.BottomHeight;
                    pdfPageContents.SetTextMatrix(20, height + 10);
                    break;
                case Position.bottomCenter:
                    height = PDFLayout.BottomHeight;
                    pdfPageContents.SetTextMatrix(pageSize.Width / 2 - 100, height + 10);
                    break;
                case Position.bottomRight:
                    int offSetbutton = PDFLayout.BottomRightX;
                    height = PDFLayout.BottomHeight;
                    pdfPageContents.SetTextMatrix(pageSize.Width - offSetbutton, height + 10);
                    break;

                default:
                    pdfPageContents.SetTextMatrix(0, pageSize.Height - 20);
                    break;
            }
        }
        /// <summary>
        /// Sets the Bates start point without a length estimate. Centre positions start exactly at
        /// mid-width, and bottom positions use PDFLayout.BottomHeight directly, without the
        /// 10-point lift of setTextOrientationForConfidential.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setTextOrientation(Rectangle pageSize, ipdf.PdfContentByte pdfPageContents, CreateParams p_objParam)
        {
            int height = 0;
            switch (p_objParam.pdfPageDetails.PdfBatesNum._BatesNumberPosition)
            {
                case Position.topLeft:
                    pdfPageContents.SetTextMatrix(30, pageSize.Height - 70);
                    break;
                case Position.topCenter:
                    pdfPageContents.SetTextMatrix(pageSize.Width / 2, pageSize.Height - 30);
                    break;
                case Position.topRight:
                    pdfPageContents.SetTextMatrix(pageSize.Width - 120, pageSize.Height - 30);
                    break;
                case Position.bottomLeft:
                    height = PDFLayout.BottomHeight;
                    pdfPageContents.SetTextMatrix(20, height);
                    break;
                case Position.bottomCenter:
                    height = PDFLayout.BottomHeight;
                    pdfPageContents.SetTextMatrix(pageSize.Width / 2, height);
                    break;
                case Position.bottomRight:
                    int offSetbutton = PDFLayout.BottomRightX;
                    height = PDFLayout.BottomHeight;
                    pdfPageContents.SetTextMatrix(pageSize.Width - offSetbutton, height);
                    break;

                default:
                    pdfPageContents.SetTextMatrix(0, pageSize.Height - 20);
                    break;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getFormatedNumber(ref Int64 seedForPage, Int64 SeedForFile, CreateParams p_objParam)
        {
            string leadingZero = null;
            string leadingZeroFile = null;
            string constPage = null;
            string constFile = null;
            // Both numbers are captured as text before any increment, so the label shows the
            // current value while the counter moves on for the next page.
            constPage = seedForPage.ToString();
            constFile = SeedForFile.ToString();
            if (p_objParam.pdfPageDetails.PdfBatesNum != null)
            {
                string totalDigit = p_objParam.pdfPageDetails.PdfBatesNum.BatesNoOfDigit;
                string totalDigitFile = p_objParam.pdfPageDetails.PdfBatesNum.BatesNoOfDigitForFile;
                string incrementBy = p_objParam.pdfPageDetails.PdfBatesNum.IncrementedBy;

                // Pads with zeros up to BatesNoOfDigit. Example: seed 12 with "6" adds four zeros,
                // giving "000012". A number already as long or longer is kept whole, never cut. A
                // null digit count converts to 0 and pads nothing, while an empty or non-numeric
                // one throws.
                for (int i = 0; i < Convert.ToInt32(totalDigit) - constPage.Length; i++)
                {
                    leadingZero = leadingZero + "0";
                }
                // The file number is padded only when its digit count is set. Otherwise
                // leadingZeroFile stays null, which concatenates as empty.
                if (!string.IsNullOrEmpty(totalDigitFile))
                {
                    for (int i = 0; i < Convert.ToInt32(totalDigitFile) - constFile.Length; i++)
                    {
                        leadingZeroFile = leadingZeroFile + "0";
                    }
                }
                // With SameBatesNo the counter never moves, so every page shows the same number.
                // IncrementedBy must parse as an Int32, and a null value converts to 0, which also
                // leaves the counter in place.
                if (!p_objParam.pdfPageDetails.PdfBatesNum.SameBatesNo)
                {
                    seedForPage = seedForPage + Convert.ToInt32(incrementBy);
                }
            }
            if (p_objParam.pdfPageDetails.PdfBatesNum.BatesAcrossPDF)
            {
                // Stores this page's unpadded number in the static field, which all instances
                // share. After the last page it holds the final number used, and GeneratePdfBates
                // adds the increment to it for the next file.
                Methods.BatesNumberAcrossPDF = constPage;
            }
            // Null padding strings concatenate as empty, so an unpadded number passes through
            // unchanged.
            return setBatesNumberOnPage(leadingZero + constPage, leadingZeroFile + constFile, p_objParam);
        }
        /// <summary>
        /// When a file digit count is set, the text carries the file number before the page number.
        /// Otherwise it carries the page number only. For example, with file prefix "F", file
        /// number "0007", separator "-", page prefix "P", page number "000012" and empty suffixes,
        /// the result is "F0007-P000012".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string setBatesNumberOnPage(string batesNumber, string formatForFile, CreateParams p_objParam)
        {
            try
            {

                if (p_objParam.pdfPageDetails.PdfBatesNum != null)
                {
                    // Without a file digit count the file number is left out, but the file prefix,
                    // file suffix and separator are still written. Null parts concatenate as
                    // empty, so with those three unset the label is page prefix, page number and
                    // suffix only.
                    if (!string.IsNullOrEmpty(p_objParam.pdfPageDetails.PdfBatesNum.BatesNoOfDigitForFile))
                        return p_objParam.pdfPageDetails.PdfBatesNum.PrefixTextForFile + formatForFile + p_objParam.pdfPageDetails.PdfBatesNum.SufixTextForFile + p_objParam.pdfPageDetails.PdfBatesNum.TextSeperator + p_objParam.pdfPageDetails.PdfBatesNum.PrefixText + batesNumber + p_objParam.pdfPageDetails.PdfBatesNum.SufixText;
                    else
                        return p_objParam.pdfPageDetails.PdfBatesNum.PrefixTextForFile + p_objParam.pdfPageDetails.PdfBatesNum.SufixTextForFile + p_objParam.pdfPageDetails.PdfBatesNum.TextSeperator + p_objParam.pdfPageDetails.PdfBatesNum.PrefixText + batesNumber + p_objParam.pdfPageDetails.PdfBatesNum.SufixText;
                }
                // With no Bates settings the result is null, and writeBatesNumber then draws no
                // label.
                return null;
            }
            catch (Exception exec)
            {
                MessageClass.ObjLogger.Error("Methods->setBatesNumberOnPage :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);
                return null;
            }
        }
        /// <summary>
        /// Returns today's local date, without time, in one of eight layouts chosen by the format
        /// with its dashes removed. The output always uses dashes. Uppercase "YY" in the format is
        /// matched as written and gives a two-digit year, so a lower-case "ddMMyy" does not match
        /// and falls back to day-month-four-digit-year. A null format makes Replace throw, and the
        /// method logs the error and returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getDateText(string date_format)
        {
            try
            {
                DateTime dt = DateTime.Today;
                switch (date_format.Replace("-", ""))
                {
                    case "ddMMyyyy":
                        return dt.ToString("dd-MM-yyyy");
                    case "MMddyyyy":
                        return dt.ToString("MM-dd-yyyy");
                    case "yyyyddMM":
                        return dt.ToString("yyyy-dd-MM");
                    case "ddMMYY":
                        return dt.ToString("dd-MM-yy");
                    case "MMddYY":
                        return dt.ToString("MM-dd-yy");
                    case "YYddMM":
                        return dt.ToString("yy-dd-MM");
                    case "yyyyMMdd":
                        return dt.ToString("yyyy-MM-dd");
                    case "YYMMdd":
                        return dt.ToString("yy-MM-dd");
                    default:
                        return dt.ToString("dd-MM-yyyy");
                }
            }
            catch (Exception exec)
            {
                MessageClass.ObjLogger.Error("Methods->getDateText :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);
                return null;
            }
        }
        #endregion

        #region Mail Properties
        /// <summary>
        /// Appends a page listing the mail's properties after the document, then deletes the input
        /// PDF (once the merged file is written) and the generated page. The merged file is always
        /// written to the fixed name with_AllProp.pdf in the temp folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AppendAllProperties(string OutPdfPath, CreateParams objParam)
        {
            // The merged file name is fixed, so each call deletes and replaces the result of the
            // previous call in the same temp folder.
            string tempPdfPath = objParam.TempStorageFolderPath + "\\with_AllProp.pdf";
            List<string> inputfilelist = new List<string>();
            string file_name = null;
            ConvertToPDF objCon = null;
            StringBuilder str_mailProp = null;
            object proValue = null;
            TORTEZA.SysMessagingItems.Mail mail = null;
            string tempHtmlFile = null;
            string html_string = null;
            string attachmentFilePath = null;
            try
            {
                try
                {
                    // Removing a leftover result first makes the File.Exists checks below reflect
                    // only this call's merge. A failed delete is logged and work continues.
                    if (System.IO.File.Exists(tempPdfPath))
                        System.IO.File.Delete(tempPdfPath);
                }
                catch (Exception ex)
                {
                    MessageClass.ObjLogger.Error("Methods->AppendAllProperties :: ", ex);
                    MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                }
                // The input goes first in the merge list, so the properties page follows the
                // document.
                if (!string.IsNullOrEmpty(OutPdfPath)) inputfilelist.Add(OutPdfPath);
                objCon = new ConvertToPDF();
                str_mailProp = new StringBuilder();
                // objGenericMsgItem must be a Mail. Any other type throws InvalidCastException,
                // and the method returns null.
                mail = (TORTEZA.SysMessagingItems.Mail)objParam.objGenericMsgItem;
                str_mailProp.Append("<html><font face=\"Courier New,Arial\" size=4>");
                str_mailProp.Append("<b>Mail Properties List:</b><br><br>");
                str_mailProp.Append("<Table>");
                // Each property key becomes a table row holding the key and its value, both
                // HTML-encoded, so markup in mail data shows as text. The HTML and RTF bodies are
                // left out, and a property whose value is null gets no row. A failure on one key
                // is logged and the loop goes on.
                foreach (string key in objParam.Properties.Keys)
                {
                    try
                    {
                        if (key == "HTMLBody" || key == "RTFBody")
                        {
                            continue;
                        }
                        if (key != null)
                            proValue = getMailPropertyValue(mail, key);
                        if (proValue != null)
                        {
                            str_mailProp.Append("<tr><td style = 'vertical-align:top;'><b>" + WebUtility.HtmlEncode(key) + ":</b></td>");
                            str_mailProp.Append("<td>" + WebUtility.HtmlEncode(proValue.ToString()) + "</td></tr>");
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageClass.ObjLogger.Error("Methods->AppendAllPropertiesForeach Loop :: ", ex);
                        MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
                    }
                }
                str_mailProp.Append("</Table>");
                file_name = objParam.TempStorageFolderPath + "\\AllProp.html";
                html_string = str_mailProp.ToString();

                // HTMLToPDFromHtmlString renders the page and reports its file through the out
                // parameter. The page is merged only on success; if rendering fails, no merged
                // file exists and the input path is returned.
                if (HTMLToPDFromHtmlString(html_string, objParam, out attachmentFilePath))
                {
                    inputfilelist.Add(attachmentFilePath);
                    objCon.Merge(inputfilelist, tempPdfPath);
                }

                // Deletion failures are ignored on purpose. The input PDF is deleted only when the
                // merge result was written; otherwise it is kept and returned.
                try
                {
                    if (!string.IsNullOrEmpty(OutPdfPath) && File.Exists(OutPdfPath) && File.Exists(tempPdfPath))
                        File.Delete(OutPdfPath);
                    if (!string.IsNullOrEmpty(attachmentFilePath) && File.Exists(attachmentFilePath))
                        File.Delete(attachmentFilePath);
                }
                catch (Exception)
                {
                }
                str_mailProp = null;
                // The merged path is returned, or the input path when no merged file was written.
                // On an exception the result is null.
                file_name = File.Exists(tempPdfPath) ? tempPdfPath : OutPdfPath;
            }
            catch (Exception exec)
            {
                // A failure outside the per-key loop, such as a bad cast, returns null even when
                // the input file still exists.
                MessageClass.ObjLogger.Error("Methods->AppendAllProperties :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);
                file_name = null;
            }
            finally
            {
                if (inputfilelist != null)
                    inputfilelist = null;
                if (objCon != null)
                    objCon = null;
            }

            return file_name;
        }
        #endregion


        #region RTF Script
        /// <summary>
        /// Appends the mail's raw RTF source as its own page after the document. With no RTF body,
        /// or when no merged file is written, it returns the input path and keeps that file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExportRTFScript(string OutPdfPath, CreateParams objParam)
        {
            string tempPdfPath = objParam.TempStorageFolderPath + "\\With_RScript.pdf";
            string attachmentFilePath = null;
            List<string> inputfilelist = new List<string>();
            string file_name = null;
            string html_string = null;
            ConvertToPDF objCon = null;
            TORTEZA.SysMessagingItems.Mail mail = null;
            StringBuilder str_mailProp = new StringBuilder();
            try
            {
                // The input goes first, so the RTF page follows the document.
                if (!string.IsNullOrEmpty(OutPdfPath)) inputfilelist.Add(OutPdfPath);
                objCon = new ConvertToPDF();
                // A message item that is not a Mail throws here. The error is logged and the input
                // path is returned.
                mail = (TORTEZA.SysMessagingItems.Mail)objParam.objGenericMsgItem;
                // The body is taken whenever RTFBody is not null. An empty body then returns at
                // the next check.
                if (mail.RTFBody != null || !string.IsNullOrEmpty(mail.RTFBody))
                    html_string = mail.RTFBody;
                // This early return still runs the finally block and keeps the input file.
                if (string.IsNullOrEmpty(html_string))
                    return OutPdfPath;

                str_mailProp.Append("<html><font face=\"Courier New,Arial\" size=4>");
                str_mailProp.Append("<b>RTF Script:</b> <br>");
                // The RTF source is HTML-encoded inside a pre block, so its control words, braces
                // and line breaks appear exactly as stored. The span's width limit with word-wrap
                // asks the renderer to break long lines.
                str_mailProp.Append("<span style='max-width:700px;word-wrap:break-word;'><pre>" + WebUtility.HtmlEncode(html_string) + "</pre></span></html>");
                file_name = objParam.TempStorageFolderPath + "\\RScript.html";
                html_string = str_mailProp.ToString();

                // A leftover merged file from an earlier run is deleted, so only this merge can
                // write it. The input PDF is deleted only when the merged file was written.
                if (File.Exists(tempPdfPath))
                    File.Delete(tempPdfPath);
                if (HTMLToPDFromHtmlString(html_string, objParam, out attachmentFilePath))
                {
                    inputfilelist.Add(attachmentFilePath);
                    objCon.Merge(inputfilelist, tempPdfPath);
                }
                try
                {
                    if (!string.IsNullOrEmpty(OutPdfPath) && File.Exists(OutPdfPath) && File.Exists(tempPdfPath))
                        File.Delete(OutPdfPath);
                    if (!string.IsNullOrEmpty(attachmentFilePath) && File.Exists(attachmentFilePath))
                        File.Delete(attachmentFilePath);
                }
                catch (Exception)
                {
                }
                str_mailProp = null;
            }
            catch (Exception exec)
            {
                MessageClass.ObjLogger.Error("Methods->ExportRTFScript :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);
            }
            finally
            {
                if (mail != null)
                {
                    mail = null;
                }
                if (objCon != null)
                {
                    objCon = null;
                }
                if (inputfilelist != null)
                    inputfilelist = null;
            }

            // Unlike AppendAllProperties, an exception does not lead to null here. The merged path
            // is returned if the file exists, otherwise the input path.
            return File.Exists(tempPdfPath) ? tempPdfPath : OutPdfPath;
        }
        #endregion

        #region Custodian
        /// <summary>
        /// Puts a custodian details page in front of the document and returns the merged file
        /// Merge_Cust.pdf from the temp folder. If no merged file was written, it returns the input
        /// path. Exceptions are logged, and the result still depends only on whether the merged
        /// file exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AddCustodianInfo(string OutPdfPath, CreateParams objParam)
        {
            string tempPdfPath = objParam.TempStorageFolderPath + "\\Merge_Cust.pdf";
            string attachmentFilePath = null;
            List<string> inputfilelist = new List<string>();
            string file_name = null;
            StringBuilder str_mailProp = new StringBuilder();
            // The details are read from the CustodianDetails created here, so the page shows
            // whatever values it holds after construction.
            CustodianDetails objCustodian = new CustodianDetails();
            try
            {
                ConvertToPDF objCon = new ConvertToPDF();
                string html_body = "";
                str_mailProp.Append("<html><font face=\"Courier New,Arial\" size=4>");
                str_mailProp.Append("<b>Custodian Info:</b><br><br>");
                str_mailProp.Append("<Table>");
                // Each non-empty field becomes one row, passed through _FormatHtmlTag. With all
                // four fields empty, the page carries only the heading.
                if (!string.IsNullOrEmpty(objCustodian.Name)) str_mailProp.Append("<tr><td style = 'vertical-align:top;'><b>Name:</b> </td><td>" + _FormatHtmlTag(objCustodian.Name) + "</td></tr>");
                if (!string.IsNullOrEmpty(objCustodian.EmailAddress)) str_mailProp.Append("<tr><td style = 'vertical-align:top;'><b>Email:</b> </td><td>" + _FormatHtmlTag(objCustodian.EmailAddress) + "</td></tr>");
                if (!string.IsNullOrEmpty(objCustodian.PhoneNumber)) str_mailProp.Append("<tr><td style = 'vertical-align:top;'><b>Phone:</b> </td><td>" + _FormatHtmlTag(objCustodian.PhoneNumber) + "</td></tr>");
                if (!string.IsNullOrEmpty(objCustodian.Address)) str_mailProp.Append("<tr><td style = 'vertical-align:top;'><b>Address:</b> </td><td>" + _FormatHtmlTag(objCustodian.Address) + "</td></tr>");
                str_mailProp.Append("</Table>");
                html_body = str_mailProp.ToString();
                file_name = objParam.TempStorageFolderPath + "\\Cus.html";

                // A leftover merged file from an earlier run is deleted, so only this merge can
                // write it.
                if (File.Exists(tempPdfPath))
                    File.Delete(tempPdfPath);
                if (HTMLToPDFromHtmlString(html_body, objParam, out attachmentFilePath))
                {
                    // The custodian page goes first and the input second, so the details come
                    // before the document, the reverse of the other append methods.
                    inputfilelist.Add(attachmentFilePath);
                    // With no input path, only the custodian page is merged.
                    if (!string.IsNullOrEmpty(OutPdfPath))
                        inputfilelist.Add(OutPdfPath);
                    objCon.Merge(inputfilelist, tempPdfPath);
                }
                try
                {
                    // The input PDF is deleted only when the merged file was written, and the
                    // generated page after the merge. Any failure to delete is ignored.
                    if (!string.IsNullOrEmpty(OutPdfPath) && File.Exists(OutPdfPath) && File.Exists(tempPdfPath))
                        File.Delete(OutPdfPath);
                    if (!string.IsNullOrEmpty(attachmentFilePath) && File.Exists(attachmentFilePath))
                        File.Delete(attachmentFilePath);
                }
                catch (Exception)
                {
                }
            }
            catch (Exception exec)
            {
                MessageClass.ObjLogger.Error("Methods->AddCustodianInfo :: ", exec);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exec.StackTrace);
            }
            finally
            {
                if (str_mailProp != null)
                    str_mailProp = null;
            }

            return File.Exists(tempPdfPath) ? tempPdfPath : OutPdfPath;
        }
        #endregion

    }
}
