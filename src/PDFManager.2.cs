/*
 * Turns a task item into a PDF file. SaveTask records the caller's disk-full flag and hands off to
 * convertTaskToPDF, which validates the parameters, builds the destination path and chooses a
 * conversion route from a locally set PDF mode. In HTML mode the whole job goes to the shared
 * Methods helper. In page-table mode, CreatePDF fills a two-column name/value table from the
 * property list loaded in the constructor, one row per property marked ShowInPDF, and lets Methods
 * write the file. Drive-full and file-name-changed events from the Methods instance are passed on
 * to this class's own subscribers.
 */
#region Using Directives
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using TORTEZA.SysMessagingItems;
using iTextSharp;
using iTextSharp.text;
using iTextSharp.text.pdf;
#endregion

namespace PDFWriter
{
    /// <summary>
    /// Class is used to convert Task item into Pdf
    /// </summary>
    class TaskToPDFConverter
    {
        #region Delegates

        // Delegate for drive info(used for archiver)
        public delegate void ExportDriveFullInfo();
        // Create PDFWriter events
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// Raised whenever the helper reports a changed export file name; the ExportFileInfo it
        /// receives is passed on unchanged.
        /// </summary>
        public delegate void ExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo);
        public event ExportFileNameChanged onExportFileNameChanged;

        #endregion

        #region Local Variables And Property

