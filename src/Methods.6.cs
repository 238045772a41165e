/*
 * Helpers for the PDF writer that embed files into an existing PDF as attachments, turn one image
 * into a one-page PDF with iTextSharp, merge a MIME view onto another PDF, and place email
 * attachments in a destination folder under a configured naming scheme.
 * AttachUnappendableItemToPdf passes each qualifying file to an attachFilesonPDFPin overload,
 * which embeds it through a shared PdfStamper and then deletes the source file.
 * saveAttachInNativeFormat asks getAttchDestPath for each target path, and getAttchDestPath reads
 * mail properties through getMailPropertyValue. Most methods log failures to
 * MessageClass.ObjLogger and swallow them, returning null, false or an unchanged path instead of
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using iTextSharp.text;
using iTextSharp.text.pdf;
using CPageStyle = SautinSoft.UseOffice.CPageStyle;


namespace PDFWriter
{
    internal partial class Methods
    {
        /// <summary>
        /// Embeds files from f_strAttachs into a copy of the PDF at f_strPdfPath, written under a
        /// random name in the temp folder. It returns the copy's path once at least one file was
        /// embedded; otherwise the input path comes back unchanged. With a null or empty list
        /// nothing is opened and no output file is created. Errors are logged, and the path reached
        /// so far is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AttachUnappendableItemToPdf(string[] f_strAttachs, CreateParams p_objParam, string f_strPdfPath)
        {
            FileStream fs = null;
            Random rand = new Random(Guid.NewGuid().GetHashCode());
            // Random names the output file. It is seeded from a new GUID rather than the clock, so
            // two calls starting at the same moment do not pick the same name in the shared temp
            // folder, where FileMode.Create below would overwrite the other PDF.
            string f_strFinalPDFPath = p_objParam.TempStorageFolderPath + "\\" + rand.Next().ToString() + ".pdf";
            PdfStamper pdfStamper = null;
            FileInfo objFileInfo = null;


            try
            {
                if (f_strAttachs != null && f_strAttachs.Length > 0)
                {
                    // The output stream and a PdfReader over the source PDF are opened together,
                    // so the source must exist and be a readable PDF; otherwise the exception goes
                    // to the catch below.
                    using (fs = new FileStream(f_strFinalPDFPath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        using (pdfStamper = new PdfStamper(new PdfReader(f_strPdfPath), fs))
                        {

                            // Paths that don't exist on disk are skipped silently, and files are
                            // embedded in the order they appear in f_strAttachs.
                            for (int i = 0; i < f_strAttachs.Length; i++)
                            {
                                string strAttParentParentParentPath = f_strAttachs[i];
                                if (File.Exists(strAttParentParentParentPath))
                                {
                                    // The extension is lower-cased, so .PDF and .pdf take the same
                                    // branch. Office, text, image, Access and PDF files are
                                    // embedded only when larger than 5242880 bytes (5 × 1024 ×
                                    // 1024). .eml and .msg are never embedded here, and any other
                                    // extension is always embedded.
                                    switch (Path.GetExtension(strAttParentParentParentPath).ToLower())
                                    {
                                        case ".xls":
                                        case ".xlsx":
                                        case ".doc":
                                        case ".docx":
                                        case ".ppt":
                                        case ".pptx":
                                        case ".rtf":
                                        case ".txt":
                                        case ".jpg":
                                        case ".jpeg":
                                        case ".gif":
                                        case ".png":
                                        case ".bmp":
                                        case ".tif":
                                        case ".tiff":
                                        case ".dib":
                                        case ".accdb":
                                        case ".pdf":
                                            objFileInfo = new FileInfo(strAttParentParentParentPath);
                                            // Example: a 6,000,000-byte .docx passes the test and
                                            // is embedded and deleted; a 4,000,000-byte one is
                                            // left out and stays on disk, because only embedded
                                            // files are deleted.
                                            if (objFileInfo != null && objFileInfo.Length > 5242880)
                                                f_strPdfPath = attachFilesonPDFPin(f_strFinalPDFPath, pdfStamper, strAttParentParentParentPath);
                                            break;
                                        case ".eml":
                                        case ".msg":
                                            break;
                                        default:
                                            // Unlisted extensions, including files with no
                                            // extension at all, are embedded whatever their size.
                                            f_strPdfPath = attachFilesonPDFPin(f_strFinalPDFPath, pdfStamper, strAttParentParentParentPath);
                                            break;
                                    }
                                    objFileInfo = null;
                                }
                            }

                        }

                    }

                    // FormFlattening is set before Close because PdfStamper flattens form fields
                    // as it closes.
                    if (pdfStamper != null)
                    {
                        pdfStamper.FormFlattening = true;
                        pdfStamper.Close();
                        pdfStamper = null;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AttachUnappendableItemToPdf :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }
            finally
            {
                // Assigning null here only clears this method's copy of the reference; the
                // caller's array is untouched.
                if (f_strAttachs != null)
                    f_strAttachs = null;
                if (pdfStamper != null)
                {
                    pdfStamper.FormFlattening = true;
                    pdfStamper.Close();
                    pdfStamper = null;
                }

                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                    fs = null;
                }
            }
            // The result is either the new file in the temp folder or the original f_strPdfPath,
            // so callers must use the returned path rather than assume a new file exists.
            return f_strPdfPath;
        }

        /// <summary>
        /// Attachment nested in EML appearing in same folder as outer most EML, not subfolder
        /// </summary>
        /// <param name="f_strPdfPath"></param>
        /// <param name="f_strFinalPDFPath"></param>
        /// <param name="objStamper"></param>
        /// <param name="strAttDestPath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string attachFilesonPDFPin(string f_strPdfPath, string f_strFinalPDFPath, PdfStamper f_objStamper, string strAttDestPath)
        {
            // Embeds the file at strAttDestPath under its own file name through the stamper's
            // writer, deletes the source file, and returns f_strFinalPDFPath. f_strPdfPath is
            // overwritten before it is read, so its incoming value plays no part in the result.
            // The whole file is read into memory by File.ReadAllBytes.
            PdfFileSpecification pdfPdfFileSpecification = PdfFileSpecification.FileEmbedded(f_objStamper.Writer, strAttDestPath, Path.GetFileName(strAttDestPath), File.ReadAllBytes(strAttDestPath));
            // The attachment is listed under its bare file name, so two files with the same name
            // from different folders appear under the same label.
            f_objStamper.AddFileAttachment(Path.GetFileName(strAttDestPath), pdfPdfFileSpecification);

            // The bytes were already read into memory before this point. A failed delete is
            // ignored and leaves the file on disk.
            if (!string.IsNullOrEmpty(strAttDestPath) && File.Exists(strAttDestPath))
            {
                try
                {
                    File.Delete(strAttDestPath);
                }
                catch (Exception)
                {
                }
            }

            f_strPdfPath = f_strFinalPDFPath;

            return f_strPdfPath;
        }

        /// <summary>
        /// Embeds the file the same way as the three-argument overload, but under display_name,
        /// which falls back to the file name when null or empty. It has its own catch: any failure,
        /// such as a missing file, is logged and f_strPdfPath is returned as passed, so the caller
        /// gets no signal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string attachFilesonPDFPin(string f_strPdfPath, PdfStamper f_objStamper, string strAttDestPath, string display_name)
        {
            try
            {
                if (string.IsNullOrEmpty(display_name))
                {
                    display_name = Path.GetFileName(strAttDestPath);
                }
                // display_name serves twice, as the embedded file's display name and as the
                // attachment description given to AddFileAttachment.
                PdfFileSpecification pdfPdfFileSpecification = PdfFileSpecification.FileEmbedded(f_objStamper.Writer, strAttDestPath, display_name, File.ReadAllBytes(strAttDestPath));
                f_objStamper.AddFileAttachment(display_name, pdfPdfFileSpecification);

                if (!string.IsNullOrEmpty(strAttDestPath) && File.Exists(strAttDestPath))
                {
                    try
                    {
                        File.Delete(strAttDestPath);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (pdfPdfFileSpecification != null)
                {
                    pdfPdfFileSpecification = null;
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->attachFilesonPDFPin :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }

            return f_strPdfPath;
        }
        /// <summary>
        /// Three-argument form used by AttachUnappendableItemToPdf. It embeds the file under its
        /// file name, deletes the source and returns f_strPdfPath unchanged, which there is the
        /// output file's path. Exceptions such as a missing or locked file are not caught here and
        /// go to the caller's handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string attachFilesonPDFPin(string f_strPdfPath, PdfStamper f_objStamper, string strAttDestPath)
        {
            PdfFileSpecification pdfPdfFileSpecification = PdfFileSpecification.FileEmbedded(f_objStamper.Writer, strAttDestPath, Path.GetFileName(strAttDestPath), File.ReadAllBytes(strAttDestPath));
            f_objStamper.AddFileAttachment(Path.GetFileName(strAttDestPath), pdfPdfFileSpecification);

            if (!string.IsNullOrEmpty(strAttDestPath) && File.Exists(strAttDestPath))
            {
                try
                {
                    File.Delete(strAttDestPath);
                }
                catch (Exception)
                {
                }
            }

            return f_strPdfPath;
        }
        /// <summary>
        /// Maps the size name from GetPageSize onto the SautinSoft page style and sets the
        /// orientation from pdfPageDetails.Paper_Orientation. Both matches ignore case: "A4", "a4"
        /// and "Letter" select fixed sizes, any other name gives Auto, and any orientation other
        /// than landscape gives portrait.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPgStyleAndPaperOrintation(CreateParams p_objParams, ref CPageStyle f_objPgStyle)
        {
            try
            {
                string zz = GetPageSize(p_objParams);
                // An empty name calls Auto here and again through the default branch below, so it
                // ends the same as an unknown name.
                if (String.IsNullOrEmpty(zz))
                    f_objPgStyle.PageSize.Auto();
                switch (zz.ToLower())
                {
                    case "letter":
                        f_objPgStyle.PageSize.Letter();
                        break;
                    case "a4":
                        f_objPgStyle.PageSize.A4();
                        break;
                    case "a3":
                        f_objPgStyle.PageSize.A3();
                        break;
                    default:
                        f_objPgStyle.PageSize.Auto();
                        break;
                }
                if (p_objParams.pdfPageDetails.Paper_Orientation.ToLower() == "landscape")
                    f_objPgStyle.PageOrientation.Landscape();
                else
                    f_objPgStyle.PageOrientation.Portrait();
            }
            #region catch
            catch (Exception exception)
            {
                MessageClass.ObjLogger.Error("Methods->SetPgStyleAndPaperOrintation :: ", exception);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);

            }
            #endregion
        }



        /// <summary>
        /// Builds a one-page PDF at pdfpath with the image's file name as a centered heading and
        /// the image below it, scaled down to fit the configured page size. Unlike
        /// ConvertImgToPDF_new, it ignores Paper_Orientation and returns nothing; failures are only
        /// logged, so a file can exist at pdfpath even when conversion failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertImgToPDF(string imagepath, string pdfpath, CreateParams p_objparam)
        {

            iTextSharp.text.Document document = null;
            string file = pdfpath;
            iTextSharp.text.pdf.PdfWriter writer = null;
            FileStream fileStream = null;
            Paragraph paragraph = null;
            try
            {
                string source = imagepath;
                // pageRect is both the page and the limit for the image size, so the image fits
                // the configured size such as A3.
                Rectangle pageRect = PageSize.GetRectangle(GetPageSize(p_objparam));
                // Margins in points are left 10, right 10, top 100 and bottom 0.
                document = new iTextSharp.text.Document(pageRect, 10, 10, 100, 0);
                // The heading text is the image's file name including its extension.
                paragraph = new Paragraph(Path.GetFileName(imagepath));
                paragraph.Alignment = Element.ALIGN_CENTER;

                // FileMode.Create replaces any existing file at pdfpath.
                fileStream = new FileStream(pdfpath, FileMode.Create);
                writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fileStream);
                document.Open();
                document.Add(paragraph);

                float height = 0;
                float width = 0;
                // Image.GetInstance reads and decodes the image from its path. A format iTextSharp
                // can't read throws here, after the output file has already been created.
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(source);
                // Each side is capped on its own: at the page side minus 5 points when the image
                // is larger, else at the image's own size. ScaleToFit then scales proportionally
                // so both caps hold. Example on A4 (595 × 842): a 1000 × 500 image gets caps 590 ×
                // 500 and ends at 590 × 295. An image smaller than the page keeps its size, since
                // both caps equal its dimensions.
                if (pageRect.Height < image.PlainHeight)
                    height = pageRect.Height - 5;
                else
                    height = image.PlainHeight;
                if (pageRect.Width < image.PlainWidth)
                    width = pageRect.Width - 5;
                else
                    width = image.PlainWidth;
                image.ScaleToFit(width, height);
                image.Alignment = Element.ALIGN_CENTER;
                document.Add(image);
            }
            #region catch
            catch (Exception excp)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertImgToPDF :: ", excp);
                MessageClass.ObjLogger.Error("Stack Strace :: " + excp.StackTrace);

            }
            #endregion
            #region finally
            finally
            {
                // The document is closed first so iTextSharp writes the pages and the file trailer
                // while the stream is still open.
                if (document != null)
                {
                    document.Close();
                    document = null;
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }
                if (paragraph != null)
                    paragraph = null;
            }
            #endregion
        }

        //Accept BMP, JPG, GIF, TIF, and PNG as inputs.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertImgToPDF_new(string imagepath, string pdfpath, CreateParams p_objparam)
        {
            // Same image-to-PDF conversion as ConvertImgToPDF, but with an empty heading, a
            // fallback to A4 when the size name is not recognized, and landscape support. It
            // returns true only when every step through closing the document succeeded.
            iTextSharp.text.Document document = null;
            string file = pdfpath;
            iTextSharp.text.pdf.PdfWriter writer = null;
            FileStream fileStream = null;
            bool boolIsConvertSuccess = false;
            Paragraph paragraph = null;
            try
            {
                string source = imagepath;
                Rectangle pageRect = null;
                try
                {
                    pageRect = PageSize.GetRectangle(GetPageSize(p_objparam));
                }
                catch (Exception)
                {
                    // PageSize.GetRectangle throws for a name it doesn't know. This catch writes
                    // "A4" into p_objparam.pdfPageDetails.Paper_Size and asks again, so the
                    // caller's parameters keep A4 for later use too. A failure on the second
                    // attempt goes to the outer catch.
                    p_objparam.pdfPageDetails.Paper_Size = "A4";
                    pageRect = PageSize.GetRectangle(GetPageSize(p_objparam));
                }

                // The page has the configured size, and for landscape pageRect is rotated, so the
                // fitting limits below match the page.
                if (p_objparam.pdfPageDetails.Paper_Orientation.ToString().ToLower() == "landscape")
                {
                    // Rotate swaps width and height; for example, A4 at 595 × 842 becomes 842 ×
                    // 595.
                    pageRect = pageRect.Rotate();
                    document = new iTextSharp.text.Document(pageRect, 10, 10, 100, 0);
                }
                else
                    document = new iTextSharp.text.Document(pageRect, 10, 10, 100, 0);
                // An empty paragraph takes the place of the file-name heading, so no heading text
                // appears.
                paragraph = new Paragraph("");
                paragraph.Alignment = Element.ALIGN_CENTER;

                fileStream = new FileStream(pdfpath, FileMode.Create);
                writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fileStream);
                document.Open();
                document.Add(paragraph);

                float height = 0;
                float width = 0;
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(source);
                // Fitting follows ConvertImgToPDF. On landscape A4 (842 × 595), a 1000 × 500 image
                // gets caps 837 × 500 and is scaled by 0.837 to 837 × 418.5.
                if (pageRect.Height < image.PlainHeight)
                    height = pageRect.Height - 5;
                else
                    height = image.PlainHeight;
                if (pageRect.Width < image.PlainWidth)
                    width = pageRect.Width - 5;
                else
                    width = image.PlainWidth;
                image.ScaleToFit(width, height);
                image.Alignment = Element.ALIGN_CENTER;
                document.Add(image);

                // Cleanup of the document runs only on success. After an exception the catch
                // closes the stream, so the file at pdfpath is not left locked.
                if (document != null)
                {
                    document.Close();
                    document = null;
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream = null;
                }
                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }
                if (paragraph != null)
                    paragraph = null;
                // The flag is set only after the document and stream are closed, so a failure
                // while writing the PDF out also returns false.
                boolIsConvertSuccess = true;

            }
            #region catch
            catch (Exception excp)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertImgToPDF :: ", excp);
                MessageClass.ObjLogger.Error("Stack Strace :: " + excp.StackTrace);
                boolIsConvertSuccess = false;
                if (fileStream != null)
                    fileStream.Close();
            }
            #endregion

            return boolIsConvertSuccess;
        }

        #region ForAppendingParentContentOnAttachments
        /// <summary>
        /// Renders the source message as a PDF via ConvertMIMEToPDF, merges tempPDFPath and that
        /// rendering into a new GUID-named file in the temp folder, and returns the new path. Both
        /// input PDFs are deleted only when the merged file exists. The method returns null when
        /// the merge produced nothing or any step threw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AppendMIMEView(string SourceFilePath, CreateParams objParams, string tempPDFPath)
        {
            ConvertToPDF objCnvrtPDF = null;
            string pdfMIMEFilePath = null;
            string[] arrPDFPathLocation = null;
            List<string> objLstPDFPath = new List<string>();
            string bakFilePath = null;
            try
            {
                // The intermediate rendering always uses the name "_MIME_View.pdf" in the temp
                // folder. The merged output gets a GUID prefix, so successive outputs get distinct
                // names.
                string strPDFPathWOForwardEmailContent = (objParams.TempStorageFolderPath + Path.DirectorySeparatorChar + "_MIME_View.pdf");
                ConvertMIMEToPDF(SourceFilePath, strPDFPathWOForwardEmailContent, objParams);
                pdfMIMEFilePath = objParams.TempStorageFolderPath + Path.DirectorySeparatorChar + Guid.NewGuid().ToString() + "_MIME_View.pdf";
                objCnvrtPDF = new ConvertToPDF();
                // Merge receives tempPDFPath first and the MIME view second.
                objLstPDFPath.Add(tempPDFPath);
                objLstPDFPath.Add(strPDFPathWOForwardEmailContent);
                objCnvrtPDF.Merge(objLstPDFPath, pdfMIMEFilePath);
                // bakFilePath is set only when Merge wrote the merged file, so a failed merge
                // returns null instead of a path to a missing file, and keeps the inputs.
                if (File.Exists(pdfMIMEFilePath))
                    bakFilePath = pdfMIMEFilePath;
                try
                {
                    // Each delete has its own try, so a locked file doesn't stop the other from
                    // being removed. The bakFilePath test in the loop condition skips deletion
                    // entirely when no merged file exists.
                    for (int k = 0; bakFilePath != null && k < objLstPDFPath.Count; k++)
                    {
                        try
                        {
                            if (File.Exists(objLstPDFPath[k])) File.Delete(objLstPDFPath[k]);
                        }
                        catch (Exception)
                        { }
                    }
                }
                catch
                { }
            }
            #region catch
            catch (Exception exception)
            {
                MessageClass.ObjLogger.Error("Methods->AppendMIMEView :: ", exception);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);
            }
            #endregion
            #region finally
            finally
            {
                objCnvrtPDF = null;
                objLstPDFPath.Clear();
                objLstPDFPath = null;
            }
            #endregion
            return bakFilePath;
        }

        /// <summary>
        /// This method will update file name if file already exists.
        /// Also new filename length is also maintained.
        /// </summary>
        /// <param name="DestinationFilePath">Complete dest path where native files are to be saved</param>
        /// <param name="SaveAttachmentInNativeFormat"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNewFilePathIfFileAlreadyExists(string DestinationFilePath, bool SaveAttachmentInNativeFormat)
        {
            // Returns the folder of DestinationFilePath joined with the name GetNewFileName gives
            // for that path. When IsLongFilePath reports the result too long, the name is
            // shortened so the full path would be 254 characters, and the shortened path is
            // rebuilt. The method returns null if the path has no backslash or the first steps
            // throw.
            string strUpdatedFilePath = null;
            try
            {
                //Assign complete destination file path to the System.String type variable i.e. strTempFilePath
                string strTempFilePath = DestinationFilePath;


                //Here we are getting new filename based on whether file with the same name already exists or not for the same destination folder.
                string strTempNewFileName = GetNewFileName(strTempFilePath, SaveAttachmentInNativeFormat);

                // Reduce the complete destination file path to the destination folder path
                strUpdatedFilePath = strTempFilePath.Substring(0, strTempFilePath.LastIndexOf('\\'));
                //Assign updated filename for the attachment
                strUpdatedFilePath = strUpdatedFilePath + "\\" + strTempNewFileName;
                bool blnIsLongFileName = IsLongFilePath(strUpdatedFilePath);

                if (blnIsLongFileName)
                {
                    //Remove the exceeding characters from file name without losing its extension
                    strTempNewFileName = TrimNCharsInFileName(strTempNewFileName, strUpdatedFilePath.Length - 254);

                    strUpdatedFilePath = strTempFilePath.Substring(0, strTempFilePath.LastIndexOf('\\'));
                    strUpdatedFilePath = strUpdatedFilePath + "\\" + strTempNewFileName;

                    // The shortened name may match an existing file, so GetNewFileName runs again
                    // on the shortened path before the final path is built.
                    strTempNewFileName = GetNewFileName(strUpdatedFilePath, SaveAttachmentInNativeFormat);

                    strUpdatedFilePath = strTempFilePath.Substring(0, strTempFilePath.LastIndexOf('\\'));
                    strUpdatedFilePath = strUpdatedFilePath + "\\" + strTempNewFileName;
                }
            }
            #region cATCH
            catch (Exception exception)
            {
                MessageClass.ObjLogger.Error("Methods->GetNewFilePathIfFileAlreadyExists :: ", exception);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);
            }
            #endregion


            return strUpdatedFilePath;
        }

        /// <summary>
        /// Trims the given number of characters from the file name, keeping its extension.
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="NumOfCharsToTrim"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string TrimNCharsInFileName(string FileName, int NumOfCharsToTrim)
        {
            // This method will trim 'n' number (second arg passed to this function) of chars from the File name.
            // i.e. the new file name length will be = strlen(FileName) - NumOfCharsToTrim
            string strTrimmedFileName = null;
            // Null or empty input returns null. The split is at the last dot, so "a.b.txt" keeps
            // ".txt". Example: "report_final.docx" with 6 gives "report" + ".docx" =
            // "report.docx". A name without a dot, or a count that is negative or larger than the
            // name part, makes Substring throw; that is logged and null is returned.
            try
            {
                if (!String.IsNullOrEmpty(FileName))
                {
                    // Get the file extension from the passed file in this case "FileName"
                    string strFileExtension = FileName.Substring(FileName.LastIndexOf('.'));
                    // Get the Name of the file
                    string strFileNameWithoutExt = FileName.Substring(0, FileName.LastIndexOf('.'));
                    // remove n chars from the file name
                    FileName = strFileNameWithoutExt.Substring(0, strFileNameWithoutExt.Length - NumOfCharsToTrim);
                    // append file extension to get complete file name from which we have already removed n chars from the filename
                    strTrimmedFileName = FileName + strFileExtension;
                }
            }
            #region Catch
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods -> TrimNCharsInFileName :: Error due to  " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }
            #endregion

            return strTrimmedFileName;
        }

        /// <summary>
        /// To get the attachment using mailbee and save to native folder
        /// </summary>
        /// <param name="objParams"></param>
        /// <param name="EmlPath"></param>
        /// <param name="p_OutPdfPath">Out PDF file path generated from Item</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveAttachInNativeFormat(CreateParams objParams, string EmlPath, string p_OutPdfPath)
        {
            // Writes each attachment of the current message into the destination folder under a
            // name from getAttchDestPath. When EmlPath names an existing file, attachments are
            // re-read from it with MailManipulator; otherwise the parsed message's own Attachments
            // are written. Nothing happens unless objParams.objGenericMsgItem has at least one
            // attachment. Each attachment has its own try, so one failure is logged and the rest
            // are still written.
            ArrayList objMailbeeAttach = null;
            List<string> lstAttach = new List<string>();
            MailManipulator objMailbee = null;
            string[] fileattachment = null;
            try
            {
                if (objParams.objGenericMsgItem != null && objParams.objGenericMsgItem.Attachments != null && objParams.objGenericMsgItem.Attachments.Count > 0)
                {
                    // i seeds the duplicate counter passed to getAttchDestPath.
                    int i = 1;
                    string AttName = objParams.DestinationFileNameWithoutExtension;
                    if (!string.IsNullOrEmpty(AttName) && AttName.EndsWith("EMAIL"))
                    {
                        AttName = AttName.Substring(0, AttName.LastIndexOf("EMAIL", StringComparison.InvariantCulture));
                        AttName = AttName.TrimEnd(' ');
                    }
                    if (!string.IsNullOrEmpty(EmlPath) && File.Exists(EmlPath))
                    {
                        objMailbee = new MailManipulator();

                        objMailbeeAttach = objMailbee.GetAttachmentFromEml(EmlPath);
                        for (int k = 0; k < objMailbeeAttach.Count; k++)
                        {
                            Attachment objMailAttach = null;
                            try
                            {
                                objMailAttach = (Attachment)objMailbeeAttach[k];
                                // Attachments whose AsArray is null are skipped.
                                if (objMailAttach.AsArray != null)
                                {

                                    string attNativeFilePath = objMailAttach.FileName;

                                    // The completed name (with the extension, or ".eml" for an
                                    // embedded message) names the destination.
                                    if (attNativeFilePath.LastIndexOf('.') == -1)
                                        attNativeFilePath += objMailAttach.Extension;
                                    // For an embedded message, ".eml" is appended even when the
                                    // name already has an extension, so "Update.msg" becomes
                                    // "Update.msg.eml".
                                    if (objMailAttach.IsEmbeded)
                                        attNativeFilePath += ".eml";

                                    // The first lookup asks for the plain name, and the numbered
                                    // form is requested only when that file already exists. In
                                    // this branch i stays 1, so every numbered search starts at
                                    // (1) and getAttchDestPath walks upward to the first free
                                    // number.
                                    string Natfilepath = getAttchDestPath(objParams, attNativeFilePath, false, i);

                                    if (System.IO.File.Exists(Natfilepath))
                                    {
                                        Natfilepath = getAttchDestPath(objParams, attNativeFilePath, true, i);
                                    }

                                    // Bytes come from GetAttachmentBytes rather than AsArray. When
                                    // it returns null, an empty file is still created at
                                    // Natfilepath.
                                    byte[] b = GetAttachmentBytes(objMailAttach, objParams.TempStorageFolderPath);
                                    FileStream fileStream = new System.IO.FileStream(Natfilepath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);

                                    if (b != null)
                                        fileStream.Write(b, 0, b.Length);
                                    fileStream.Close();
                                    fileStream = null;
                                }
                            }
                            #region catch
                            catch (Exception exception)
                            {
                                MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", exception);
                                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);
                            }
                            #endregion
                            #region finally
                            finally
                            {
                                if (objMailAttach != null)
                                    objMailAttach = null;
                            }
                            #endregion
                        }
                    }
                    else if (objParams.objGenericMsgItem.Attachments.Count > 0)
                    {
                        // In this branch each file is written directly from the attachment's
                        // AsArray bytes.
                        foreach (Attachment objMailAttach in objParams.objGenericMsgItem.Attachments)
                        {
                            try
                            {
                                if (objMailAttach.AsArray != null)
                                {
                                    string attNativeFilePath = objMailAttach.FileName;
                                    if (attNativeFilePath.LastIndexOf('.') == -1)
                                        attNativeFilePath += objMailAttach.Extension;
                                    if (objMailAttach.IsEmbeded)
                                        attNativeFilePath += ".eml";

                                    string Natfilepath = getAttchDestPath(objParams, attNativeFilePath, false, i);
                                    if (System.IO.File.Exists(Natfilepath))
                                    {
                                        // Here i is pre-incremented, so the first collision
                                        // searches from (2), the next from (3), and the counter
                                        // never goes back down.
                                        Natfilepath = getAttchDestPath(objParams, attNativeFilePath, true, ++i);
                                    }
                                    System.IO.FileStream fileStream = new System.IO.FileStream(Natfilepath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                                    if (objMailAttach.AsArray != null)
                                        fileStream.Write(objMailAttach.AsArray, 0, objMailAttach.AsArray.Length);

                                    fileStream.Close();
                                    fileStream = null;
                                }
                            }
                            #region catch
                            catch (Exception exception)
                            {
                                MessageClass.ObjLogger.Error("Methods->saveAttachInNativeFormat :: ", exception);
                                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);
                            }
                            #endregion
                            #region finally
                            finally
                            {
                            }
                            #endregion
                        }
                    }
                    else//copy the previously made pdf pages attachments in to new native folder
                    {
                        // Every file in the folder of p_OutPdfPath except the output PDF itself
                        // (compared ignoring case) is copied to a destination that gets a number
                        // if needed.
                        fileattachment = System.IO.Directory.GetFiles(Path.GetDirectoryName(p_OutPdfPath));
                        foreach (var attach in fileattachment)
                        {
                            if (attach.Equals(p_OutPdfPath, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                            else
                            {
                                string oldfilePath = attach;
                                // The bare name is everything after the last backslash.
                                string FileNameWithoutpath = attach.Remove(0, attach.LastIndexOf(@"\") + 1);
                                string NvnwfilePath = getAttchDestPath(objParams, FileNameWithoutpath, false, i);
                                if (System.IO.File.Exists(NvnwfilePath))
                                {
                                    NvnwfilePath = getAttchDestPath(objParams, FileNameWithoutpath, true, ++i);
                                }
                                // File.Copy without overwrite throws when the target exists. That
                                // exception reaches the outer catch, which stops the remaining
                                // copies.
                                System.IO.File.Copy(oldfilePath, NvnwfilePath);
                            }

                        }
                    }
                }
            }
            catch (Exception exception)
            {
                MessageClass.ObjLogger.Error("PDFManager Class -> saveAttachInNativeFormat :: " + exception.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);
            }
            finally
            {
                if (objMailbeeAttach != null)
                    objMailbeeAttach = null;
                if (objMailbee != null)
                    objMailbee = null;
            }
        }

        //file name fix dedup counter
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getAttchDestPath(CreateParams objParams, string p_AttFileName, bool p_Exist, int p_Counter)
        {
            // Builds the destination path for one attachment. The name is assembled from the
            // naming-convention entries, optionally given a "(n)" counter, cleaned by
            // RemoveInvalidCharsFromFileName, and placed in objParams.DestinationFolderPath with
            // the attachment's extension. Example: entries Subject and Attachments with delimiter
            // "_", subject "Hello" and file "report.pdf" give
            // DestinationFolderPath\Hello_report.pdf. The method returns null when the file name
            // has no dot or the message is not a Mail.
            string strAttDestPath = null;
            Mail p_objMail = null;
            string strAtt = null;
            string strAttType = null;
            string attDateFormat = null;
            string ext = null;
            string FileName = null;

            try
            {
                if (p_AttFileName != null)
                {
                    // ext keeps the dot, such as ".pdf", and characters invalid in file names are
                    // then removed from it. FileName is the part before the last dot.
                    ext = p_AttFileName.Remove(0, p_AttFileName.LastIndexOf('.'));
                    FileName = p_AttFileName.Remove(p_AttFileName.LastIndexOf('.'), ext.Length);
                    ext = string.Concat(ext.Split(Path.GetInvalidFileNameChars()));
                }
                p_objMail = (Mail)objParams.objGenericMsgItem;
                if (objParams.AttachmentConventionObject != null && objParams.AttachmentConventionObject.AttachmentNamingConventionProperties.Count > 0)
                {
                    for (int aTotalCount = 0; aTotalCount < objParams.AttachmentConventionObject.AttachmentNamingConventionProperties.Count; aTotalCount++)
                    {
                        NamingConvention obNamingConventionClass = (NamingConvention)objParams.AttachmentConventionObject.AttachmentNamingConventionProperties[aTotalCount];
                        // A null PropName leaves strAtt holding the previous entry's name, so that
                        // property is used again.
                        if (obNamingConventionClass.PropName != null)
                            strAtt = obNamingConventionClass.PropName;

                        strAttType = Convert.ToString(obNamingConventionClass.PType);
                        // PType is compared to "property" ignoring case. Entries of any other type
                        // add no text but still get a delimiter after them.
                        if ((strAttType.ToLower() == "property") && (string.IsNullOrEmpty(obNamingConventionClass.Format)))
                        {
                            // The special name "Attachments" inserts the attachment's name without
                            // its extension. Any other name is read from the Mail by reflection
                            // and turned into text.
                            if (strAtt != "Attachments")
                                strAttDestPath = strAttDestPath + getMailPropertyValue(p_objMail, strAtt).ToString();
                            else
                                strAttDestPath = strAttDestPath + FileName;

                        }
                        else if ((strAttType.ToLower() == "property") && (!string.IsNullOrEmpty(obNamingConventionClass.Format)))
                        {
                            // With a Format, the property text is parsed by Convert.ToDateTime
                            // under the current culture and re-formatted with that pattern. A
                            // property that isn't a date throws here and the call ends in the
                            // catch.
                            string dttime = getMailPropertyValue(p_objMail, strAtt).ToString();
                            DateTime datetime = Convert.ToDateTime(dttime);
                            attDateFormat = obNamingConventionClass.Format;
                            string date = datetime.ToString(attDateFormat).ToString();

                            strAttDestPath = strAttDestPath + date.ToString();

                        }
                        // The delimiter goes between entries only, never after the last one.
                        if (aTotalCount != objParams.AttachmentConventionObject.AttachmentNamingConventionProperties.Count - 1)
                            strAttDestPath = strAttDestPath + objParams.AttachmentConventionObject.Delimiter;
                    }
                }

                // The existence test runs on the full path in the destination folder with the
                // extension, and each try adds its counter to the name without a suffix.
                string strBaseName = strAttDestPath;
                // Example: base "Hello_report", counter 2, ext ".pdf": it tries
                // Hello_report(2).pdf, then Hello_report(3).pdf if that exists, and stops at the
                // first free name.
                while (p_Exist)
                {
                    strAttDestPath = (strBaseName + "(" + p_Counter.ToString() + ")");
                    if (System.IO.File.Exists(objParams.DestinationFolderPath + "\\" + RemoveInvalidCharsFromFileName(strAttDestPath) + ext))
                        p_Counter++;
                    else
                        p_Exist = false;
                }
                strAttDestPath = RemoveInvalidCharsFromFileName(strAttDestPath);
                // Contains tests the whole name, not just its end, so the extension is not
                // appended when that text already appears anywhere in the name.
                if (strAttDestPath != null && !strAttDestPath.Contains(ext))
                    strAttDestPath = objParams.DestinationFolderPath + "\\" + strAttDestPath + ext;
                else
                    strAttDestPath = objParams.DestinationFolderPath + "\\" + strAttDestPath;

            }
            #region catch
            catch (Exception exception)
            {
                MessageClass.ObjLogger.Error("Methods->getAttchDestPath :: ", exception);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exception.StackTrace);

            }
            #endregion
            #region finally
            finally
            {
                if (p_objMail != null)
                    p_objMail = null;
            }
            #endregion
            return strAttDestPath;
        }

        /// <summary>
        /// Reads a public property of the Mail by its exact, case-sensitive name through reflection
        /// and returns its boxed value. It returns null when no such property exists or when the
        /// read throws, and the error is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object getMailPropertyValue(Mail objMailProp, string p_PropName)
        {
            object objReturn = null;
            try
            {
                Type objType = objMailProp.GetType();
                PropertyInfo objPropInfo = objType.GetProperty(p_PropName);
                if (objPropInfo != null)
                    objReturn = objPropInfo.GetValue(objMailProp, null);
            }
            catch (Exception exp)
            {
                MessageClass.ObjLogger.Error("Methods->getMailPropertyValue :: ", exp);
                MessageClass.ObjLogger.Error("Stack Strace :: " + exp.StackTrace);
            }
            return objReturn;
        }
        #endregion
    }
}
