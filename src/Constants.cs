/*
 * Holds the shared logger and the fixed names, limits and error texts used across PDFWriter. Every
 * member is static or constant, so the class is used without creating an instance.
 */
namespace PDFWriter
{
    /// <summary>
    /// Constant class for PDFWriter: the logger, file and folder names, limits and error texts
    /// </summary>
    internal class MessageClass
    {
        /// <summary>
        /// One log4net logger, registered under this class's type, is shared by every class that
        /// logs through MessageClass.ObjLogger.
        /// </summary>
        internal static readonly log4net.ILog ObjLogger = log4net.LogManager.GetLogger(typeof(MessageClass));

        /// <summary>
        /// Appended to every destination file name that the converters build.
        /// </summary>
        internal const string FileExtension = ".pdf";
        internal const int LongFilePathLimit = 254;
        internal const string IssueFileFolderName = "IssueFiles";
        /// <summary>
        /// The only mutable member; it starts empty and can be set at run time.
        /// </summary>
        internal static string IssueFilePath = string.Empty;
        /// <summary>
        /// The temporary folder names carry a leading backslash.
        /// </summary>
        internal const string TempEmlFolderName = "\\TempEml";
        internal const string TempHtmlFolderName = "\\TempHtml";
        internal const string Unknown_file = "Unknown_file";
        internal const string UseOffice_RegKey = "";

        /// <summary>
        /// Each item type has its own property-settings file; the calendar converter loads this one
        /// from the application's XML folder.
        /// </summary>
        internal const string CalendarPropertiesXmlFileName = "CalendarProperties.xml";
        internal const string ContactPropertiesXmlFileName = "ContactProperties.xml";
        internal const string StickyNotePropertiesXmlFileName = "StickyNoteProperties.xml";
        internal const string TaskPropertiesXmlFileName = "TaskProperties.xml";
        /// <summary>
        /// These names match the PropertyDetails members that the converters read: Name,
        /// DisplayName and ShowInPDF.
        /// </summary>
        internal const string Attribute_Name = "Name";
        internal const string Attribute_DisplayName = "DisplayName";
        internal const string Attribute_ShowInPDF = "ShowInPDF";

        internal const string ErrMsg_AppointmentObj_Is_Null = "Appointment object is null.";
        internal const string ErrMsg_DestFileName_Is_Null = "Destination file name is null or empty.";
        internal const string ErrMsg_DestinationFileDoesNotExists = "Destination file does not exist.";
        internal const string ErrMsg_DestinationFolderPath_Is_Null = "Destination folder path is null or empty.";
        internal const string ErrMsg_FoderObject_Is_Null = "Folder object is null.";
        internal const string ErrMsg_FolderCreation_Failed = "Folder creation failed.";
        internal const string ErrMsg_FolderPath_Is_Null = "Folder path is null or empty.";
        internal const string ErrMsg_GenericMsgClassObj_Is_Null = "Message item object is null.";
        internal const string ErrMsg_ImageFileDoesNotExists = "Image file does not exist.";
        internal const string ErrMsg_SourceFileDoesNotExists = "Source file does not exist.";
        internal const string ErrMsg_TempStoragePath_Is_Null = "Temporary storage path is null or empty.";
        /// <summary>
        /// Texts that end in a space or ": " leave room for the caller to append a detail such as a
        /// path.
        /// </summary>
        internal const string ErrMsg_UnableToCreateHtmlFolder = "Unable to create the HTML folder. ";
        internal const string ErrMsg_UnableToFindXMLFile = "Unable to find the XML file: ";
        internal const string ErrMsg_UnableToSaveHtmlFormat_To_File = "Unable to save the HTML format to file.";
    }
}
