using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using iTextSharp.text.pdf;
using iTextSharp.text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using log4net;
using log4net.Config;

namespace PDFWriter
{
    /// <summary>
    /// This class contains methods used for converting Contact item to PDF.
    /// </summary>
    internal class ContactToPdfConverter
    {
        #region Public methods

        public ContactToPdfConverter()
        {
            try
            {
                // If configuration or the property file load throws, the exception is only logged
                // and the object still exists; objMethods or m_dictPropertyDetails may then be
                // null, and later calls fail inside their own try blocks and return false.
                XmlConfigurator.Configure();
                objMethods = new Methods();
                // Drive-full notices raised by the helper are forwarded to this class's own
                // eDriveFullInfo, so callers subscribe here and never see the helper.
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                //Read property details from XML file only once.
                m_dictPropertyDetails = m_dictPropertyDetails = objMethods.GetPropertyDetailsFromXMLFile(objMethods.getApplicationPath() + "\\XML\\" + MessageClass.ContactPropertiesXmlFileName);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->ContactToPdfConverter :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
        }

        #endregion Public methods


        #region Internal methods

        /// <summary>
        /// This function saves the specified Contact item to Pdf file in DestinationFolderPath with the specified DestinationFileName.
        /// </summary>
        /// <param name="ObjParams">Object containing all the required parameters required for saving the Contact item.</param>
        /// <param name="SavedFilePath">Out param containing the PDF file path.</param>
        /// <param name="p_diskFullInfo">If true, the excess space is taken into consideration while checking if the disk is full. If false, the actual required space is taken into consideration while checking if the disk is full.</param>
        /// <returns>True if the Contact item has been saved successfully or false otherwise.</returns>
        internal bool SaveContact(CreateParams ObjParams, out string SavedFilePath, bool p_diskFullInfo)
        {
            bool IsSaved = false;
            // Stored in a field rather than passed down because CreatePDF and the HTML conversion
            // read it from there; each call overwrites the value left by the one before.
            m_diskFullInfo = p_diskFullInfo;
            SavedFilePath = null;

            try
            {
                // All exceptions are logged and turned into a false return, so callers must check
                // the result; SavedFilePath stays null unless the conversion set it.
                IsSaved = convertContactToPDF(ObjParams, out SavedFilePath);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->SaveContact :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
            }
            
            return IsSaved;
        }

        #endregion Internal methods


        #region Private methods

        /// <summary>
        /// This function converts Contact item to PDF.
        /// </summary>
        private bool convertContactToPDF(CreateParams ObjParams, out string SavedFilePath)
        {
            bool IsSaved = false;
            string ShortFilePath = null;
            SavedFilePath = null;

            try
            {
                // Invalid parameters return false without logging here and before any file name or
                // path is touched.
                bool blnIsParamsValid = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ObjParams.DestinationFileNameWithoutExtension, ObjParams.objGenericMsgItem, ObjParams.TempStorageFolderPath);
                if(!blnIsParamsValid)
                {
                    return IsSaved;
                }

                ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
                // The file name is cleaned before the full path is built, so the length check and
                // the saved file both use the cleaned name.
                ShortFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, ObjParams.DestinationFolderPath.TrimEnd('\\') + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension, false);
                
                PDFManager.PDFMode ePDFMode = PDFManager.PDFMode.PDFWithHTML;
                // The mode is fixed to PDFWithHTML just above, so only the first case runs; the
                // page-table case and its short-path retry are reached only if this assignment
                // changes.
                switch (ePDFMode)
                {
                    case PDFManager.PDFMode.PDFWithHTML:
                        //Convert Message Item to HTML. Merge HTML output of Attachments. Convert the whole thing to PDF.
                        IsSaved = objMethods.ConvertGenericItemToPDF(ObjParams, out SavedFilePath, m_diskFullInfo, ShortFilePath);
                        break;
                    case PDFManager.PDFMode.PDFWithPageTable:
                        //Generate Pdf file with contact properties, email body and attachments
                        IsSaved = CreatePDF((ContactItem)ObjParams.objGenericMsgItem, ShortFilePath, ObjParams.TempStorageFolderPath, out SavedFilePath);
                
                        // The retry happens only when the first attempt failed, the path counts as
                        // long and a short folder was supplied; otherwise the failure is returned
                        // as is.
                        if (!IsSaved)
                        {
                            //retry with short path since there is a path length restriction for creating PDF file
                            if (objMethods.IsLongFilePath(ShortFilePath))
                            {
                                if (!string.IsNullOrEmpty(ObjParams.ShortFolderPath))
                                {
                                    // SaveFileDirectlyInShortFolderPath makes the helper return a short path even
                                    // where the first call left the path unchanged, so the second
                                    // CreatePDF call gets a different target.
                                    ShortFilePath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, ObjParams.DestinationFolderPath.TrimEnd('\\') + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension, SaveFileDirectlyInShortFolderPath: true);
                                    IsSaved = IsSaved = CreatePDF((ContactItem)ObjParams.objGenericMsgItem, ShortFilePath, ObjParams.TempStorageFolderPath, out SavedFilePath);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->convertContactToPDF :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
            finally
            {
                ObjParams = null;
                ShortFilePath = null;
            }

            return IsSaved;
        }

        /// <summary>
        /// This function returns the properties in Html format.
        /// </summary>
        /// <param name="objContactItem">Object containing properties that needs to be saved.</param>
        /// <returns>Contact properties in Html format.</returns>
        private string GetPropertiesInHtmlFormat(ContactItem objContactItem)
        {
            StringBuilder sb = new StringBuilder();
            StringReader objStringReader = null;
            StringWriter objStringWriter = null;

            try
            {
                // The subject goes into the markup as is, without HTML encoding.
                sb.Append("<h1 align=center>" + objContactItem.Subject + "</h1>");                
                sb.Append("<table border=1 align=center>");

                #region Dynamically add all the required properties
                
                // Rows follow the dictionary's enumeration order, and only entries marked
                // ShowInPDF appear; with no property details the result is a heading and an empty
                // table.
                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> item in m_dictPropertyDetails)
                    {
                        if (item.Value.ShowInPDF == true)
                        {
                            GeneratePropertyNameAndValueInHtmlFormat(objContactItem, item.Value, ref sb);
                        }
                    }
                }
                
                #endregion
                
                sb.Append("</table>");
                
                //Append a line break after every line
                objStringReader = new StringReader(sb.ToString());
                objStringWriter = new StringWriter();

                // Peek returns -1 only at the end of the text, so every line, including the last,
                // gets a trailing <br>. For example, two lines "a" and "b" become "a<br>b<br>".
                while (objStringReader.Peek() > -1)
                {
                    string str = objStringReader.ReadLine();
                    objStringWriter.Write(str + "<br>");
                }

                // Any exception falls through to the null return below, so callers get null rather
                // than partial HTML.
                return objStringWriter.GetStringBuilder().ToString();
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->GetPropertiesInHtmlFormat :: ", Ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
            finally
            {
                sb = null;
                objContactItem = null;
                if (objStringReader != null)
                {
                    objStringReader.Close();
                    objStringReader = null;
                }
                if (objStringWriter != null)
                {
                    objStringWriter.Close();
                    objStringWriter = null;
                }
            }

            return null;
        }

        /// <summary>
        /// This function adds a row containing property name and its value to a StringBuilder object in Html format.
        /// </summary>
        /// <param name="objContactItem">Object containing properties that needs to be saved.</param>
        /// <param name="objPropDetails">Property details of the current processing property.</param>
        /// <param name="sb">StringBuilder object to append the property name value in Html format.</param>
        private void GeneratePropertyNameAndValueInHtmlFormat(ContactItem objContactItem, Methods.PropertyDetails objPropDetails, ref StringBuilder sb)
        {
            string strValue = null;
            bool Proceed = false;
            object objValue = null;

            try
            {
                // Names are matched in lower case, so the XML may use any casing. Cases that set
                // Proceed write their row through the shared call after the switch; the others
                // write directly or not at all.
                switch (objPropDetails.Name.ToLower())
                {
                    case "attachments":
                        strValue = objMethods.GetAttachmentNames(objContactItem.Attachments);
                        Proceed = true;
                        break;
                    case "importance":
                        strValue = objMethods.GetImportanceString(objContactItem.Importance);
                        Proceed = true;
                        break;
                    case "ipmclass":
                        strValue = objMethods.GetIPMClassString(objContactItem.IPMClass);
                        Proceed = true;
                        break;
                    // Custom properties add their own rows, so no single name and value row
                    // follows.
                    case "m_objcustompropertieshash":
                        Proceed = false;
                        objMethods.AppendCustomProperties(objContactItem.m_objCustomPropertiesHash, ref sb);
                        break;
                    case "rtfbody":
                        Proceed = true;
                        strValue = objMethods.GetPlainTextFromRtfScript(objContactItem.RTFBody);
                        break;
                    // In this HTML layout rtfscript shows the raw RTF text, while rtfbody shows it
                    // converted to plain text.
                    case "rtfscript":
                        Proceed = true;
                        strValue = objContactItem.RTFBody;
                        break;
                    default:
                        Proceed = false;
                        objValue = objMethods.GetFieldValue(objContactItem, objPropDetails.Name);
                        // Fields whose value is null get no row at all, unlike the named cases
                        // above, which always add a row even when the value is empty.
                        if (objValue != null)
                        {
                            objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, Convert.ToString(objValue), ref sb);
                        }
                        break;
                }

                if (Proceed)
                {
                    objMethods.AppendPropertyNameAndValue(objPropDetails.DisplayName, strValue, ref sb);
                }
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->GeneratePropertyNameAndValueInHtmlFormat :: ", Ex);
            }
            finally
            {
                objContactItem = null;
                objPropDetails = null;
            }
        }

        /// <summary>
        /// This function creates a new Pdf document in DestinationFilePath path and adds the specified Contact properties to the document.
        /// </summary>
        /// <param name="objContactItem">Object containing Contact properties that needs to be saved.</param>
        /// <param name="DestinationFilePath">The file path where the Contact document needs to be saved.</param>
        /// <param name="TempStoragePath">The folder path where all the HTML files required to generate PDF will be stored temporarily. This path ends with '\'.</param>
        /// <param name="SavedFilePath">Out param containing the full path of the saved PDF file.</param>
        private bool CreatePDF(ContactItem objContactItem, string DestinationFilePath, string TempStoragePath, out string SavedFilePath)
        {
            bool IsSaved = false;
            Document document = null;            
            PdfPTable objPdfPTable = null;
            SavedFilePath = null;

            try
            {
                // This document is never opened or written to; the file is produced by
                // CreatePdfFile from the table alone.
                document = new Document();
                // Two columns: display name on the left, value on the right.
                objPdfPTable = new PdfPTable(2);

                if (m_dictPropertyDetails != null && m_dictPropertyDetails.Count > 0)
                {
                    foreach (KeyValuePair<string, Methods.PropertyDetails> item in m_dictPropertyDetails)
                    {
                        if (item.Value.ShowInPDF == true)
                        {
                            AddPropertyNameAndValueToPdfPTable(objContactItem, item.Value, ref objPdfPTable);
                        }
                    }
                }

                // Attachments go in separately from the table, and the stored disk-full flag
                // decides how free space is checked before writing.
                IsSaved = objMethods.CreatePdfFile(DestinationFilePath, objPdfPTable, (((GenericMessageItem)objContactItem).Attachments), TempStoragePath, out SavedFilePath, m_diskFullInfo);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->CreatePDF :: ", Ex);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
            finally
            {
                objContactItem = null;                
                DestinationFilePath = null;
                document = null;
                objPdfPTable = null;
                TempStoragePath = null;
            }

            return IsSaved;
        }

        /// <summary>
        /// This function adds a new row in the specified PdfPTable containing property name and property value.
        /// </summary>
        /// <param name="objContactItem">Object containing the property name and value.</param>
        /// <param name="objPropDetails">Property details of the current processing property.</param>
        /// <param name="objPdfPTable">PdfPTable object containing the property name and value.</param>
        private void AddPropertyNameAndValueToPdfPTable(ContactItem objContactItem, Methods.PropertyDetails objPropDetails, ref PdfPTable objPdfPTable)
        {
            string strValue = null;
            bool Proceed = false;
            object objValue = null;

            try
            {
                switch (objPropDetails.Name.ToLower())
                {
                    case "attachments":
                        strValue = objMethods.GetAttachmentNames(objContactItem.Attachments);
                        Proceed = true;
                        break;
                    case "importance":
                        strValue = objMethods.GetImportanceString(objContactItem.Importance);
                        Proceed = true;
                        break;
                    case "ipmclass":
                        strValue = objMethods.GetIPMClassString(objContactItem.IPMClass);
                        Proceed = true;
                        break;
                    case "m_objcustompropertieshash":
                        Proceed = false;
                        objMethods.AppendCustomProperties(objContactItem.m_objCustomPropertiesHash, ref objPdfPTable);
                        break;
                    // The HTML conversion is tried first; if it gives null or empty text, the same
                    // RTF is shown as plain text in an ordinary row.
                    case "rtfscript":
                        strValue = objMethods.ConvertRtfToHtml(objContactItem.RTFBody);
                        if (string.IsNullOrEmpty(strValue))
                        {
                            Proceed = true;
                            strValue = objMethods.GetPlainTextFromRtfScript(objContactItem.RTFBody);
                        }
                        else
                        {
                            Proceed = false;
                            objMethods.AppendHtmlValue(ref objPdfPTable, objPropDetails.DisplayName, strValue);
                        }
                        break;
                    case "rtfbody":
                        Proceed = true;
                        // When RTFBody is null the row is still added, with a null value.
                        if(objContactItem.RTFBody !=null) strValue = objMethods.GetPlainTextFromRtfScript(objContactItem.RTFBody);
                        break;
                    case "htmlbody":
                        Proceed = false;
                        // The HTML body is added even when null; unlike the default case there is
                        // no null check here.
                        objMethods.AppendHtmlValue(ref objPdfPTable, objPropDetails.DisplayName, objContactItem.HTMLBody);
                        break;
                    default:
                        Proceed = false;
                        objValue = objMethods.GetFieldValue(objContactItem, objPropDetails.Name);
                        if (objValue != null)
                        {
                            objMethods.AppendPropertyNameAndValue(ref objPdfPTable, objPropDetails.DisplayName, objValue);
                        }
                        break;
                }

                if (Proceed)
                {
                    objMethods.AppendPropertyNameAndValue(ref objPdfPTable, objPropDetails.DisplayName, strValue);
                }
            }
            catch (Exception Ex)
            {
                // A failure here drops only this one property; the caller keeps adding the
                // remaining rows.
                MessageClass.ObjLogger.Error("ContactToPdfConverter->AddPropertyNameAndValueToPdfPTable :: ", Ex);
            }
            finally
            {
                objContactItem = null;
                objPropDetails = null;
                objValue = null;
                strValue = null;
            }
        }

        #endregion Private methods


        #region Events and delegates

        public event ExportDriveFullInfo eDriveFullInfo;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void objMethods_eDriveFullInfo()
        {
            try
            {
                // With no subscriber the notice is dropped; a handler that throws is logged and
                // not passed back to the helper that raised the event.
                if ((eDriveFullInfo != null))
                {
                    eDriveFullInfo();
                }
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("ContactToPdfConverter->objMethods_eDriveFullInfo :: " + Ex.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + Ex.StackTrace);
            }
        }

        public delegate void ExportDriveFullInfo();

        #endregion Events and delegates

        
        #region Local variable declarations

        /// <summary>
        /// Defaults to true until SaveContact sets it from its argument.
        /// </summary>
        public bool m_diskFullInfo = true;        
        private Methods objMethods = null;
        Dictionary<string, Methods.PropertyDetails> m_dictPropertyDetails = null;

        #endregion Local variable declarations


    }
}
