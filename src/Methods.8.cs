/*
 * Builds PDF output for messaging items with iTextSharp. Name/value rows and HTML content are
 * added as cells to a PdfPTable, and CreatePdfFile then writes that table into a new file and
 * embeds each attachment's bytes as a file attachment. Path helpers support this by picking a free
 * name (GetNewFileName), shortening over-long paths (GetShortFilePath) and creating output
 * folders. Other helpers convert RTF to HTML with Itenso.Rtf, build an option string for PDF
 * conversion, and map enum and integer values to display text. Almost every method catches its own
 * exceptions, logs them through MessageClass.ObjLogger and returns null or false, and disk-full
 * conditions are reported by calling raiseEvent.
 */
using TORTEZA.SysMessagingItems;
using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;
using Itenso.Rtf;
using Itenso.Rtf.Converter.Html;
using Itenso.Rtf.Support;
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net.Core;
using log4net;
namespace PDFWriter
{
    partial class Methods
    {
        # region Methods
        #region Methods

        /// <summary>
        /// Creates a table with the given column count. If the constructor throws, the error is
        /// logged and null is returned, so callers must check the result before adding cells to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal PdfPTable GetPdfPTableObject(int NumberOfColumns)
        {
            PdfPTable objPdfPTable = null;
            try
            {
                objPdfPTable = new PdfPTable(NumberOfColumns);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetPdfPTableObject :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: ", ex);
            }
            return objPdfPTable;
        }