        /// <summary>
        /// Passed to every file-writing call on the helper. It starts as true and is overwritten on
        /// each SaveTask call, so it keeps the value of the most recent call.
        /// </summary>
        public bool m_diskFullInfo = true;
        /// <summary>
        /// Shared helper that does the real path, validation and PDF work. It stays null if the
        /// constructor fails before creating it; later calls then throw, and the surrounding catch
        /// blocks log the error and return false.
        /// </summary>
        private Methods objMethods = null;
        /// <summary>
        /// Maps property keys to their display settings, loaded once from the task properties XML
        /// file. Its enumeration order decides the order of rows in the table.
        /// </summary>
        private Dictionary<string, Methods.PropertyDetails> m_dictPropertyDetails = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public TaskToPDFConverter()
        {
            try
            {
                // Loads the log4net settings from the application configuration before anything is
                // logged. This runs again each time an instance is constructed.
                log4net.Config.XmlConfigurator.Configure();
                // Subscribing right after creation means events raised by any later helper call
                // reach this class's handlers.
                objMethods = new Methods();
                //Export drive info event
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                //Export filename has changed
                objMethods.onExportFileNameChanged += new Methods.ExportFileNameChanged(objMethods_onExportFileNameChanged);
                // The empty dictionary is a fallback: if reading the XML throws, the field keeps
                // this empty instance instead of null, so CreatePDF adds no property rows.
                m_dictPropertyDetails = new Dictionary<string, Methods.PropertyDetails>();
                // The file is looked for in an XML subfolder of the application path, giving a
                // path of the form "<appPath>\XML\<TaskPropertiesXmlFileName>".
                m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(objMethods.getApplicationPath() + "\\XML\\" + MessageClass.TaskPropertiesXmlFileName);
            }
            catch (Exception ex)
            {
                // Construction never throws; any failure is only logged, which can leave
                // objMethods or the property list unset as described above.
                MessageClass.ObjLogger.Error("TaskToPDFConverter->TaskToPDFConverter :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used to give event when drive is full
        /// </summary>
        private void objMethods_eDriveFullInfo()
        {
            try
            {
                // With no subscribers the event is null, so the check prevents an exception. An
                // exception thrown by a subscriber is caught and logged here rather than passed
                // back to the helper.
                if (eDriveFullInfo != null)
                    eDriveFullInfo.Invoke();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToPDFConverter->objMethods_eDriveFullInfo :: " + ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Export filesname information
        /// </summary>
        /// <param name="p_exportFileNameChangedInfo"></param>
        private void objMethods_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_exportFileNameChangedInfo)
        {
            // Unlike the drive-full handler, this has no try/catch, so an exception from a
            // subscriber goes back into the helper call that raised the event.
            if (onExportFileNameChanged != null)
                onExportFileNameChanged.Invoke(p_exportFileNameChangedInfo);
        }

        #region CreatePDF

        /// <summary>
        /// Used to convert task item into 2 column pdf table format
        /// </summary>
        /// <param name="objTaskItem">TaskItem object</param>
        /// <param name="DestinationFilePath">created pdf file path</param>
        /// <param name="TempStoragePath">temporary location to store pdf</param>
        /// <param name="SavedFilePath">output pdf file path</param>
        /// <returns>bool</returns>
        private bool CreatePDF(TaskItem objTaskItem, string DestinationFilePath, string TempStoragePath, out string SavedFilePath)
        {
            // Stays false if building the table or writing the file throws; SavedFilePath stays
            // null unless the helper sets it.
            bool result = false;
            Document doc = null;
            PdfPTable table = null;
            SavedFilePath = null;

            try
            {
                // specify pdf table
                table = new PdfPTable(2);
                // A missing or empty property list still lets the file be written, with an empty
                // table and only what the helper adds itself, such as attachments.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> propDetails in m_dictPropertyDetails)
                    {
                        // Only properties flagged ShowInPDF become rows. The dictionary key is
                        // ignored; matching is done on the PropertyDetails Name.
                        if (propDetails.Value.ShowInPDF)
                        {
                            // add task property in pdf
                            AddPropertyNameAndValueToPdfPTable(objTaskItem, propDetails.Value, ref table);
                        }
                    }
                }
                // use objMethods to preform further looking task while converting into pdf
                result = objMethods.CreatePdfFile(DestinationFilePath, table, ((GenericMessageItem)objTaskItem).Attachments, TempStoragePath, out SavedFilePath, m_diskFullInfo);
            }
            catch (Exception ex)
            {
                // Any failure, whether in a row or in writing the file, ends here and the method
                // returns false.
                MessageClass.ObjLogger.Error("TaskToPDFConverter->CreatePDF :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                // These assignments clear only the local copies; the caller's objects and strings
                // are not affected.
                objTaskItem = null;
                DestinationFilePath = null;
                doc = null;
                table = null;
                TempStoragePath = null;
            }
            return result;
        }

        /// <summary>
        /// Used to add TaskProperty Name & Value into specified pdf table
        /// </summary>
        /// <param name="objTaskItem">TaskItem object</param>
        /// <param name="objPropDetails">PropertyDetails object</param>
        /// <param name="objPdfPTable">PdfPTable object</param>
        private void AddPropertyNameAndValueToPdfPTable(TaskItem objTaskItem, Methods.PropertyDetails objPropDetails, ref PdfPTable objPdfPTable)
        {
            // Holds the text for the common one-row case. It is used only when
            // isNewPropSetRequired ends up true.
            string strValue = null;
            // Decides whether one plain name/value row is appended after the switch. Cases that
            // add their own rows, or none, leave it false so nothing is added twice.
            bool isNewPropSetRequired = false;
            object objValue = null;
            try
            {
                // The configured name is lower-cased, so "ActualWork" and "actualwork" in the XML
                // both match the first case. Names matched by no case fall through to a generic
                // lookup.
                switch (objPropDetails.Name.ToLower())
                {
                    case "actualwork":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.ActualWork.ToString();
                        break;
                    case "bodyformat":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.BodyFormat.ToString();
                        break;
                    case "delegationstate":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.DelegationState.ToString();
                        break;
                    case "flagicon":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.FlagIcon.ToString();
                        break;
                    case "flags":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Flags.ToString();
                        break;
                    case "flagstatus":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.FlagStatus.ToString();
                        break;
                    // Recurrence details can span several rows, so the helper appends them
                    // directly, using the same property list to pick labels.
                    case "objectrecurrence":
                        isNewPropSetRequired = false;
                        objMethods.AppendRecurrenceProperties(objTaskItem.ObjectRecurrence, m_dictPropertyDetails, ref objPdfPTable);
                        break;
                    case "ownership":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Ownership.ToString();
                        break;
                    case "priority":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Priority.ToString();
                        break;
                    case "sensitivity":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Sensitivity.ToString();
                        break;
                    case "taskhistory":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.TaskHistory.ToString();
                        break;
                    case "taskmode":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.TaskMode.ToString();
                        break;
                    case "taskstate":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.TaskState.ToString();
                        break;
                    // Attachment names are collected by the helper into a single string that fills
                    // one row.
                    case "attachments":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetAttachmentNames(((GenericMessageItem)objTaskItem).Attachments);
                        break;
                    case "importance":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetImportanceString(objTaskItem.Importance);
                        break;
                    case "ipmclass":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetIPMClassString(((GenericMessageItem)objTaskItem).IPMClass);
                        break;
                    // Custom properties come from a hash on the base message item and are each
                    // appended as rows by the helper, so no single row is added here.
                    case "m_objcustompropertieshash":
                        isNewPropSetRequired = false;
                        objMethods.AppendCustomProperties(((GenericMessageItem)objTaskItem).m_objCustomPropertiesHash, ref objPdfPTable);
                        break;
                    // RTF is first converted to HTML. If the conversion yields null or empty, the
                    // body is shown as a plain-text row instead; otherwise an HTML value block is
                    // appended under the display name.
                    case "rtfbody":
                        strValue = objMethods.ConvertRtfToHtml(objTaskItem.RTFBody);
                        if (string.IsNullOrEmpty(strValue))
                        {
                            isNewPropSetRequired = true;
                            strValue = objMethods.GetPlainTextFromRtfScript(objTaskItem.RTFBody);
                        }
                        else
                        {
                            isNewPropSetRequired = false;
                            objMethods.AppendHtmlValue(ref objPdfPTable, objPropDetails.DisplayName, strValue);
                        }
                        break;
                    // This row shows the raw RTF text itself, not a rendering of it.
                    case "rtfscript":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.RTFBody;
                        break;
                    // Before rendering, zero-size font declarations are replaced with 14px so the
                    // text has a visible size. This changes the task item's own HTMLBody, so the
                    // caller sees the changed body afterwards.
                    case "htmlbody":
                        isNewPropSetRequired = false;
                        if (!string.IsNullOrEmpty(objTaskItem.HTMLBody))
                            objTaskItem.HTMLBody = objTaskItem.HTMLBody.Replace("font-size: 0px;", "font-size: 14px;");
                        objMethods.AppendHtmlValue(ref objPdfPTable, objPropDetails.DisplayName, objTaskItem.HTMLBody);
                        break;
                    // Other names are looked up on the task by the helper. A null result adds no
                    // row, so unset properties are left out of the table.
                    default:
                        isNewPropSetRequired = false;
                        objValue = objMethods.GetFieldValue(objTaskItem, objPropDetails.Name);
                        if (objValue != null)
                        {
                            objMethods.AppendPropertyNameAndValue(ref objPdfPTable, objPropDetails.DisplayName, objValue);
                        }
                        break;
                }
                // Runs for every case that set the flag. strValue can be null here, for example
                // when the plain-text fallback or a helper returns null.
                if (isNewPropSetRequired)
                {
                    objMethods.AppendPropertyNameAndValue(ref objPdfPTable, objPropDetails.DisplayName, strValue);
                }
            }
            catch (Exception ex)
            {
                // An error on one property is logged and swallowed, so CreatePDF's loop goes on
                // with the next property and the table just lacks that row.
                MessageClass.ObjLogger.Error("TaskToPDFConverter->AddPropertyNameAndValueToPdfPTable :: ", ex);
            }
            finally
            {
                objTaskItem = null;
                objPropDetails = null;
                objValue = null;
                strValue = null;
            }
        }

        #endregion

        #region SaveTask

        /// <summary>
        /// Save Task
        /// </summary>
        /// <param name="ObjParams">CreateParams object</param>
        /// <param name="SavedFilePath">Output file's path</param>
        /// <returns>bool</returns>
        internal bool SaveTask(TORTEZA.Writer.CreateParams ObjParams, out string SavedFilePath, bool p_diskFullInfo)
        {
            // Stored before converting because the conversion methods read the field rather than a
            // parameter.
            m_diskFullInfo = p_diskFullInfo;
            bool result = false;
            SavedFilePath = null;
            try
            {
                // convertTaskToPDF has its own catch, so this catch is a second layer; either way
                // the method returns false and SavedFilePath stays null.
                result = convertTaskToPDF(ObjParams, out SavedFilePath);
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToPDFConverter->SaveTask :: ", ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
            }

            return result;
        }

        /// <summary>
        /// Convert Task Structure to pdf file
        /// </summary>
        /// <param name="ObjParams">CreateParams object</param>
        /// <param name="SavedFilePath">Output File Path</param>
        /// <returns>bool</returns>
        private bool convertTaskToPDF(TORTEZA.Writer.CreateParams ObjParams, out string SavedFilePath)
        {
            // Returned unchanged (false) when validation fails, so an invalid request gives false
            // without writing anything.
            bool result = false;
            string origDestFilePath = null;
            // Always passed as false to GetValidPathName below.
            bool isShortfilePathCreationByExportedFile = false;
            string strDestinationFilePathCopy = null;
            bool b_outputFile = false;

            bool objTempDestinationpath = false;

            string strDestinationFilePath = null;

            SavedFilePath = null;

            try
            {

                // Folder, file name, message item and temp folder are all checked by the helper
                // before any path is built.
                bool isValid = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem, ObjParams.TempStorageFolderPath);
                if (!isValid)
                    return result;

                // The full path is built from the folder with trailing backslashes trimmed, so a
                // folder of "C:\Out\" and a name of "Task1" give "C:\Out\Task1" plus
                // FileExtension. The helper may adjust the path using ShortFolderPath and reports
                // through objTempDestinationpath.
                strDestinationFilePath = objMethods.GetValidPathName(ObjParams.DestinationFolderPath, ObjParams.DestinationFolderPath.TrimEnd('\\') +
                    "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension, ObjParams.ShortFolderPath, isShortfilePathCreationByExportedFile, false, out objTempDestinationpath);

                // Runs after the path above is built, so strDestinationFilePath uses the name as
                // supplied. The cleaned name is written back into ObjParams, where the retry path
                // below and ConvertGenericItemToPDF can read it.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);

                // The route is chosen by this local value, not by a parameter.
                PDFManager.PDFMode ePDFMode = PDFManager.PDFMode.PDFWithHTML;

                switch (ePDFMode)
                {
                    case PDFManager.PDFMode.PDFWithHTML:
                        // ObjParams, the disk flag and the computed path all go to the helper,
                        // which produces the file and reports its location through SavedFilePath.
                        result = objMethods.ConvertGenericItemToPDF(ObjParams, out SavedFilePath, m_diskFullInfo, strDestinationFilePath);
                        break;
                    case PDFManager.PDFMode.PDFWithPageTable:
                        // The generic item is cast to TaskItem; an item of another type throws,
                        // and the outer catch logs it.
                        result = CreatePDF((TaskItem)ObjParams.objGenericMsgItem, strDestinationFilePath, ObjParams.TempStorageFolderPath, out SavedFilePath);
                        // A retry is made only when the first attempt failed and the helper counts
                        // the path as long. Failures on short paths are returned as they are.
                        if (!result && objMethods.IsLongFilePath(strDestinationFilePath))
                        {
                            if (!string.IsNullOrEmpty(ObjParams.ShortFolderPath))
                            {
                                // Rebuilds the target from the cleaned file name and lets the
                                // helper move it under ShortFolderPath, then tries once more.
                                // Nothing retries after this second attempt.
                                strDestinationFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath,
                                    ObjParams.DestinationFolderPath.TrimEnd('\\') + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension, true);
                                result = CreatePDF((TaskItem)ObjParams.objGenericMsgItem, strDestinationFilePath, ObjParams.TempStorageFolderPath, out SavedFilePath);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from validation, path building or conversion end here with result
                // unchanged, false unless a conversion had already succeeded.
                MessageClass.ObjLogger.Error("TaskToPDFConverter->convertTaskToPDF :: ", ex);
                MessageClass.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
                origDestFilePath = null;
                strDestinationFilePathCopy = null;
                strDestinationFilePath = null;
            }
            return result;
        }

        /// <summary>
        /// Returns HTML string of Task properties
        /// </summary>
        /// <param name="objTaskItem">Task Object</param>
        /// <returns>string</returns>
        private string GetPropertiesInHtmlFormat(TaskItem objTaskItem)
        {
            StringBuilder sb = new StringBuilder();
            StringReader strReader = null;
            StringWriter strWriter = null;
            try
            {
                // The subject goes into the heading as it is, with no encoding.
                sb.Append("<h1 align=center>" + objTaskItem.Subject + "</h1>");
                sb.Append("<table border=1 align=center>");
                // Same filtering as CreatePDF, but each property is written as HTML by the
                // companion method below rather than as a table cell.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> propDetails in m_dictPropertyDetails)
                    {
                        if (propDetails.Value.ShowInPDF)
                        {
                            // add task property in pdf
                            GeneratePropertyNameAndValueInHtmlFormat(objTaskItem, propDetails.Value, ref sb);
                        }
                    }
                }
                sb.Append("</table>");
                strReader = new StringReader(sb.ToString());
                strWriter = new StringWriter();
                // Each line of the built HTML is copied with "<br>" added after it, so embedded
                // line breaks become visible breaks. For example "a\nb" becomes "a<br>b<br>", and
                // single-line content still gets one trailing "<br>".
                while (strReader.Peek() > -1)
                {
                    string strLine = strReader.ReadLine();
                    strWriter.Write(strLine + "<br>");
                }
                // The return inside try still runs the finally block, which closes both readers
                // before the string is handed back.
                return strWriter.GetStringBuilder().ToString();
            }
            catch (Exception ex)
            {
                MessageClass.ObjLogger.Error("TaskToPDFConverter->GetPropertiesInHtmlFormat :: ", ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                sb = null;
                objTaskItem = null;
                if (strReader != null)
                {
                    strReader.Close();
                    strReader = null;
                }
                if (strWriter != null)
                {
                    strWriter.Close();
                    strWriter = null;
                }
            }
            // Reached only after an exception has been logged, so callers get null on failure
            // rather than partial HTML.
            return null;
        }

        /// <summary>
        /// Used to generate HTML string of Task properties
        /// </summary>
        /// <param name="objTaskItem">TaskItem object</param>
        /// <param name="objPropDetails">PropertyDetails object</param>
        /// <param name="sb">StringBuilder object</param>
        private void GeneratePropertyNameAndValueInHtmlFormat(TaskItem objTaskItem, Methods.PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string strValue = null;
            bool isNewPropSetRequired = false;
            object objValue = null;
            try
            {
                // Same case names as the PDF-table version. Here rtfbody always becomes plain
                // text, and htmlbody has no case, so it goes to the default lookup.
                switch (objPropDetails.Name.ToLower())
                {
                    case "actualwork":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.ActualWork.ToString();
                        break;
                    case "bodyformat":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.BodyFormat.ToString();
                        break;
                    case "delegationstate":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.DelegationState.ToString();
                        break;
                    case "flagicon":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.FlagIcon.ToString();
                        break;
                    case "flags":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Flags.ToString();
                        break;
                    case "flagstatus":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.FlagStatus.ToString();
                        break;
                    case "objectrecurrence":
                        isNewPropSetRequired = false;
                        // This overload writes recurrence details into the HTML builder instead of
                        // a PDF table.
                        objMethods.AppendRecurrenceProperties(objTaskItem.ObjectRecurrence, ref sb, m_dictPropertyDetails);
                        break;
                    case "ownership":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Ownership.ToString();
                        break;
                    case "priority":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Priority.ToString();
                        break;
                    case "sensitivity":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.Sensitivity.ToString();
                        break;
                    case "taskhistory":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.TaskHistory.ToString();
                        break;
                    case "taskmode":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.TaskMode.ToString();
                        break;
                    case "taskstate":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.TaskState.ToString();
                        break;
                    case "attachments":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetAttachmentNames(((GenericMessageItem)objTaskItem).Attachments);
                        break;
                    case "importance":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetImportanceString(objTaskItem.Importance);
                        break;
                    case "ipmclass":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetIPMClassString(((GenericMessageItem)objTaskItem).IPMClass);
                        break;
                    case "m_objcustompropertieshash":
                        isNewPropSetRequired = false;
                        // Custom properties go straight into the string builder as rows by the
                        // helper.
                        objMethods.AppendCustomProperties(((GenericMessageItem)objTaskItem).m_objCustomPropertiesHash, ref sb);
                        break;
                    case "rtfbody":
                        isNewPropSetRequired = true;
                        strValue = objMethods.GetPlainTextFromRtfScript(objTaskItem.RTFBody);
                        break;
                    case "rtfscript":
                        isNewPropSetRequired = true;
                        strValue = objTaskItem.RTFBody;
                        break;
                    // The value is turned into a string with Convert.ToString before being
                    // appended; a null value adds no row.
                    default:
                        isNewPropSetRequired = false;
                        objValue = objMethods.GetFieldValue(objTaskItem, objPropDetails.Name);
                        if (objValue != null)
                        {
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, Convert.ToString(objValue), ref sb);
                        }
                        break;
                }
                // strValue may be null for cases whose source value or helper result was null; the
                // helper receives it as is.
                if (isNewPropSetRequired)
                {
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, strValue, ref sb);
                }
            }
            catch (Exception ex)
            {
                // As in the table version, a failing property is logged and skipped, and the
                // caller's loop goes on.
                MessageClass.ObjLogger.Error("TaskToPDFConverter->GeneratePropertyNameAndValueInHtmlFormat :: ", ex);
            }
            finally
            {
                objTaskItem = null;
                objPropDetails = null;
            }
        }

        #endregion

        #endregion
    }

    #region ThreadParam Class
    /// <summary>
    /// Groups a source and a final PDF path, the create parameters, an open file stream, an
    /// attachment name and a ManualResetEvent, so they can be passed around as one object.
    /// </summary>
    internal class ThreadParam
    {
        public string strPDFPath;
        public string strFinalPDFPath;
        public TORTEZA.Writer.CreateParams p_objParam;
        public FileStream f_objStram;
        public string AttachName;
        /// <summary>
        /// A ManualResetEvent stays signalled once set until it is reset, so every waiter is
        /// released, not just one.
        /// </summary>
        public System.Threading.ManualResetEvent Event;
    }
    #endregion

    #region PDFLayout
    /// <summary>
    /// Class helps to set layout for pdf
    /// </summary>
    public class PDFLayout
    {
        //Bottom right corner x position
        //If you need to implement header in the pdf,change this value otherwise not required
        public static int BottomRightX = 0;
        //Height of the bottom 
        public static int BottomHeight;
    }
    #endregion
}
