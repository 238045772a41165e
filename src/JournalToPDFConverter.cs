/*
 * Converts one journal item to a PDF file: it checks the parameters, builds the target path and
 * hands the work to the shared Methods helper, whose drive-full and file-name-changed events it
 * passes on to its own subscribers. The constructor configures log4net, creates the helper and
 * wires those events, so the relays work only after construction has succeeded. SaveJournal stores
 * the disk-full flag and calls convertJournalToPDF, which validates, cleans the file name and
 * delegates. Any exception on that path is logged, and the call then returns false.
 */
using System;
using TORTEZA.Writer;

namespace PDFWriter
{
    /// <summary>
    /// Saves a journal entry as a PDF file: the item is rendered to HTML and converted, as the
    /// other non-mail converters do.
    /// </summary>
    class JournalToPDFConverter
    {
        #region Events

        public delegate void ExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo);
        public event ExportFileNameChanged onExportFileNameChanged;

        public delegate void ExportDriveFullInfo();
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// Overwritten on each SaveJournal call and passed to ConvertGenericItemToPDF, so the true
        /// default applies only before the first call.
        /// </summary>
        public bool m_diskFullInfo = true;

        #endregion Events

        Methods objMethods = null;

        #region Constructor

        public JournalToPDFConverter()
        {
            try
            {
                // Logging is configured before the helper is created, so a failure while creating
                // it can still be logged below.
                log4net.Config.XmlConfigurator.Configure();
                objMethods = new Methods();
                // Both helper events are relayed through the handlers below, so subscribers see
                // the helper's events as this converter's own.
                objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(objMethods_eDriveFullInfo);
                objMethods.onExportFileNameChanged += new Methods.ExportFileNameChanged(objMethods_onExportFileNameChanged);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("JournalToPDFConverter->JournalToPDFConverter :: ", Ex);
                MessageClass.ObjLogger.Error(" StackTrace:: " + Ex.StackTrace);
            }
        }

        void objMethods_onExportFileNameChanged(ExportFileInfo p_exportFileNameChangedInfo)
        {
            // When nobody has subscribed, the event is dropped; otherwise the helper's info object
            // is passed on unchanged.
            if (onExportFileNameChanged != null)
            {
                onExportFileNameChanged(p_exportFileNameChangedInfo);
            }
        }

        void objMethods_eDriveFullInfo()
        {
            // Exceptions thrown by drive-full subscribers are caught and logged here, while the
            // file-name relay above lets them reach the helper.
            try
            {
                if (eDriveFullInfo != null)
                {
                    eDriveFullInfo();
                }
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("JournalToPDFConverter->objMethods_eDriveFullInfo :: ", e);
                MessageClass.ObjLogger.Error(" StackTrace:: " + e.StackTrace);
            }
        }
        #endregion Constructor

        #region Internal Methods

        /// <summary>
        /// Saves the journal item of the CreateParams object as a pdf file.
        /// </summary>
        /// <param name="ObjParams">denotes CreateParams object containing various parameters</param>
        /// <param name="SavedFilePath">denotes File path where the file is saved</param>
        /// <returns>true on successful conversion of the item to file, else false</returns>
        internal bool SaveJournal(CreateParams ObjParams, out string SavedFilePath, bool p_diskFullInfo)
        {
            m_diskFullInfo = p_diskFullInfo;
            bool blnreturn = false;
            // Stays null whenever validation fails or an exception is thrown before the conversion
            // sets it.
            SavedFilePath = null;
            try
            {
                blnreturn = convertJournalToPDF(ObjParams, out SavedFilePath);
            }
            catch (Exception Ex)
            {
                MessageClass.ObjLogger.Error("JournalToPDFConverter->SaveJournal :: ", Ex);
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
        /// Returns false with a null path when validation fails; otherwise the helper's result and
        /// saved path are returned.
        /// </summary>
        private bool convertJournalToPDF(CreateParams ObjParams, out string SavedFilePath)
        {
            SavedFilePath = null;
            bool blnValid = objMethods.ValidateParameters(ObjParams.DestinationFolderPath,
                                                        ObjParams.DestinationFileNameWithoutExtension,
                                                        ObjParams.objGenericMsgItem,
                                                        ObjParams.TempStorageFolderPath);
            // Rejected parameters raise no event and are not logged here.
            if (!blnValid)
            {
                return false;
            }

            // The cleaned name is written back into ObjParams, so the caller and the helper see
            // the same name.
            ObjParams.DestinationFileNameWithoutExtension = objMethods.RemoveInvalidCharsFromFileName(ObjParams.DestinationFileNameWithoutExtension);
            // A folder of "C:\Out\" is trimmed to "C:\Out", giving "C:\Out\Entry" plus
            // MessageClass.FileExtension for the name "Entry".
            string tempfilepath = ObjParams.DestinationFolderPath.TrimEnd(('\\')) + "\\" + ObjParams.DestinationFileNameWithoutExtension + MessageClass.FileExtension;
            // TempDestPath, not tempfilepath, is the path handed to the helper as the target.
            string TempDestPath = objMethods.GetShortFilePathIfExceedsLongPath(ObjParams.ShortFolderPath, tempfilepath, false);

            /*-------------------Convert Generic item to pdf--using html as the source-------------*/
            return objMethods.ConvertGenericItemToPDF(ObjParams, out SavedFilePath, m_diskFullInfo, TempDestPath);
        }

        #endregion Private Methods
    }
}
