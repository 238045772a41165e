/*
 * Converts a calendar appointment into a PDF file. The constructor sets up log4net, creates a
 * Methods helper whose two events it passes on to its own subscribers, and loads the per-property
 * display settings from the calendar XML file. SaveCalendar records the disk-full flag and calls
 * convertCalToPDF. That method validates the parameters, cleans the file name, builds the
 * destination path and shortens it if needed. It then either hands the whole item to
 * Methods.ConvertGenericItemToPDF or builds a two-column name/value table through CreatePDF and
 * the property helpers. Failures are logged and reported as false or a null path rather than
 * thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using iTextSharp.text;
using iTextSharp.text.html.simpleparser;
using iTextSharp.text.pdf;

using NReco.PdfGenerator;

using static PDFWriter.Methods;
using System.ComponentModel;
using System.Xml.XPath;
using System.IO;
using System.Configuration;

namespace PDFWriter
{
    /// <summary>
    /// Do the Conversion of CalendarItem to Pdf
    /// </summary>
    class CalendarToPDFConverter
    {
        #region Private members

        /// <summary>
        /// Shared helper that does validation, path handling and the actual PDF writing; created
        /// once in the constructor and used by every conversion method here.
        /// </summary>
        private Methods objMethods = null;

        /// <summary>
        /// Property settings keyed by name, loaded once in the constructor; each entry's ShowInPDF
        /// flag decides whether the table and HTML builders emit a row for it, and the entries are
        /// visited in the dictionary's enumeration order.
        /// </summary>
        Dictionary<string, Methods.PropertyDetails> m_dictPropertyDetails = null;

        #endregion

        #region CalendarToPDFConverter Constructor
        
        /// <summary>
        /// Conatains methods for Conversion of Calendar Item To Pdf.
        /// </summary>
        public CalendarToPDFConverter()
        {
            // Any failure here is only logged, so the object can still be constructed with
            // objMethods or the property dictionary left null; a later conversion then fails
            // inside its own try block and returns false.
            try
            {
                // Configure Log4net
               log4net.Config.XmlConfigurator.Configure();

                // Subscribing before any conversion runs means the helper's drive-full and
                // file-renamed notifications reach this class's handlers, which relay them to
                // outside subscribers.
                objMethods = new Methods();
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                objMethods.onExportFileNameChanged += new Methods.ExportFileNameChanged(objMethods_onExportFileNameChanged);

                m_dictPropertyDetails = new Dictionary<string, Methods.PropertyDetails>();

                // The settings file is expected in an XML folder under the application path, named
                // by MessageClass.CalendarPropertiesXmlFileName; whatever dictionary the helper
                // returns replaces the empty one created on the previous line.
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(objMethods.getApplicationPath() + @"\XML\" + MessageClass.CalendarPropertiesXmlFileName);
            }
            catch (Exception Ex)
            {
                // The exception object is passed to the logger, so its message and stack reach the
                // log.
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->CalendarToPDFConverter :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Raised when the helper signals that the target drive is full; it has no arguments, so
        /// subscribers only learn that the condition happened.
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;
        /// <summary>
        /// Raised with the original and the changed file name whenever the output had to be saved
        /// under a different path than the one requested.
        /// </summary>
        public event ExportFileNameChanged onExportFileNameChanged;
        /// <summary>
        /// Set by each SaveCalendar call and passed to the helper's PDF-writing methods; it starts
        /// as true until the first call replaces it.
        /// </summary>
        public bool m_diskFullInfo = true;
        /// <summary>
        /// Relays the helper's rename notification unchanged; a fault inside a subscriber is caught
        /// and logged here, so it never reaches the helper that raised the event.
        /// </summary>
        private void objMethods_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_exportFileNameChangedInfo)
        {
            try
            {
                // The null check skips the call when nobody has subscribed, since invoking an
                // event with no handlers would throw.
                if (onExportFileNameChanged != null)
                    onExportFileNameChanged(p_exportFileNameChangedInfo);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->objMethods_onExportFileNameChanged :: " + Ex.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + Ex.StackTrace);
            }
        }

        /// <summary>
        /// Relays the helper's drive-full notification to this class's subscribers, logging any
        /// exception a subscriber throws.
        /// </summary>
        void objMethods_eDriveFullInfo()
        {
            try
            {
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->objMethods_eDriveFullInfo :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
        }

        #endregion

        /// <summary>
        /// Public entry point: returns true only when convertCalToPDF reports success;
        /// SavedFilePath receives the path that conversion produced, or stays null on early failure
        /// or exception.
        /// </summary>
        internal bool SaveCalendar(TORTEZA.Writer.CreateParams ObjParams, out string SavedFilePath, bool p_diskFullInfo)
        {
            bool status = false;
            // Stored in the field so that both conversion paths, including CreatePDF, see the
            // caller's setting without passing it through every call.
            m_diskFullInfo = p_diskFullInfo;
            SavedFilePath = null;

            try
            {
                status = convertCalToPDF(ObjParams, out SavedFilePath);
            }
            catch(Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->SaveCalendar :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            finally
            {
                // Clearing the parameter only drops this method's copy of the reference; the
                // caller's CreateParams object is unaffected.
                ObjParams = null;
            }
            return status;
        }

        /// <summary>
        /// Does the actual conversion in numbered steps and returns false when validation fails or
        /// any step throws. SavedFilePath is set by whichever conversion branch runs.
        /// </summary>
        private bool convertCalToPDF(TORTEZA.Writer.CreateParams ObjParams, out string SavedFilePath)
        {
            bool Status = false;
            string DestinationFullPath = null;
            SavedFilePath = null;

            try
            {
                //Step1: Validate The OutputParameters 
                bool blnValidateParameters = objMethods.ValidateParameters(ObjParams.DestinationFolderPath,
                    ObjParams.DestinationFileNameWithoutExtension,
                    ObjParams.objGenericMsgItem,
                    ObjParams.TempStorageFolderPath);

                // On invalid parameters the method returns false at once with SavedFilePath still
                // null; the finally block still runs.
                if (!blnValidateParameters)
                {
                    return Status;
                }

                //Step2	  :Removing Invalid chars
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);

                //Step3	  : Setting Destination FIle path withoutextension to convert long path to short path
                DestinationFullPath = ObjParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + @"\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension;

                //Step3	  : convert to short path
                bool blnShortPathReplaced = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, ref DestinationFullPath);

                // The mode chosen here selects which branch of the switch below runs.
                PDFManager.PDFMode PDFConvertMode = PDFManager.PDFMode.PDFWithHTML;

                switch (PDFConvertMode)
                {
                    
                    // HTML mode passes the whole parameter object and the prepared destination to
                    // the helper, which also sets SavedFilePath.
                    case PDFManager.PDFMode.PDFWithHTML:

                        // Step5  : Generate Pdf from Html string

                        Status = objMethods.ConvertGenericItemToPDF(
                                                                       ObjParams,
                                                                       out SavedFilePath, 
                                                                       m_diskFullInfo,
                                                                       DestinationFullPath);
                        break;
                        
                    // Table mode casts the generic item to AppointmentItem, so an item of another
                    // type would throw here and be caught as a failed conversion.
                    case PDFManager.PDFMode.PDFWithPageTable:
                        //Step4	  : Create PDF using PageTable method 
                        Status = CreatePDF(((TORTEZA.SysMessagingItems.AppointmentItem)ObjParams.objGenericMsgItem),
                                            DestinationFullPath,
                                            ObjParams.TempStorageFolderPath, out SavedFilePath);

                        // A failed first attempt gets one retry only when the destination counts
                        // as a long path and a short folder was supplied; otherwise Status stays
                        // false.
                        if (!Status)
                        {
                            if (objMethods.IsLongFilePath(DestinationFullPath))
                            {
                                if (!String.IsNullOrEmpty(ObjParams.ShortFolderPath))
                                {
                                    // The retry path is rebuilt from the original folder and file
                                    // name rather than from DestinationFullPath, then passed to
                                    // the three-argument overload, whose returned path is used for
                                    // the second CreatePDF call.
                                    DestinationFullPath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath,
                                        ObjParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + @"\" + ObjParams.DestinationFileNameWithoutExtension
                                        + MessageClass.FileExtension, true);

                                    Status = CreatePDF(((TORTEZA.SysMessagingItems.AppointmentItem)ObjParams.objGenericMsgItem),
                                        DestinationFullPath,
                                        ObjParams.TempStorageFolderPath, out SavedFilePath);
                                }
                            }
                        }

                        // Both operands are evaluated, but the event fires only when step 3
                        // shortened the path and the PDF was written, so subscribers learn the
                        // file's real location.
                        if (blnShortPathReplaced & Status)
                        {
                            TORTEZA.Writer.ExportFileInfo objExportFileInfo = new TORTEZA.Writer.ExportFileInfo();
                            // OriginalFileName is the requested path built the same way as in step
                            // 3, before any shortening.
                            objExportFileInfo.OriginalFileName = ObjParams.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + @"\" + ObjParams.DestinationFileNameWithoutExtension
                                + MessageClass.FileExtension;

                            objExportFileInfo.ChangedFileName = DestinationFullPath;

                            if (onExportFileNameChanged != null)
                            {
                                onExportFileNameChanged(objExportFileInfo);
                            }
                        }

                        // Overwrites the path CreatePDF reported with the final destination path,
                        // which may be the shortened or retried one.
                        SavedFilePath = DestinationFullPath;
                        break;
                }
                
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->convertCalToPDF :: ", Ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + Ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
                DestinationFullPath = null;
            }
            return Status;
        }

        /// <summary>
        /// Generate Html string  of Message Item Properties
        /// </summary>
        /// <param name="objAppointItem">AppointmentItem</param>
        /// <returns>Html string with property names and values</returns>
        private string GetPropertiesInHtmlFormat(TORTEZA.SysMessagingItems.AppointmentItem objAppointItem)
        {
            // The builder starts with a centered heading from the subject and opens a bordered
            // table that the per-property calls append rows to.
            StringBuilder strMessageProperties = new StringBuilder();
            StringReader reader = null;
            StringWriter sw = null;
            try
            {
                strMessageProperties.Append("<h1 align=center>" + objAppointItem.Subject + "</h1>");
                strMessageProperties.Append("<table border=1 align=center>");

                // With no settings loaded, the result is just the heading and an empty table.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> pair in m_dictPropertyDetails)
                    {
                        if (pair.Value.ShowInPDF)
                        {
                            GeneratePropertyNameAndValueInHtmlFormat(objAppointItem,
                                pair.Value,
                                ref strMessageProperties);
                        }
                    }
                }
                
                strMessageProperties.Append("</table>");

                // Re-reads the assembled markup line by line and writes each line followed by
                // "<br>". Example: markup with no line breaks is one line, so the output is that
                // markup plus a single "<br>"; two lines give two "<br>" tags.
                reader = new StringReader(strMessageProperties.ToString());
                sw = new StringWriter();
                while (reader.Peek() > -1)
                {
                    string lineText = reader.ReadLine();

                    sw.Write(lineText + "<br>");
                }
                // The string is produced before the finally block runs, so closing and clearing
                // the reader and writer does not affect the returned value.
                return sw.GetStringBuilder().ToString();
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->GetPropertiesInHtmlFormat :: ", Ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
            finally 
            {
                strMessageProperties = null;
                objAppointItem = null;
                if (reader != null)
                { 
                    reader.Close();
                    reader = null;
                }
                if (sw != null)
                {
                    sw.Close();
                    sw = null;
                }
            }
            // Reached only after an exception, so callers get null instead of partial markup.
            return null;
        }
        
        /// <summary>
        /// Create Pdf using PageTable
        /// </summary>
        /// <param name="objAppointItem">CalendarItem to be converted</param>
        /// <param name="DestinationFilePath">Output Destination Path</param>
        /// <param name="TempStoragePath">Temporary storage Path of attachments and InlineAttachments</param>
        /// <returns>Status of successful conversion</returns>
        private bool CreatePDF(TORTEZA.SysMessagingItems.AppointmentItem objAppointItem,
            string DestinationFilePath,
            string TempStoragePath,
            out string SavedFilePath)
        {
            bool ConversionStatus = false;
            SavedFilePath = null;

            //Create Table to Hold Property Name and Values
            PdfPTable pdfTable = null;

            try
            {
                // Two columns hold the display name and the value of each shown property.
                pdfTable = new PdfPTable(2);

                //Fill the table with the properties found from xml
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, PropertyDetails> pair in m_dictPropertyDetails)
                    {
                        if (pair.Value.ShowInPDF)
                        {
                            AddPropertyNameAndValueToPdfPTable(objAppointItem, pair.Value, ref pdfTable);
                        }
                    }
                }
                
                // The helper writes the table plus the appointment's attachments, using the
                // temporary folder for extracted files, and honours the disk-full flag stored by
                // SaveCalendar.
                ConversionStatus = objMethods.CreatePdfFile(DestinationFilePath, pdfTable, objAppointItem.Attachments, TempStoragePath, out SavedFilePath, m_diskFullInfo);  
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->CreatePDF :: ", Ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
            finally
            {
                objAppointItem = null;
                DestinationFilePath = null;
                pdfTable = null;
                TempStoragePath = null;
            }
            return ConversionStatus;
        }

        /// <summary>
        /// Add Property name and values to pdftable
        /// </summary>
        /// <param name="objAppointmentItem">CalendarItem </param>
        /// <param name="objPropDetails">object of PropertyDetails</param>
        /// <param name="objPdfPTable">PdfPTable to fill names and values</param>
        private void AddPropertyNameAndValueToPdfPTable(TORTEZA.SysMessagingItems.AppointmentItem objAppointmentItem,
            PropertyDetails objPropDetails,
            ref PdfPTable objPdfPTable)
        {
            // strPropertyValue and IsCustomProperty work as a pair: cases that set the flag to
            // true leave a string that is appended as a plain name/value row after the switch,
            // while cases that set it to false add their own content or add nothing.
            string strPropertyValue = null;
            bool IsCustomProperty = false;

            object objRetunObj = null;

            try
            {
                // Names are compared in lower case, so the XML may use any casing; names not
                // listed fall through to the generic field lookup.
                switch (objPropDetails.Name.ToLower())
                {   
                    // The HTML body goes through the helper's HTML append method rather than being
                    // added as plain text.
                    case "htmlbody":
                        IsCustomProperty = false;
                        objMethods.AppendHtmlValue(ref objPdfPTable, objPropDetails.DisplayName, objAppointmentItem.HTMLBody);
                        break;
                    case "rtfscript":
                        IsCustomProperty = true;
                        strPropertyValue = objAppointmentItem.RTFBody;
                        break;
                    // The RTF body is first converted to HTML; only when that yields null or empty
                    // text does it fall back to plain text extracted from the RTF, added as an
                    // ordinary row.
                    case "rtfbody":
                        strPropertyValue = objMethods.ConvertRtfToHtml(objAppointmentItem.RTFBody);
                        if (!String.IsNullOrEmpty(strPropertyValue))
                        {
                            IsCustomProperty = false;
                            objMethods.AppendHtmlValue(ref objPdfPTable, objPropDetails.DisplayName, strPropertyValue);
                        }
                        else
                        {
                            IsCustomProperty = true;
                            strPropertyValue = objMethods.GetPlainTextFromRtfScript(objAppointmentItem.RTFBody);
                        }
                        break;
                    case "appoinmenttype":
                        strPropertyValue = objMethods.GetAppointmentString(objAppointmentItem.AppoinmentType);
                        IsCustomProperty = true;
                        break;
                    case "busystatus":
                        strPropertyValue = objMethods.GetBusyString(objAppointmentItem.BusyStatus);
                        IsCustomProperty = false;
                        break;
                    case "attachments":
                        strPropertyValue = objMethods.GetAttachmentNames(objAppointmentItem.Attachments);
                        IsCustomProperty = true;
                        break;
                    case "importance":
                        strPropertyValue = objMethods.GetImportanceString(objAppointmentItem.Importance);
                        IsCustomProperty = true;
                        break;
                    case "ipmclass":
                        strPropertyValue = objMethods.GetIPMClassString(objAppointmentItem.IPMClass);
                        IsCustomProperty = true;
                        break;
                    case "recurrencetype":
                        strPropertyValue = GetRecurrenceTypeString(objAppointmentItem.RecurrenceType);
                        break;
                    // Recurrence details are added by the helper, which also receives the whole
                    // settings dictionary and the table, so it can add its own rows.
                    case "recurrenceobject":
                        IsCustomProperty = false;
                        objMethods.AppendRecurrenceProperties(objAppointmentItem.RecurrenceObject, m_dictPropertyDetails, ref objPdfPTable);
                        break;
                    // Any other name is looked up on the appointment by the helper; a null result
                    // adds no row at all, so empty fields do not appear in the PDF.
                    default:
                        IsCustomProperty = false;
                        objRetunObj = objMethods.GetFieldValue(objAppointmentItem, objPropDetails.Name);
                        if (objRetunObj != null)
                        {
                            objMethods.AppendPropertyNameAndValue(ref objPdfPTable, objPropDetails.DisplayName, objRetunObj);
                        }
                        break;
                }

                if (IsCustomProperty)
                {
                    objMethods.AppendPropertyNameAndValue(ref objPdfPTable, objPropDetails.DisplayName, strPropertyValue);
                }

            }
            catch (Exception Ex)
            {
                // A failing property is logged and skipped, so the other properties still reach
                // the table.
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->AddPropertyNameAndValueToPdfPTable :: ", Ex);
            }
            finally
            {
                objAppointmentItem = null;
                objPropDetails = null;
                objRetunObj = null;
                strPropertyValue = null;
            }
        }

        /// <summary>
        /// Generate Html String of Property Name and Values
        /// </summary>
        /// <param name="objAppointmentItem">CalendarItem</param>
        /// <param name="objPropDetails">Object of PropertyDetails class</param>
        /// <param name="sb">HTML string to be generated</param>
        private void GeneratePropertyNameAndValueInHtmlFormat(TORTEZA.SysMessagingItems.AppointmentItem objAppointmentItem,
            PropertyDetails objPropDetails,
            ref StringBuilder sb)
        {
            // Mirrors the table builder but appends to the HTML builder; RTF here is always
            // reduced to plain text, and there is no separate HTML body case.
            string strPropertyValue = null;
            bool IsCustomProperty = false;

            object objRetunObj = null;

            try
            {
                switch (objPropDetails.Name.ToLower())
                {
                    case "rtfscript":
                        IsCustomProperty = true;
                        strPropertyValue = objAppointmentItem.RTFBody;
                        break;
                    case "rtfbody":
                        IsCustomProperty = true;
                        strPropertyValue = objMethods.GetPlainTextFromRtfScript(objAppointmentItem.RTFBody);
                        break;
                    case "appoinmenttype":
                        strPropertyValue = objMethods.GetAppointmentString(objAppointmentItem.AppoinmentType);
                        IsCustomProperty = true;
                        break;
                    case "busystatus":
                        strPropertyValue = objMethods.GetBusyString(objAppointmentItem.BusyStatus);
                        IsCustomProperty = false;
                        break;
                    case "attachments":
                        strPropertyValue = objMethods.GetAttachmentNames(objAppointmentItem.Attachments);
                        IsCustomProperty = true;
                        break;
                    case "importance":
                        strPropertyValue = objMethods.GetImportanceString(objAppointmentItem.Importance);
                        IsCustomProperty = true;
                        break;
                    case "ipmclass":
                        strPropertyValue = objMethods.GetIPMClassString(objAppointmentItem.IPMClass);
                        IsCustomProperty = true;
                        break;
                    case "recurrencetype":
                        strPropertyValue = GetRecurrenceTypeString(objAppointmentItem.RecurrenceType);
                        break;
                    case "recurrenceobject":
                        IsCustomProperty = false;
                        // This overload takes the builder before the dictionary, unlike the table
                        // version.
                        objMethods.AppendRecurrenceProperties(objAppointmentItem.RecurrenceObject, ref sb, m_dictPropertyDetails);
                        break;
                    default:
                        IsCustomProperty = false;
                        objRetunObj = objMethods.GetFieldValue(objAppointmentItem, objPropDetails.Name);
                        // As with the table path, a null value produces no row.
                        if (objRetunObj != null)
                        {
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, objRetunObj, ref sb);
                        }
                        break;
                }

                if (IsCustomProperty)
                {
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, strPropertyValue, ref sb);
                }
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->GeneratePropertyNameAndValueInHtmlFormat :: ", Ex);
            }
            finally
            {
                objAppointmentItem = null;
                objPropDetails = null;
                strPropertyValue = null;
            }

        }

        /// <summary>
        /// Maps a recurrence code to its label by switching on the number's text. Example: 2
        /// becomes "2" and then "Monthly"; any code outside 0 to 4 falls out of the switch and
        /// yields null.
        /// </summary>
        private string GetRecurrenceTypeString(int RecurrenceType)
        {
            try
            {
                switch (RecurrenceType.ToString())
                {
                    case "0": return "Daily";
                    case "1": return "Weekly";
                    case "2": return "Monthly";
                    case "3": return "Yearly";
                    case "4": return "Custom";
                }
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("CalendarToPDFConverter->GetRecurrenceTypeString :: ", Ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Signature of the drive-full notification, used by eDriveFullInfo and the helper's
        /// matching event.
        /// </summary>
        public delegate void ExportDriveFullInfo();

        /// <summary>
        /// Signature of the rename notification; the ExportFileInfo argument carries the original
        /// and the changed file names.
        /// </summary>
        public delegate void ExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_exportFileNameChangedInfo);

    }
}
