/*
 * Turns a sticky-note item into a PDF file and reports the saved path. The constructor loads the
 * list of displayable properties from an XML file and relays the helper's file-name-changed and
 * drive-full events to this class's own subscribers. SaveStickyNotes records the caller's
 * disk-full flag, then convertStickyNoteToPDF validates the inputs, cleans the file name, builds
 * the destination path and hands the item to the shared Methods helper. A second route builds a
 * two-column iTextSharp table with one name/value row per property marked ShowInPDF, and retries
 * with a short path when a long path fails. Errors are logged and turned into a false or null
 * result rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TORTEZA.Writer;
using TORTEZA.SysMessagingItems;
using System.Collections;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using log4net;

namespace PDFWriter
{
    /// <summary>
    /// Each instance owns its own Methods helper, property list and disk-full flag, so calls on one
    /// instance share that state.
    /// </summary>
    class StickyNotesToPDFConverter
    {
        #region Events

        /// <summary>
        /// Forwards the ExportFileInfo raised by objMethods.onExportFileNameChanged unchanged to
        /// whoever subscribes here.
        /// </summary>
        public delegate void ExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo);
        public event ExportFileNameChanged onExportFileNameChanged;

        /// <summary>
        /// Raised here whenever objMethods raises its own eDriveFullInfo event.
        /// </summary>
        public delegate void ExportDriveFullInfo();
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// Overwritten at the start of every SaveStickyNotes call and then read by the conversion
        /// methods, so the default of true matters only until the first save.
        /// </summary>
        public bool m_diskFullInfo = true;

        #endregion Events

        /// <summary>
        /// Built in the constructor. If that fails it stays null, and each later conversion throws
        /// inside its try block, gets logged and returns false.
        /// </summary>
        Methods objMethods = null;
        #region Data Members

        /// <summary>
        /// Only the values are used, and the loops walk them in the dictionary's enumeration order,
        /// which sets the order of the rows in the output.
        /// </summary>
        Dictionary<string, Methods.PropertyDetails> m_dictPropertyDetails = null;

        #endregion Data Members

        #region Constructor
        

        public StickyNotesToPDFConverter()
        {
            try
            {
                // Configures log4net from the application's configuration before the helper is
                // built.
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                // Subscribed once per instance, so each helper event reaches this class's
                // subscribers through the two relay handlers below.
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                objMethods.onExportFileNameChanged += new Methods.ExportFileNameChanged(objMethods_onExportFileNameChanged);

                // This empty dictionary is replaced by the loaded one. If loading throws, the
                // empty one stays, and the Count > 0 checks later produce a table with no property
                // rows.
                m_dictPropertyDetails = new Dictionary<string, Methods.PropertyDetails>();
                // The file is read from an XML folder under the application path, for example
                // "<appPath>\XML\" followed by MessageClass.StickyNotePropertiesXmlFileName.
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(objMethods.getApplicationPath() + "\\XML\\" + MessageClass.StickyNotePropertiesXmlFileName);

            }
            catch (Exception Ex)
            {
                // The constructor swallows the error, so the object is still created but may hold
                // a null helper or an empty property list.
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->StickyNotesToPDFConverter :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }


        }

        /// <summary>
        /// Unlike the drive-full relay, this one has no try/catch, so an exception thrown by a
        /// subscriber goes back into objMethods.
        /// </summary>
        void objMethods_onExportFileNameChanged(ExportFileInfo p_exportFileNameChangedInfo)
        {
            // Skips raising when nobody has subscribed, because invoking a null delegate would
            // throw.
            if (onExportFileNameChanged != null)
            {
                onExportFileNameChanged(p_exportFileNameChangedInfo);
            }
        }

        void objMethods_eDriveFullInfo()
        {
            try
            {
                // A subscriber's exception is caught and logged here, so it does not reach
                // objMethods.
                if (eDriveFullInfo != null)
                {
                    eDriveFullInfo();
                }
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->objMethods_eDriveFullInfo :: ", e);
                MessageClass.ObjLogger.Error(" StackTrace:: " + e.StackTrace);
            }
            finally
            {
            }
        }
        #endregion Constructor

        #region Internal Methods

        /*This function will take the CreateParams object, destination folder path and 
        genericitem object will be part of it and will save the item as a pdf file.
        */
        /// <summary>
        /// This function will take the CreateParams object, destination folder path and 
        /// generic item object will be part of it and will save the item as a pdf file.
        /// </summary>
        /// <param name="ObjParams">denotes CreateParams object containing various parameters</param>
        /// <param name="SavedFilePath">denotes File path where the file is saved</param>
        /// <returns>true on successful conversion of the item to file, else false</returns>
        internal bool SaveStickyNotes(CreateParams ObjParams, out string SavedFilePath, bool p_diskFullInfo)
        {
            // Kept in a field rather than passed down, so convertStickyNoteToPDF and CreatePDF
            // read the value for this call from m_diskFullInfo.
            m_diskFullInfo = p_diskFullInfo;
            bool blnreturn = false;
   
            // The out parameter has to be assigned on every path. Null is what the caller gets
            // when conversion fails or throws.
            SavedFilePath = null;
            
            try
            {
                
                // Any exception not already handled inside the conversion ends here and leaves the
                // result false.
                blnreturn = convertStickyNoteToPDF(ObjParams, out SavedFilePath);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->SaveStickyNotes :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
            }

            return blnreturn;
        }

        #endregion Internal Methods

        #region Private Methods

        /// <summary>
        /// Validates the request, builds the destination path and runs the conversion chosen by
        /// mode. Returns true only when the chosen conversion reports success, and otherwise leaves
        /// SavedFilePath null or as the helper set it.
        /// </summary>
        private bool convertStickyNoteToPDF(CreateParams ObjParams, out string SavedFilePath)
        {
            bool blnReturn = false;
            string inputfilepath = null;
            string TempDestPath = null;
            SavedFilePath = null;
            try
            {
                // All four inputs are checked by the helper in one call. Nothing is created unless
                // it returns true.
                bool blnValid = objMethods.ValidateParameters(ObjParams.DestinationFolderPath,
                                                            ObjParams.DestinationFileNameWithoutExtension,
                                                            ObjParams.objGenericMsgItem,
                                                            ObjParams.TempStorageFolderPath);

                if (!blnValid)
                {
                    // Leaves early with false and SavedFilePath null.
                    return blnReturn;
                }

                // Written back into ObjParams, so the caller's CreateParams object also carries
                // the cleaned name afterwards.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);

                // TrimEnd removes every trailing backslash before exactly one is added. For
                // example, "C:\Out\\" with name "Note1" gives "C:\Out\Note1" followed by
                // MessageClass.FileExtension.
                string tempfilepath = ObjParams.DestinationFolderPath.TrimEnd(('\\')) + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension;

                // The first attempt passes false as the last argument. The retry below passes true
                // with the same inputs.
                TempDestPath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, tempfilepath, false);

                // Selects how the PDF is produced. The value set here decides which case of the
                // switch below runs.
                PDFManager.PDFMode mode = PDFManager.PDFMode.PDFWithHTML;

                switch (mode)
                {
                    // Passes the whole CreateParams, the disk-full flag and the prepared path to
                    // the helper, which sets SavedFilePath.
                    case PDFManager.PDFMode.PDFWithHTML:
                        {
                            /*-------------------Convert Generic item to pdf--using html as the source-------------*/
                            blnReturn = objMethods.ConvertGenericItemToPDF(ObjParams,
                                                                         out SavedFilePath,
                                                                         m_diskFullInfo,
                                                                         TempDestPath);


                            break;
                        }
                    // Builds the PDF directly from a property table. The cast requires
                    // objGenericMsgItem to be a NoteItem, otherwise an InvalidCastException is
                    // thrown and logged, and the result is false.
                    case PDFManager.PDFMode.PDFWithPageTable:
                        {
                            /*-------------------Convert Generic item to pdf--The approach of creating table on page directly----*/
                            blnReturn = CreatePDF((NoteItem)ObjParams.objGenericMsgItem,
                                                    TempDestPath,
                                                    ObjParams.TempStorageFolderPath, out SavedFilePath);
                            // A retry happens only when the first attempt failed, the helper
                            // reports the path as long, and a non-empty ShortFolderPath is
                            // available. Otherwise the first result stands.
                            if (!blnReturn)
                            {
                                if (objMethods.IsLongFilePath(TempDestPath))
                                {
                                    if (!string.IsNullOrEmpty(ObjParams.ShortFolderPath))
                                    {
                                        // Rebuilds the path from the same tempfilepath with the
                                        // flag set to true, then repeats CreatePDF once. That
                                        // second result is final.
                                        TempDestPath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, tempfilepath, true);
                                        blnReturn = CreatePDF((NoteItem)ObjParams.objGenericMsgItem,
                                                TempDestPath,
                                                ObjParams.TempStorageFolderPath, out SavedFilePath);
                                    }                                   
                                }
                            }

                            break;
                        }
                }

            }
            catch (Exception Exp)
            {
                // A failure logs the exception and stack trace, and the method falls through to
                // return false, unless a case had already set blnReturn.
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->convertStickyNoteToPDF :: ", Exp);
                MessageClass.ObjLogger.Error("Stack Strace :: " + Exp.StackTrace);
            }
            finally
            {
                ObjParams = null;
                inputfilepath = null;
                TempDestPath = null;
                
            }

            // Returns whatever the chosen case returned. Validation failure and exceptions return
            // false.
            return blnReturn;
        }

        /// <summary>
        /// Get properties in html format
        /// </summary>
        /// <param name="objNoteItem">Object containing sticky note item</param>
        /// <returns>Properties in html format</returns>
        private string GetPropertiesInHtmlFormat(NoteItem objNoteItem)
        {
            // Builds an HTML fragment with the subject as a heading and a bordered table of the
            // ShowInPDF properties, with "<br>" appended to every line. Returns null if any step
            // throws.
            StringBuilder sb = new StringBuilder();
            System.IO.StringReader reader = null;
            System.IO.StringWriter writer = null;
            try
            {
                // The subject is inserted as it is, with no encoding applied.
                sb.Append("<h1 align=center>" + objNoteItem.Subject + "</h1>");

                sb.Append("<table border=1 align=center>");
                // With no property list loaded, the result is just the heading and an empty table.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> item in m_dictPropertyDetails)
                    {
                        if (item.Value.ShowInPDF)
                        {
                            GeneratePropertyNameAndValueInHtmlFormat(objNoteItem, item.Value, ref sb);
                        }
                    }
                }
                sb.Append("</table>");

                //Creating new lines as required for html
                reader = new System.IO.StringReader(sb.ToString());
                writer = new System.IO.StringWriter();

                // ReadLine splits on \n, \r or \r\n, and each line is rewritten with "<br>" after
                // it. For example, "a\nb" becomes "a<br>b<br>", and the line breaks themselves are
                // dropped.
                while (reader.Peek() > -1)
                {
                    string s = reader.ReadLine();
                    writer.Write(s + "<br>");
                }

                // The string is taken before the finally block runs, so closing the writer there
                // does not affect the value returned.
                return writer.GetStringBuilder().ToString();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->GetPropertiesInHtmlFormat :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sb = null;
                objNoteItem = null;
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }

                if (writer != null)
                {
                    writer.Close();
                    writer = null;
                }

            }

            // Reached only after an exception, which the catch block has logged.
            return null;
        }


        /// <summary>
        /// The function takes the stickynote object , desination file path and temp file path 
        /// as input and will create a table with all the properties in the pdf format as defined in 
        /// XML document.
        /// </summary>
        /// <param name="objNoteItem">Object containing sticky note item</param>
        /// <param name="DestinationFilePath">Creates a table file path and saves the pdf file as a table</param>
        /// <param name="TempStoragePath">Denotes temporary file path</param>
        /// <param name="SavedFilePath">File path where the file is saved</param>
        /// <returns>true on successful creation of pdf</returns>
        private bool CreatePDF(NoteItem objNoteItem,
                                            string DestinationFilePath,
                                            string TempStoragePath, out string SavedFilePath)
        {
            // Returns true only when objMethods.CreatePdfFile reports success. It also sets
            // SavedFilePath from that call.
            bool blnReturn = false;
            Document document = null;
            PdfPTable objNewHeaderTable = null;
            SavedFilePath = null;
            try
            {
                // Two columns, one for the display name and one for the value, as filled by the
                // Append helpers.
                objNewHeaderTable = new PdfPTable(2);

                // Each property with ShowInPDF set adds its rows here. A property that fails is
                // logged inside AddPropertyNameAndValueToPdfPTable and skipped, and the loop goes
                // on.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> item in m_dictPropertyDetails)
                    {
                        if (item.Value.ShowInPDF)
                        {
                            AddPropertyNameAndValueToPdfPTable(objNoteItem, item.Value, ref objNewHeaderTable);
                        }
                    }
                }

                // The table, the note's attachments and the temporary folder go to the helper,
                // which writes the file and reports the saved path.
                blnReturn = objMethods.CreatePdfFile(DestinationFilePath,
                                            objNewHeaderTable,
                                            objNoteItem.Attachments,
                                            TempStoragePath,
                                            out SavedFilePath,m_diskFullInfo);
            }
            catch (Exception ex)
            {
                // On failure SavedFilePath keeps whatever it held when the exception occurred,
                // which is null if the throw came before CreatePdfFile, and the method returns
                // false.
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->CreatePDF :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                objNoteItem = null;
                DestinationFilePath = null;
                document = null;
                objNewHeaderTable = null;
                TempStoragePath = null;
            }

            return blnReturn;
            
        }


        /// <summary>
        /// The function will add child cell of table when requested 
        /// </summary>
        /// <param name="objNoteItem">Object containing sticky note item</param>
        /// <param name="objPropDetails">Details of the property of the sticky note</param>
        /// <param name="objPdfPTable">for creating the table</param>
        private void AddPropertyNameAndValueToPdfPTable(NoteItem objNoteItem,
                                                        Methods.PropertyDetails objPropDetails,
                                                        ref PdfPTable objPdfPTable)
        {
            string strValue = null;
            // True means the case produced a plain string in strValue and one name/value row is
            // added after the switch. False means the case added its own rows, or added nothing.
            bool blnCommonValue = false;
            object objHashValue = null;

            try
            {
                // The XML name is compared in lower case, so "RTFBody" and "rtfbody" both match
                // the same case.
                switch (objPropDetails.Name.ToLower())
                {
                    case "top":
                        {
                            blnCommonValue = true;
                            strValue = objNoteItem.Top.ToString();
                            break;
                        }
                    case "taskmode":
                        {
                            blnCommonValue = true;
                            strValue = objNoteItem.TaskMode.ToString();
                            break;
                        }
                    case "priority":
                        {
                            blnCommonValue = true;
                            strValue = objNoteItem.Priority.ToString();
                            break;
                        }
                    case "left":
                        {
                            blnCommonValue = true;
                            strValue = objNoteItem.Left.ToString();
                            break;
                        }

                    case "color":
                        {
                            blnCommonValue = true;
                            strValue = objNoteItem.Color.ToString();
                            break;
                        }
                    // Leaves blnCommonValue false and adds nothing, so recipients never appear in
                    // the table even when marked ShowInPDF.
                    case "recipients":
                    {
                       break;
                    }
                    case "attachments":
                        {
                            blnCommonValue = true;
                            strValue = objMethods.GetAttachmentNames(objNoteItem.Attachments);
                            break;
                        }
                    // The helper appends the custom-property rows straight into the table, so no
                    // common row is added.
                    case "m_objcustompropertieshash":
                        {
                            blnCommonValue = false;
                            objMethods.AppendCustomProperties(objNoteItem.m_objCustomPropertiesHash, ref objPdfPTable);
                            break;
                        }
                    case "importance":
                        {
                            strValue = objMethods.GetImportanceString(objNoteItem.Importance);
                            blnCommonValue = true;
                            break;
                        }
                    case "ipmclass":
                        {
                            strValue = objMethods.GetIPMClassString(objNoteItem.IPMClass);
                            blnCommonValue = true;
                            break;
                        }
                    // Prefers an HTML rendering of the RTF. Only when that comes back null or
                    // empty is the plain text used as an ordinary row.
                    case "rtfbody":
                        {
                            strValue = objMethods.ConvertRtfToHtml(objNoteItem.RTFBody);
                            if (String.IsNullOrEmpty(strValue)) //If html is empty fetch text
                            {
                                blnCommonValue = true;
                                strValue = objMethods.GetPlainTextFromRtfScript(objNoteItem.RTFBody);
                            }
                            else
                            {
                                blnCommonValue = false;                                
                                objMethods.AppendHtmlValue(ref objPdfPTable,
                                                                objPropDetails.DisplayName, strValue);
                            }
                            break;
                        }
                    // Adds the raw RTF text, unconverted, as the value.
                    case "rtfscript":
                        {
                            blnCommonValue = true;
                            strValue = objNoteItem.RTFBody;
                            break;
                        }
                    case "htmlbody":
                        {
                            blnCommonValue = false;
                            //"font-size: 0px;" style causes the body of the html to be empty, so it is replaced.
                            if (!String.IsNullOrEmpty(objNoteItem.HTMLBody))
                                objNoteItem.HTMLBody = objNoteItem.HTMLBody.Replace("font-size: 0px;", "font-size: 16px;");
                            // The font-size replacement above is written back to
                            // objNoteItem.HTMLBody, so the item keeps the 16px version after
                            // export. A null or empty body skips the replacement and is passed on
                            // as it is.
                            objMethods.AppendHtmlValue(ref objPdfPTable,
                                                     objPropDetails.DisplayName,
                                                     objNoteItem.HTMLBody);
                            break;
                        }
                    default:
                        {
                            blnCommonValue = false;
                            // Any name not matched above is looked up on the note by the helper. A
                            // null result adds no row.
                            objHashValue = objMethods.GetFieldValue(objNoteItem, objPropDetails.Name);
                            if (objHashValue != null)
                            {
                                objMethods.AppendPropertyNameAndValue(ref objPdfPTable,
                                                         objPropDetails.DisplayName,
                                                         objHashValue);
                            }
                            break;
                        }
                }

                // Adds the single name/value row for the cases that set a string. A null strValue
                // is still passed as the value.
                if (blnCommonValue)
                {
                    objMethods.AppendPropertyNameAndValue(ref objPdfPTable,
                                                                      objPropDetails.DisplayName,
                                                                      (object)strValue);
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged, without the stack trace. Rows added before the
                // failure stay in the table.
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->AddPropertyNameAndValueToPdfPTable :: ", ex);
            }
            finally
            {
                objNoteItem = null;
                objPropDetails = null;
                objHashValue = null;
                strValue = null;
            }
        }

        /// <summary>
        /// This method would make a string comprising of property names and
        /// values separated by line '\n'.
        /// </summary>
        /// <param name="objNoteItem">Object containing sticky note item</param>
        /// <param name="objPropDetails">Details of the property of the sticky item</param>
        /// <param name="sb">StringBuilder object to keep property names and values</param>
        private void GeneratePropertyNameAndValueInHtmlFormat(NoteItem objNoteItem, Methods.PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            // Same name-to-value mapping as AddPropertyNameAndValueToPdfPTable, but each entry
            // goes into the StringBuilder through the overload that takes sb last.
            string propVal = null;
            bool blnCommonValue = false;
            object objHashValue = null;

            try
            {
                switch (objPropDetails.Name.ToLower())
                {
                    case "top":
                        {
                            blnCommonValue = true;
                            propVal = objNoteItem.Top.ToString();
                            break;
                        }
                    case "taskmode":
                        {
                            blnCommonValue = true;
                            propVal = objNoteItem.TaskMode.ToString();
                            break;
                        }
                    case "priority":
                        {
                            blnCommonValue = true;
                            propVal = objNoteItem.Priority.ToString();
                            break;
                        }
                    case "left":
                        {
                            blnCommonValue = true;
                            propVal = objNoteItem.Left.ToString();
                            break;
                        }

                    case "color":
                        {
                            blnCommonValue = true;
                            propVal = objNoteItem.Color.ToString();
                            break;
                        }
                    case "recipients":
                        {
                            // Adds nothing, matching the table version.
                            break;
                        }
                    case "attachments":
                        {
                            blnCommonValue = true;
                            propVal = objMethods.GetAttachmentNames(objNoteItem.Attachments);
                            break;
                        }
                    case "m_objcustompropertieshash":
                        {
                            blnCommonValue = false;
                            // Custom properties are written into the StringBuilder by the helper's
                            // StringBuilder overload.
                            objMethods.AppendCustomProperties(objNoteItem.m_objCustomPropertiesHash, ref sb);
                            break;
                        }
                    case "importance":
                        {
                            propVal = objMethods.GetImportanceString(objNoteItem.Importance);
                            blnCommonValue = true;
                            break;
                        }
                    case "ipmclass":
                        {
                            propVal = objMethods.GetIPMClassString(objNoteItem.IPMClass);
                            blnCommonValue = true;
                            break;
                        }
                    // Unlike the table version, no HTML conversion is tried, and the body is
                    // always written as plain text taken from the RTF.
                    case "rtfbody":
                        {
                            blnCommonValue = true;
                            propVal = objMethods.GetPlainTextFromRtfScript(objNoteItem.RTFBody);
                            break;
                        }
                    case "rtfscript":
                        {
                            blnCommonValue = true;
                            propVal = objNoteItem.RTFBody;
                            break;
                        }
                    // Also covers "htmlbody", which has no case of its own here, so the HTML body
                    // is fetched by name like any other field.
                    default:
                        {
                            blnCommonValue = false;

                            objHashValue = objMethods.GetFieldValue(objNoteItem, objPropDetails.Name);
                            if (objHashValue != null)
                            {
                                objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName,
                                                         objHashValue,
                                                         ref sb);
                            }
                            break;
                        }
                }

                // Adds the single name/value row for the cases that set propVal.
                if (blnCommonValue)
                {
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName,
                                                                      (object)propVal,
                                                                      ref sb);
                }
            }
            catch (Exception ex)
            {
                // Text already appended to sb before the failure stays there, and the caller
                // carries on with the next property.
                MessageClass.ObjLogger.Error("StickyNotesToPDFConverter->GeneratePropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objNoteItem = null;
                objPropDetails = null;
            }
        }

        #endregion Private Methods
    }
}
