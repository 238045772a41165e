/*
 * Turns a mail item's EML file into a PDF through a Methods helper, and re-raises that helper's
 * drive-full and file-name-changed events to this class's own subscribers. The constructor sets up
 * log4net and subscribes to the helper. SaveMail stores the disk-full flag and then calls
 * convertMailToPDF. That method validates the destination, builds the target path and converts. If
 * that fails on a long path and a short folder path is known, it retries once. Exceptions are
 * logged and end as a false result instead of reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Management;

using TORTEZA.Writer;


namespace PDFWriter
{
    /// <summary>
    /// class is used to convert the given EML file to PDF format
    /// </summary>
    internal class MailToPDFConverter
    {
        /// <summary>
        /// delegate: exportdrivefull info when export is in progress
        /// </summary>
        public delegate void ExportDriveFullInfo();

        /// <summary>
        /// event: exportdrivefullinfo
        /// </summary>
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// variable to check for exportprogress
        /// </summary>
        public bool m_diskFullInfo;

        /// <summary>
        /// delegate: export file name changed info
        /// </summary>
        /// <param name="p_objExportFileInfo"></param>
        public delegate void ExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo);

        /// <summary>
        /// event: ExportFileNameChanged
        /// </summary>
        public event ExportFileNameChanged onExportFileNameChanged;

        /// <summary>
        /// variable to hold the methods object
        /// </summary>
        Methods objMethods;

        /// <summary>
        /// controls the class object
        /// </summary>
        public MailToPDFConverter()
        {
            // Default only; SaveMail overwrites this flag on every call before any conversion
            // runs.
            m_diskFullInfo = true;
            objMethods = null;

            try
            {
                // Reads the log4net configuration from the application config so the MessageClass
                // logger calls below have their settings.
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                // These subscriptions let helper events pass through the handlers below to this
                // class's public events.
                objMethods.eDriveFullInfo +=new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                objMethods.onExportFileNameChanged += new Methods.ExportFileNameChanged(objMethods_onExportFileNameChanged);
            }
            catch (Exception err)
            {
                // A failure here is logged and swallowed, so objMethods can stay null. A later
                // convertMailToPDF call then throws inside its try and returns false.
                MessageClass.ObjLogger.Error("MailToPDFConverter->MailToPDFConverter :: ", err);
                MessageClass.ObjLogger.Error(" StackTrace:: " + err.StackTrace);
            }
        }

        /// <summary>
        /// new filename changed event
        /// </summary>
        /// <param name="p_exportFileNameChangedInfo"></param>
        private void objMethods_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_exportFileNameChangedInfo)
        {
            // With no subscribers the notification is simply dropped.
            if (onExportFileNameChanged != null)
                onExportFileNameChanged(p_exportFileNameChangedInfo);
        }

        /// <summary>
        /// export drive full info
        /// </summary>
        void objMethods_eDriveFullInfo()
        {
            try
            {
                // Exceptions thrown by subscribers are logged here and are not passed back into
                // the helper that raised the event.
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
            }
            catch (Exception err)
            {
                MessageClass.ObjLogger.Error("MailToPDFConverter->objMethods_eDriveFullInfo :: ", err);
                MessageClass.ObjLogger.Error(" StackTrace:: " + err.StackTrace);
            }
        }

        /// <summary>
        /// save the EML file as PDF file
        /// </summary>
        /// <param name="ObjParams"></param>
        /// <returns></returns>
        internal bool SaveMail(TORTEZA.Writer.CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged, bool p_diskFullInfo)
        {
            bool retVal = false;
            // Kept in a field so both conversion attempts in convertMailToPDF receive the same
            // flag.
            m_diskFullInfo = p_diskFullInfo;
            // Out parameters are set before the try, so an exception still leaves the caller with
            // null and false.
            SavedFilePath = null;
            FileNameChanged = false;

            #region
            try
            {
                // convert the MAIL to PDF
                retVal = convertMailToPDF(ObjParams, out SavedFilePath, out FileNameChanged);

            }
            catch (Exception err)
            {
                MessageClass.ObjLogger.Error("MailToPDFConverter->SaveMail :: ", err);
                MessageClass.ObjLogger.Error(" StackTrace:: " + err.StackTrace);
            }
            finally
            {
                // Only the local copy of the reference is cleared; the caller's CreateParams
                // object is not affected.
                ObjParams = null;
            }
            #endregion

            return retVal;
        }
        /// <summary>
        /// convert MAIL file to .PDF format
        /// </summary>
        /// <param name="ObjParams"></param>
        /// <returns></returns>
        private bool convertMailToPDF(TORTEZA.Writer.CreateParams ObjParams, out string SavedFilePath, out bool FileNameChanged)
        {
            bool blnRetVal = false;
            string strValidDestPathName = null;
            SavedFilePath = null;
            FileNameChanged = false;
            bool blnSaveAttNativeFormat = false;

            #region
            try
            {
                string DestinationFileName = ObjParams.DestinationFileNameWithoutExtension;
                // ValidateParameters may rewrite the name through ref. It is copied back into
                // ObjParams before the result is checked, so the adjusted name is kept even when
                // validation fails.
                bool retavailhsk = objMethods.ValidateParameters(ObjParams.DestinationFolderPath, ref DestinationFileName, ObjParams.objGenericMsgItem);
                ObjParams.DestinationFileNameWithoutExtension = DestinationFileName;
                if (!retavailhsk)
                {
                    return blnRetVal;
                }
                // get the valid file path by passing different parameters and checking for length
                if (ObjParams.pdfPageDetails != null)
                    blnSaveAttNativeFormat = ObjParams.pdfPageDetails.SaveAttachNativeFormat;

                // The path is the folder with trailing backslashes trimmed, one backslash, the
                // name and MessageClass.FileExtension. For example, folder "C:\Out\\" and name
                // "report" give "C:\Out\report" plus that extension. The fifth argument is false
                // here and true on the retry.
                strValidDestPathName = objMethods.GetValidPathName(ObjParams.DestinationFolderPath, ObjParams.DestinationFolderPath.TrimEnd('\\') + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension, ObjParams.ShortFolderPath, blnSaveAttNativeFormat, false, out FileNameChanged);

                // Splits the chosen path back into name and folder, so ObjParams describes the
                // path actually used. Substring stops before the last backslash.
                ObjParams.DestinationFileNameWithoutExtension = objMethods.GetFileNameWithoutExtension(strValidDestPathName);
                ObjParams.DestinationFolderPath = strValidDestPathName.Substring(0, strValidDestPathName.LastIndexOf('\\'));
                // convert the EML to PDF format
                blnRetVal = objMethods.ConvertEmailToPDF(((TORTEZA.SysMessagingItems.Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, ObjParams, out SavedFilePath, m_diskFullInfo);

                //If failed to export the file, try it with Long file path for PDF print
                if (!blnRetVal)
                {
                    // A retry happens only when the first attempt failed, the path counts as long,
                    // and a short folder path exists.
                    if (objMethods.IsLongFilePath(strValidDestPathName))
                    {
                        if (!String.IsNullOrEmpty(ObjParams.ShortFolderPath))
                        {
                            // This path is rebuilt from the ObjParams values updated after the
                            // first attempt. FileNameChanged and SavedFilePath are overwritten by
                            // this second attempt.
                            strValidDestPathName = objMethods.GetValidPathName(ObjParams.DestinationFolderPath, ObjParams.DestinationFolderPath.TrimEnd('\\') + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension, ObjParams.ShortFolderPath, blnSaveAttNativeFormat, true, out FileNameChanged);

                            ObjParams.DestinationFileNameWithoutExtension = objMethods.GetFileNameWithoutExtension(strValidDestPathName);
                            ObjParams.DestinationFolderPath = strValidDestPathName.Substring(0, strValidDestPathName.LastIndexOf('\\'));
                            blnRetVal = objMethods.ConvertEmailToPDF(((TORTEZA.SysMessagingItems.Mail)ObjParams.objGenericMsgItem).m_strEMLFilePath, ObjParams, out SavedFilePath, m_diskFullInfo);
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // After logging, the method returns whatever blnRetVal held when the exception
                // occurred.
                MessageClass.ObjLogger.Error("MailToPDFConverter->convertMailToPDF :: ", err);
                MessageClass.ObjLogger.Error("Stack Strace :: " + err.StackTrace);
            }
            finally
            {
                ObjParams = null;
                strValidDestPathName = null;
            }
            #endregion

            // True only when one of the ConvertEmailToPDF calls reported success.
            return blnRetVal;
        }
    }
}