        /// <summary>
        /// Replaces each character from GetInvalidFileNameChars with '_'; for example "a:b?.pdf"
        /// becomes "a_b_.pdf". Path separators are in that set, so only a bare file name should be
        /// passed, not a full path. A null argument makes Replace throw, which is logged, and then
        /// null is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RemoveInvalidCharsFromFileName(string filename)
        {
            string sanitisedName = filename;
            try
            {
                foreach (char badChar in System.IO.Path.GetInvalidFileNameChars())
                {
                    sanitisedName = sanitisedName.Replace(badChar, '_');
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->RemoveInvalidCharsFromFileName :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }

            return sanitisedName;

        }


        /// <summary>
        /// Writes the table, then the attachments, into a new PDF in DestinationFilePath's folder
        /// and returns true only if the table was added and no attachment failed. The name is
        /// chosen by GetNewFileName and the file stream is created under m_Lock, so two callers
        /// sharing that lock cannot both pick the same free name before either file exists. For
        /// example, if "C:\out\a.pdf" already exists, the file written is "C:\out\a(1).pdf".
        /// SavedFilePath is set before any content is written, so it holds the path even when
        /// writing later fails and the file is deleted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CreatePdfFile(string DestinationFilePath, PdfPTable objPdfPTable, ArrayList attachments, string TempStoragePath, out string SavedFilePath, bool p_diskFullInfo)
        {
            bool blnFileCreated = false;
            Document objDocument = null;
            FileStream objFileStream = null;
            PdfFileSpecification objPdfFileSpecification = null;
            iTextSharp.text.pdf.PdfWriter MyPdffiletoRead = null;
            string NewDestinationFilePath = null;
            SavedFilePath = null;
            // Separator array for the Split call below; a string array is used so that
            // StringSplitOptions can be passed.
            string[] words = { @"\" };

            try
            {

                lock (m_Lock)
                {
                    string sfilename = GetNewFileName(DestinationFilePath, false);
                    // The folder part is everything before the last backslash. If
                    // DestinationFilePath has no backslash, LastIndexOf gives -1 and Substring
                    // throws; the outer catch then logs it and false is returned.
                    NewDestinationFilePath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf('\\'));
                    NewDestinationFilePath = NewDestinationFilePath + "\\" + sfilename;


                    // Splitting on backslash drops empty entries, so a UNC prefix such as
                    // "\\server\share" loses its leading slashes here. The rebuild below puts back
                    // only one slash, trims it, and then puts the two slashes of a UNC path back.
                    string[] NameParts = NewDestinationFilePath.Split(words, StringSplitOptions.RemoveEmptyEntries);
                    string FilePath = "";

                    for (int i = 0; i < NameParts.Length; i++)
                    {
                        // The first segment is kept as it is because it is the drive, such as
                        // "C:", whose colon would otherwise be replaced as an invalid file-name
                        // character.
                        if (i == 0)
                        {
                            FilePath = FilePath + "\\" + NameParts[i];
                        }
                        else
                        {
                            // Later segments are the folders and the file name, and each invalid
                            // character in them becomes '_', so "C:\my|dir\a.pdf" is rebuilt as
                            // "C:\my_dir\a.pdf".
                            foreach (char badChar in System.IO.Path.GetInvalidFileNameChars())
                            {
                                NameParts[i] = NameParts[i].Replace(badChar, '_');
                            }
                            FilePath = FilePath + "\\" + NameParts[i];
                        }
                    }
                    // Worked example: "C:\out\a.pdf" splits into C:, out and a.pdf, is rebuilt as
                    // "\C:\out\a.pdf" and trimmed to "C:\out\a.pdf". "\\srv\share\a.pdf" becomes
                    // "srv\share\a.pdf" and then gets its "\\" back.
                    FilePath = FilePath.TrimStart('\\');
                    if (NewDestinationFilePath.StartsWith(@"\\"))
                        FilePath = @"\\" + FilePath;

                    NewDestinationFilePath = FilePath;
                    SavedFilePath = FilePath;

                    objDocument = new Document();

                    // FileMode.Create replaces any file already at this path. FileShare.ReadWrite
                    // lets other handles open the file while it is being written.
                    objFileStream = new FileStream(NewDestinationFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                    // Binds the writer to both the document and the stream. This must happen
                    // before objDocument.Open, and the writer is needed again to attach files.
                    MyPdffiletoRead = iTextSharp.text.pdf.PdfWriter.GetInstance(objDocument, objFileStream);
                }

                // Opening and writing happen outside the lock; only the name choice and file
                // creation are serialised.
                objDocument.Open();    // To Open Pdf
                // The loop runs only while p_diskFullInfo is true. When it is false the document
                // is opened and closed with no content added. Every path through the loop ends in
                // a break, so the table is added at most once.
                while (p_diskFullInfo)
                {
                    try
                    {
                        // The result of Add becomes the method's result, unless an attachment
                        // failure later sets it to false.
                        blnFileCreated = objDocument.Add(objPdfPTable);  // To Create PDF and Write Data To It

                        if (attachments != null && attachments.Count > 0) // To Check Whether The File has Attachments or Not
                        {
                            foreach (Attachment objAttachment in attachments)
                            {
                                try
                                {
                                    // GetAttachmentBytes returns null for embedded messages it
                                    // cannot convert. Such attachments, and any with a null
                                    // FileName, are skipped without changing the result.
                                    byte[] AttachmentBytes = GetAttachmentBytes(objAttachment, TempStoragePath);
                                    if (AttachmentBytes != null && objAttachment.FileName != null)
                                        MyPdffiletoRead.AddFileAttachment(objAttachment.FileName, AttachmentBytes, null, objAttachment.FileName);
                                    AttachmentBytes = null;
                                }
                                catch (Exception ex)
                                {
                                    // On disk-full, raiseEvent is called and the remaining
                                    // attachments are not tried. Any other failure is logged, the
                                    // result is set to false, and the loop moves on to the next
                                    // attachment.
                                    if (ex.Message.Contains("There is not enough space on the disk"))
                                    {
                                        raiseEvent();
                                        blnFileCreated = false;
                                        break;
                                    }
                                    blnFileCreated = false;
                                    MessageClass.ObjLogger.Error("Methods->CreatePdfFile :: while adding attachment Message :: " + ex.Message);
                                }
                            }
                        }
                        // Reached after the table and attachments are handled, whatever the
                        // individual attachment outcomes were, so the while loop runs only once.
                        break;
                    }
                    catch (Exception ex)
                    {
                        // An error from Add or from the attachment enumeration lands here;
                        // disk-full is reported by event and every such error is logged.
                        if (ex.Message.Contains("There is not enough space on the disk"))
                        {
                            raiseEvent();
                        }
                        blnFileCreated = false;
                        MessageClass.ObjLogger.Error("Methods->CreatePdfFile :: while adding attachment Message :: " + ex.Message);
                        // After any failure, such as "Font size too small", the partly written
                        // file is closed and deleted, and the loop exits. The document and writer
                        // are let go unclosed, since closing them on the closed stream throws. Any
                        // errors during cleanup are ignored on purpose.
                        try
                        {
                            objFileStream.Close();
                            objDocument = null;
                            MyPdffiletoRead = null;
                            if (File.Exists(SavedFilePath))
                                File.Delete(SavedFilePath);
                        } 
                        catch (Exception)
                        { 
                        }

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from path building, stream creation, GetInstance and Open. Only
                // a disk-full message raises the event, and every error is logged.
                if (ex.Message.Contains("There is not enough space on the disk"))
                {
                    raiseEvent();
                    blnFileCreated = false;
                }
                MessageClass.ObjLogger.Error("Methods->CreatePdfFile :: ", ex);
            }
            finally
            {
                // The document is closed before the stream, so iTextSharp can still write the
                // pending output to an open stream. After the in-loop cleanup the document and
                // writer are null, so these steps are skipped.
                if (objDocument != null)
                {
                    objDocument.Close();
                    objDocument = null;
                }
                if (objFileStream != null)
                {
                    objFileStream.Close();
                    objFileStream = null;
                }
                if (MyPdffiletoRead != null)
                {
                    MyPdffiletoRead.Close();
                    MyPdffiletoRead = null;
                }
                attachments = null;
                DestinationFilePath = null;
                objDocument = null;
                objPdfPTable = null;
                objPdfFileSpecification = null;
                NewDestinationFilePath = null;
                TempStoragePath = null;
            }
            return blnFileCreated;
        }

        /// <summary>
        /// Returns true only when the path is longer than 254 characters; for example a
        /// 255-character path gives true, a 254-character path gives false, and null or empty gives
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsLongFilePath(string DestinationFilePath)
        {
            bool blnIsLongFilePath = false;
            try
            {
                if (!string.IsNullOrEmpty(DestinationFilePath))
                {
                    if (DestinationFilePath.Length > 254)
                    {
                        blnIsLongFilePath = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->IsLongFilePath :: ", ex);
            }
            finally
            {
                DestinationFilePath = null;
            }
            return blnIsLongFilePath;
        }

        /// <summary>
        /// Returns only a free file name with its extension, not a folder, such as "a(2).pdf" for
        /// "C:\out\a.pdf" when a.pdf and a(1).pdf already exist. When saveAttachInNativeFormat is
        /// true, " EMAIL" is added after the base name, so "C:\out\a.msg" is tested as "a
        /// EMAIL.msg", then "a(1) EMAIL.msg", and so on. If FilePath has no backslash, the
        /// Substring call throws and null is returned after logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetNewFileName(string FilePath, bool saveAttachInNativeFormat)
        {
            string NewFileName = null;
            int NameCounter = 0;
            string[] words = { @"\" };
            string DirectoryPath = null;
            try
            {

                // DirectoryPath comes from the raw FilePath and is used by the counter loop below.
                // TrimEnd stops a doubled separator when "\" is added back.
                DirectoryPath = FilePath.Substring(0, FilePath.LastIndexOf('\\'));
                DirectoryPath = DirectoryPath.TrimEnd('\\');
                string[] NameParts = FilePath.Split(words, StringSplitOptions.RemoveEmptyEntries);
                string FilePath1 = "";

                for (int i = 0; i < NameParts.Length; i++)
                {
                    if (i == 0)
                    {
                        // FilePath1 is empty on the first pass, so the first segment (a drive such
                        // as "C:" or a server name) is taken as it is and not sanitised.
                        if (FilePath1 == "")
                        {
                            FilePath1 = NameParts[i];
                        }
                        else
                            FilePath1 = FilePath1 + "\\" + NameParts[i];

                    }
                    else
                    {
                        foreach (char badChar in System.IO.Path.GetInvalidFileNameChars())
                        {
                            // Invalid characters in folder and file segments become '_', matching
                            // the rebuild done in CreatePdfFile.
                            NameParts[i] = NameParts[i].Replace(badChar, '_');
                        }
                        FilePath1 = FilePath1 + "\\" + NameParts[i];
                    }
                }
                // Splitting dropped the leading slashes of a UNC path such as "\\server\share";
                // they are put back so the existence check looks at the share.
                if (FilePath.StartsWith(@"\\"))
                    FilePath1 = @"\\" + FilePath1;

                string FileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(FilePath1);
                string ExistingFileExtension = System.IO.Path.GetExtension(FilePath1);

                // GetExtension already includes the dot; one is added only if it is missing. An
                // empty extension stays empty, so names without an extension get none.
                if (!string.IsNullOrEmpty(ExistingFileExtension))
                {
                    if (!ExistingFileExtension.Contains("."))
                    {
                        ExistingFileExtension = "." + ExistingFileExtension;
                    }
                }
                string Temp = FileNameWithoutExtension;
                NewFileName = FileNameWithoutExtension;

                // In native-format mode the suffix goes before the extension, giving "name
                // EMAIL.ext".
                if (saveAttachInNativeFormat)
                    Temp = Temp + " EMAIL";

                string TotalPath = null;
                // In native-format mode Temp has " EMAIL" added, so FilePath1 does not contain it,
                // and a sibling path in FilePath1's folder such as "dir\a EMAIL.msg" is tested.
                // Otherwise FilePath1 itself is tested.
                if (!FilePath1.Contains(Temp + ExistingFileExtension))
                {
                    TotalPath = FilePath1.Substring(0, FilePath1.LastIndexOf('\\')) + "\\" + Temp + ExistingFileExtension;
                } 
                else
                    TotalPath = FilePath1;
                // The counter starts at 1 and has no upper limit; the loop ends at the first
                // candidate that does not exist. Each candidate is built from the original base
                // name, so names become "a(1)" and "a(2)", never "a(1)(2)".
                while (File.Exists(TotalPath))
                {
                    NameCounter++;
                    if (saveAttachInNativeFormat)
                        Temp = FileNameWithoutExtension + "(" + NameCounter.ToString() + ")" + " EMAIL";
                    else
                        Temp = FileNameWithoutExtension + "(" + NameCounter.ToString() + ")";
                    TotalPath = DirectoryPath.TrimEnd('\\') + "\\" + Temp + ExistingFileExtension;
                }
                // The caller adds the folder; CreatePdfFile joins this name with
                // DestinationFilePath's folder.
                NewFileName = Temp + ExistingFileExtension;

            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetNewFileName :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: ", ex);
            }
            return NewFileName;
        }

        /// <summary>
        /// DateTime.MinValue is treated as "no date" and gives null, which makes
        /// AppendPropertyNameAndValue skip the row. Other values are formatted by Convert.ToString
        /// using the current culture.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetDateTimeValue(DateTime objDateTime)
        {
            string DateTimeString = null;
            try
            {
                if (objDateTime == DateTime.MinValue)
                {
                    DateTimeString = null;
                }
                else
                {
                    DateTimeString = Convert.ToString(objDateTime);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetDateTimeValue :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            return DateTimeString;
        }

        /// <summary>
        /// Adds a name cell and a value cell, so in a two-column table each call fills exactly one
        /// row. A null value, an unset DateTime (MinValue), or a value whose text is empty adds
        /// nothing at all, so the label is not shown either.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendPropertyNameAndValue(ref PdfPTable objPdfPTable, string PropertyName, object objPropertyValue)
        {
            try
            {
                if (objPropertyValue != null)
                {
                    // The boxed value's type name is compared as a string; a matching value is
                    // replaced by its formatted text or by null for MinValue.
                    if (objPropertyValue.GetType().Name.Equals("DateTime"))
                    {
                        objPropertyValue = GetDateTimeValue((DateTime)objPropertyValue);
                    }
                }
                if ((objPropertyValue != null) && (!string.IsNullOrEmpty(Convert.ToString(objPropertyValue.ToString()))))
                {
                    AddPropertyAndVal(PropertyName, objPropertyValue.ToString(), ref objPdfPTable);
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AppendPropertyNameAndValue :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                PropertyName = null;
                objPropertyValue = null;
            }
        }

        /// <summary>
        /// If ShortFolderPath is empty, the folder of DestinationFilePath is returned and nothing
        /// is created. Otherwise ShortFolderPath\IssueFileFolderName is created when it is missing
        /// and returned; for example "D:\short\" gives "D:\short\" plus that folder name, with no
        /// doubled separator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string CreateIssueFileFolder(string ShortFolderPath, string DestinationFilePath)
        {
            string CreatedFolderPath = null;
            try
            {
                if (string.IsNullOrEmpty(ShortFolderPath))
                {
                    ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf('\\'));
                }
                else
                {
                    if (!Directory.Exists(ShortFolderPath.TrimEnd('\\') + "\\" + MessageClass.IssueFileFolderName))
                    {
                        // An IOException from CreateDirectory is handled here, and the combined
                        // path is still returned. Other exception types reach the outer catch, and
                        // the method then returns null.
                        try
                        {
                            Directory.CreateDirectory(ShortFolderPath.TrimEnd('\\') + "\\" + MessageClass.IssueFileFolderName);
                        }
                        catch (System.IO.IOException error)
                        {
                            // The low 16 bits of the HRESULT hold the error code; on either of
                            // these two codes raiseEvent is called, and any other IO error is
                            // dropped without logging.
                            int hr = System.Runtime.InteropServices.Marshal.GetHRForException(error) & 0xFFFF;
                            if (hr == 0x27 || hr == 0x70)
                            {
                                raiseEvent();
                            }
                        }
                        ShortFolderPath = ShortFolderPath.TrimEnd('\\') + "\\" + MessageClass.IssueFileFolderName;
                    }
                    else
                    {
                        ShortFolderPath = ShortFolderPath.TrimEnd('\\') + "\\" + MessageClass.IssueFileFolderName;
                    }
                }
                CreatedFolderPath = ShortFolderPath;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CreateIssueFileFolder :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }
            finally
            {
                DestinationFilePath = null;
            }
            return CreatedFolderPath;
        }

        /// <summary>
        /// Cuts FileNameWithoutExtension until folder + "\" + name is at most 242 characters (the
        /// extension is not counted), then asks GetNewFileName for a free name. Example: a
        /// 200-character folder and a 60-character name give 261, so the name is cut to 41
        /// characters (242). If "(1)" is then needed, the path reaches 245, so the last 3
        /// characters of the cut name are replaced by "(1)" to get back to 242.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetShortFilePath(string ShortFolderPath, string FileNameWithoutExtension, string FileExtension)
        {
            string FilePath = null;
            try
            {
                FilePath = ShortFolderPath.TrimEnd('\\') + "\\" + FileNameWithoutExtension;
                int i = FileNameWithoutExtension.Length;

                // Paths already within the limit are returned at once with the extension added,
                // without checking for an existing file.
                if (FilePath.Length > 242)
                {
                    while (FilePath.Length > 242)
                    {
                        // At least one character of the name is kept. If the folder alone is too
                        // long, the loop stops here and the path stays over 242.
                        if (i == 1)
                            {
                                break;
                            }

                        FilePath = ShortFolderPath.TrimEnd('\\') + "\\" + FileNameWithoutExtension.Substring(0, i - 1);
                        i--;
                    }
                }
                else
                {
                    return FilePath + FileExtension;
                }

                string CreatedShortFileName = FilePath.Substring(FilePath.LastIndexOf("\\") + 1);
                string temp = CreatedShortFileName;
                // Only a name is returned here; ShortFileName below strips the extension from it
                // so the folder can be added back.
                string NewFileName = GetNewFileName(FilePath + FileExtension,false);

                bool Breplaced = false;
                // A difference between the two names means GetNewFileName added a "(n)" counter
                // because the cut name was already in use.
                if (CreatedShortFileName + FileExtension != NewFileName)
                {
                    Breplaced = true;
                }
                string ShortFolderName = FilePath.Substring(0, FilePath.LastIndexOf("\\"));
                string ShortFileName = NewFileName.Substring(0, NewFileName.LastIndexOf(FileExtension));
                FilePath = ShortFolderName.TrimEnd('\\') + "\\" + ShortFileName;
                if (FilePath.Length > 242)
                {
                    if (Breplaced)
                    {
                        // Finds the last "(n)" in the new name, such as "(12)", so it can replace
                        // the same number of characters at the end of the cut name.
                        int ReplacedStart = NewFileName.LastIndexOf("(");
                        string ReplacedPart = NewFileName.Substring(ReplacedStart, NewFileName.LastIndexOf(")") - ReplacedStart + 1);
                        string tFileName = temp;
                        // If the cut name is no longer than the suffix, it is used unchanged,
                        // without the counter.
                        if (temp.Length > ReplacedPart.Length)
                        {
                            tFileName = temp.Substring(0, temp.Length - ReplacedPart.Length);
                            tFileName += ReplacedPart;
                        }
                        FilePath = ShortFolderName.TrimEnd('\\') + "\\" + tFileName;
                    }
                    else
                    {
                        // No counter was added, so the path is over 242 only because trimming
                        // stopped at one character; it is returned as it is.
                        return FilePath + FileExtension;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetShortFilePath :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);

            }
            finally
            {
                ShortFolderPath = null;
                FileNameWithoutExtension = null;
            }
            return FilePath + FileExtension;
        }

        /// <summary>
        /// Adds two cells in order, name then value, each as a plain Phrase in the default font. A
        /// null table causes an exception, which is logged, and no cells are added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddPropertyAndVal(string PropertyName, string PropertyValue, ref PdfPTable objPdfPTable)
        {
            PdfPCell objPdfPCell = null;
            PdfPCell objPdfPCell1 = null;
            try
            {
                objPdfPCell = new PdfPCell(new Phrase(PropertyName));
                objPdfPTable.AddCell(objPdfPCell);

                objPdfPCell1 = new PdfPCell(new Phrase(PropertyValue));
                objPdfPTable.AddCell(objPdfPCell1);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AddPropertyAndVal :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                PropertyName = null;
                PropertyValue = null;
            }
        }

        /// <summary>
        /// Returns HTML for the given RTF, or null if parsing or conversion throws, after logging
        /// the error. NUL characters are removed first. The converter is asked for its full output
        /// scope rather than only a fragment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ConvertRtfToHtml(string RtfScript)
        {
            IRtfDocument RtfDoc = null;
            RtfHtmlConvertSettings convertSettings = null;
            RtfHtmlConverter Converter = null;
            string HtmlScript = null;
            try
            {
                if (!string.IsNullOrEmpty(RtfScript))
                { 
                    RtfScript = RtfScript.Replace("\0","");
                }
                RtfDoc = RtfInterpreterTool.BuildDoc(RtfScript);
                convertSettings = new RtfHtmlConvertSettings();
                convertSettings.ConvertScope = RtfHtmlConvertScope.All;
                Converter = new RtfHtmlConverter(RtfDoc, convertSettings);
                HtmlScript = Converter.Convert();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->ConvertRtfToHtml :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                RtfDoc = null;
                convertSettings = null;
                Converter = null;
                RtfScript = null;
            }
            return HtmlScript;
        }

        /// <summary>
        /// Adds a plain-text name cell and a value cell filled with the elements HtmlWorker parses
        /// from the value's HTML. An element that cannot be added is logged and skipped, and the
        /// rest are still added. A null or empty value adds no cells.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendHtmlValue(ref PdfPTable objPdfPTable, string PropertyName, object objPropertyValue)
        {
            PdfPCell objPdfPCell = null;
            PdfPCell objPdfPCell1 = null;
            List<IElement> htmlarraylist = null;
            try
            {
                if ((objPropertyValue != null) && !string.IsNullOrEmpty(Convert.ToString(objPropertyValue.ToString())))
                {
                    objPdfPCell = new PdfPCell(new Phrase(PropertyName));
                    objPdfPTable.AddCell(objPdfPCell);

                    objPdfPCell1 = new PdfPCell();
                    htmlarraylist = HtmlWorker.ParseToList(new StringReader(Convert.ToString(objPropertyValue)), new StyleSheet());

                    for (int k = 0; k < htmlarraylist.Count; k++)
                    {
                        try
                        {
                            objPdfPCell1.AddElement((IElement)htmlarraylist[k]);
                        }
                        catch (Exception ex)
                        {
                            MessageClass.ObjLogger.Error("Methods->AppendHtmlValue :: " + ex.Message);
                        }
                    }

                    objPdfPTable.AddCell(objPdfPCell1);
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // For a property named "rtf body" (any case), a missing-file error during
                    // parsing causes a retry on the text from GetTextFromHTMLScript, using the
                    // value cell already created.
                    if (ex.Message.Contains("Could not find file") && PropertyName.ToString().ToLower().Equals("rtf body"))
                    {
                        htmlarraylist = HtmlWorker.ParseToList(new StringReader(GetTextFromHTMLScript(objPropertyValue.ToString())), new StyleSheet());

                        for (int k = 0; k < htmlarraylist.Count; k++)
                        {
                            try
                            {
                                objPdfPCell1.AddElement((IElement)htmlarraylist[k]);
                            }
                            catch (Exception)
                            {
                                MessageClass.ObjLogger.Error("Methods->AppendHtmlValue :: " + ex.Message);
                            }
                        }

                        objPdfPTable.AddCell(objPdfPCell1);
                    }
                    // Any other failure after the label cell still adds its value cell, so the
                    // later rows keep their two columns.
                    else if (objPdfPCell1 != null)
                        objPdfPTable.AddCell(objPdfPCell1);
                }
                catch { }

                MessageClass.ObjLogger.Error("Methods->AppendHtmlValue :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                PropertyName = null;
                objPropertyValue = null;
                objPdfPCell = null;
                objPdfPCell1 = null;
                htmlarraylist = null;
            }
        }

        /// <summary>
        /// Appends one HTML table row with the name in bold and the value beside it, both
        /// HTML-encoded, so "a&lt;b" is written as "a&amp;lt;b" and shows as text. Null or empty
        /// values add no row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendPropertyNameAndValue(string PropertyName, object objPropertyValue, ref System.Text.StringBuilder objStringBuilder)
        {
            try
            {
                if ((objPropertyValue != null) && (!string.IsNullOrEmpty(Convert.ToString(objPropertyValue.ToString()))))
                {
                    string PropertyValue = Convert.ToString(objPropertyValue.ToString());
                    objStringBuilder.Append("<tr>");
                    PropertyValue = "<td><B>" + System.Net.WebUtility.HtmlEncode(PropertyName) + "</B></td>" + "<td>" + System.Net.WebUtility.HtmlEncode(PropertyValue) + "</td>";
                    objStringBuilder.Append(PropertyValue);
                    objStringBuilder.Append("</tr>");
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->AppendPropertyNameAndValue :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                PropertyName = null;
                objPropertyValue = null;
            }
        }

        /// <summary>
        /// Returns the combined path and sets FolderCreated to true both when the folder is created
        /// and when it already exists. Path.Combine returns FolderName alone if it is rooted. On an
        /// IOException, null is returned and FolderCreated stays false; raiseEvent is called only
        /// for the two codes checked, and nothing is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string CreateFolder(string PathToCreateFolderIn, string FolderName, out bool FolderCreated)
        {
            string CreatedFolderPath = null;
            FolderCreated = false;
            try
            {

                string CombinedPath = Path.Combine(PathToCreateFolderIn, FolderName);
                if (!Directory.Exists(CombinedPath))
                {
                    Directory.CreateDirectory(CombinedPath);
                    CreatedFolderPath = CombinedPath;
                    FolderCreated = true;
                }
                else
                {
                    CreatedFolderPath = CombinedPath;
                    FolderCreated = true;
                }
            }
            catch (System.IO.IOException error)
            {
                int hr = System.Runtime.InteropServices.Marshal.GetHRForException(error) & 0xFFFF;
                if (hr == 0x27 || hr == 0x70)
                {
                    raiseEvent();
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->CreateFolder :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                PathToCreateFolderIn = null;
                FolderName = null;
            }
            return CreatedFolderPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal byte[] GetAttachmentBytes(Attachment objAttachment, string TempStorageFolderPath)
        {
            // Null is returned when an embedded message is missing, not a Mail, or fails to
            // convert, or when reading fails. Callers test for null, so no placeholder is attached.
            byte[] bAttachmentByteArray = null;
            object objAttachedObject = null;
            Mail objAttachedMail = null;
            TORTEZA.MessagingHelper.MailManipulator msgManipulator = null;
            try
            {
                // A normal attachment's bytes are returned directly from AsArray, and no temp file
                // is used.
                if (!objAttachment.IsEmbeded)
                {
                    bAttachmentByteArray = objAttachment.AsArray;
                }
                else
                {
                    objAttachedObject = objAttachment.EmbeddedMessage;
                    if (objAttachedObject != null)
                    {
                        // The type is matched by its full name, ignoring case, so only that exact
                        // type is accepted and subclasses take the error branch.
                        if (objAttachedObject.GetType().ToString().ToLower() == typeof(TORTEZA.SysMessagingItems.Mail).ToString().ToLower())
                        {
                            objAttachedMail = (TORTEZA.SysMessagingItems.Mail)objAttachedObject;
                            msgManipulator = new TORTEZA.MessagingHelper.MailManipulator();
                            string OutputFilePath = string.Empty;
                            Guid temp = Guid.NewGuid();

                            // The extension of the temp file is chosen in order from the
                            // attachment's Extension, the extension in its FileName, or ".eml".
                            // The GUID keeps temp names in TempStorageFolderPath from colliding.
                            if (!string.IsNullOrEmpty(objAttachment.Extension))
                            {
                                OutputFilePath = TempStorageFolderPath + "\\" + temp.ToString() + objAttachment.Extension;
                            }
                            else if (objAttachment.FileName != null && Path.GetExtension(objAttachment.FileName) != "")
                            {
                                OutputFilePath = TempStorageFolderPath + "\\" + temp.ToString() + Path.GetExtension(objAttachment.FileName);
                            }
                            else
                            {
                                OutputFilePath = TempStorageFolderPath + "\\" + temp.ToString() + ".eml";
                            }
                            bool bconverted = false;
                            // This comparison is case-sensitive, so ".MSG" or ".Msg" goes to the
                            // EML converter.
                            if (Path.GetExtension(OutputFilePath) == ".msg")
                            {
                                bconverted = msgManipulator.convertEmailItemToMsg(ref objAttachedMail, OutputFilePath, TempStorageFolderPath);
                            }
                            else
                                bconverted = msgManipulator.convertEmailItemToEml(ref objAttachedMail, OutputFilePath, TempStorageFolderPath);

                            if (bconverted)
                            {
                                // The converted file is read into memory and then removed, so the
                                // caller only receives the bytes.
                                bAttachmentByteArray = File.ReadAllBytes(OutputFilePath);
                                DeleteFile(OutputFilePath);
                            }
                        }
                        else
                        {
                            MessageClass.ObjLogger.Error("Methods->GetAttachmentBytes :: Attachment type is " + objAttachedObject.GetType().ToString() + " which is not supported.");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetAttachmentBytes :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                objAttachedObject = null;
                objAttachedMail = null;
                msgManipulator = null;
            }
            return bAttachmentByteArray;
        }

        /// <summary>
        /// Joins the file names of non-null attachments that have a name, giving for example
        /// "a.pdf, b.doc". Null is returned for a null or empty list or when no attachment has a
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetAttachmentNames(ArrayList Attachments)
        {
            string AttachmentNames = null;
            try
            {
                if (Attachments != null && Attachments.Count > 0)
                {
                    foreach (Attachment objAttachment in Attachments)
                    {
                        if (objAttachment != null && !string.IsNullOrEmpty(objAttachment.FileName))
                        {
                            // Each name gets ", " in front of it. The leading comma is removed
                            // after the loop by trimming commas and then spaces, so "a, b"
                            // results.
                            AttachmentNames = AttachmentNames + ", " + objAttachment.FileName;
                        }
                    }
                }
                // Without any names the value is still null, so trimming is skipped and null is
                // returned.
                if (!string.IsNullOrEmpty(AttachmentNames))
                {
                    AttachmentNames = AttachmentNames.Trim();
                    AttachmentNames = AttachmentNames.Trim(',').Trim();
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetAttachments :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                Attachments = null;
            }
            return AttachmentNames;
        }

        /// <summary>
        /// Maps each listed enum value to its display text; any value not listed leaves the result
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetAppointmentString(AppoinmentType objAppointment)
        {
            string strAppointmentString = null;
            try
            {
                switch (objAppointment)
                {
                    case AppoinmentType.Appoinment:
                        {
                            strAppointmentString = "Appoinment";
                            break;
                        }
                    case AppoinmentType.Reminder:
                        {
                            strAppointmentString = "Reminder";
                            break;
                        }
                    case AppoinmentType.Anniversary:
                        {
                            strAppointmentString = "Anniversary";
                            break;
                        }
                    case AppoinmentType.AllDayEvent:
                        {
                            strAppointmentString = "All day event";
                            break;
                        }
                    case AppoinmentType.Meeting:
                        {
                            strAppointmentString = "Meeting";
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetAppointmentString :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            return strAppointmentString;
        }

        /// <summary>
        /// Only 0, 1 and 2 are mapped, to Low, Normal and High. Any other value, such as 3 or -1,
        /// gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetImportanceString(int p_Importance)
        {
            string Importance = null;
            try
            {
                switch (p_Importance.ToString())
                {
                    case "0":
                        {
                            Importance = "Low";
                            break;
                        }
                    case "1":
                        {
                            Importance = "Normal";
                            break;
                        }
                    case "2":
                        {
                            Importance = "High";
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->GetImportanceString :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            return Importance;
        }

        /// <summary>
        /// Expects a type's full name in lower case, such as a GetType().ToString().ToLower()
        /// result, and returns the matching item-class name. Matching is exact and case-sensitive;
        /// anything else, including null, gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetIPMClassString(string Type)
        {
            switch (Type)
            {
                case "torteza.sysmessagingitems.appointmentitem":
                    return "AppointmentItem";

                case "torteza.sysmessagingitems.contactitem":
                    return "ContactItem";

                case "torteza.sysmessagingitems.journalitem":
                    return "JournalItem";

                case "torteza.sysmessagingitems.mail":
                    return "MailItem";

                case "torteza.sysmessagingitems.noteitem":
                    return "StickyNoteItem";

                case "torteza.sysmessagingitems.taskitem":
                    return "TaskItem";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the folder that holds the running assembly's file. If this fails, the error is
        /// logged and the method's initial text is returned instead of a path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string getApplicationPath()
        {
            string ApplicationPath = "getApplicationPath";
            try
            { 
                ApplicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->getApplicationPath :: " + ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return ApplicationPath;
        }

        /// <summary>
        /// Builds one option string: the conversion format, seven switches that each get ":off"
        /// when hidden, " - msg", an optional " -rfcheaders", margins only when given, then page
        /// orientation, page size, and head and foot switches. With every item shown, no margins,
        /// and no orientation or size set, the result is "FMT -sender -rcpt -cc -date -attach
        /// -subject -images - msg -po Landscape -ps A4 -Head:off -Foot:off". A null parameter
        /// object is logged and gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetOptionStringForPDFFormat(OptionStringParams p_objStringParams)
        {
            string InvokeMethod = "GetOptionStringForPDFFormat";
            string OptionString = null;
            string show_Sender = null;
            string show_Receiver = null;
            string show_CC = null;
            string show_Date = null;
            string show_Attach = null;
            string show_Subject = null;
            string show_Images = null;
            string show_Head = null;
            string show_foot = null;
            string rfcHeaders = null;
            string pagesize = null;
            string pageOrientation = null;

            string TopMargin = string.Empty;
            string RightMargin = string.Empty;
            string LeftMargin = string.Empty;
            string BottomMargin = string.Empty;

            bool Footer = false;
            bool Header = false;
            try
            {

                if (!p_objStringParams.ShowSender)
                {
                    show_Sender = "-sender:off";
                }
                else
                {
                    show_Sender = "-sender";
                }
                if (!p_objStringParams.ShowReceiver)
                {
                    show_Receiver = "-rcpt:off";
                }
                else
                {
                    show_Receiver = "-rcpt";
                }
                if (!p_objStringParams.ShowCC)
                {
                    show_CC = "-cc:off";
                }
                else
                {
                    show_CC = "-cc";
                }

                if (!p_objStringParams.ShowDate)
                {
                    show_Date = "-date:off";
                }
                else
                {
                    show_Date = "-date";
                }
                if (!p_objStringParams.ShowAttachment)
                {
                    show_Attach = "-attach:off";
                }
                else
                {
                    show_Attach = "-attach";
                }
                if (!p_objStringParams.ShowSubject)
                {
                    show_Subject = "-subject:off";
                }
                else
                {
                    show_Subject = "-subject";
                }
                if (!p_objStringParams.ShowImages)
                {
                    show_Images = "-images:off";
                }
                else
                {
                    show_Images = "-images";
                }

                // Unlike the switches above, the RFC-header option carries its own leading space
                // and is left out completely when not requested.
                if (!p_objStringParams.ShowRfcHeaders)
                {
                    rfcHeaders = "";
                }
                else
                {
                    rfcHeaders = " -rfcheaders";
                }

                // Header and Footer are local and always false, and both branches produce the same
                // text, so the head and foot switches are always ":off".
                if (!Header)
                {
                    show_Head = "-Head:off";
                }
                else
                {
                    show_Head = "-Head:off";
                }

                if (!Footer)
                {
                    show_foot = "-Foot:off";
                }
                else
                {
                    show_foot = "-Foot:off";
                }
                // Orientation defaults to Landscape and page size to A4 when the parameter is null
                // or empty; given values are inserted as they are.
                if (!string.IsNullOrEmpty(p_objStringParams.Page_Orientation))
                {
                    pageOrientation = " -po " + p_objStringParams.Page_Orientation;
                }
                else
                {
                    pageOrientation = " -po Landscape";
                }
                if (!string.IsNullOrEmpty(p_objStringParams.Page_Size))
                {
                    pagesize = " -ps " + p_objStringParams.Page_Size;
                }
                else
                {
                    pagesize = " -ps A4";
                }

                // Margin values are inserted as given and each is left out when empty. In the
                // final string they appear in the order top, left, bottom, right.
                if (!string.IsNullOrEmpty(p_objStringParams.Top_Margin))
                {
                    TopMargin = " -TM " + p_objStringParams.Top_Margin;
                }

                if (!string.IsNullOrEmpty(p_objStringParams.Bottom_Margin))
                {
                    BottomMargin = " -BM " + p_objStringParams.Bottom_Margin;
                }

                if (!string.IsNullOrEmpty(p_objStringParams.Left_Margin))
                {
                    LeftMargin = " -LM " + p_objStringParams.Left_Margin;
                }

                if (!string.IsNullOrEmpty(p_objStringParams.Right_Margin))
                {
                    RightMargin = " -RM " + p_objStringParams.Right_Margin;
                }


                OptionString = p_objStringParams.ConversionFormat + " " + show_Sender + " " + show_Receiver + " " + show_CC + " " + show_Date + " " + show_Attach + " " + show_Subject + " " + show_Images + " - msg" + rfcHeaders + TopMargin + LeftMargin + BottomMargin + RightMargin + pageOrientation + pagesize + " " + show_Head + " " + show_foot;
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("Methods->" + InvokeMethod + " :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                show_Sender = null;
                show_Receiver = null;
                show_CC = null;
                show_Date = null;
                show_Attach = null;
                show_Subject = null;
                show_Images = null;
                show_Head = null;
                show_foot = null;
                rfcHeaders = null;
                pagesize = null;
                pageOrientation = null;
                TopMargin = null;
                BottomMargin = null;
                LeftMargin = null;
                RightMargin = null;
            }
            return OptionString;
        }
        #endregion
        #endregion Methods
    }
}
