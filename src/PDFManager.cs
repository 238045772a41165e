/*
 * Exports mail, appointments, contacts, journal entries, notes and tasks to PDF files by sending
 * each item to a converter for its type. Converter events for a full drive and for changed file
 * names are passed on to the base writer's events. The constructor that takes a destination path
 * builds every converter, wires their events, checks a license file and picks the PDF write mode
 * from app settings. AddFolder rebuilds a source folder path as nested directories under the
 * destination. AddItem and AddFolderItems send each CreateParams through Add, raise a success or
 * failure event, then delete directories queued in the static Methods.m_DeleteFilePaths list.
 */
using TORTEZA.SysMessagingItems;
using System;
using System.IO;
using System.Threading.Tasks;
using TORTEZA.Writer;
using System.Collections.Generic;
using log4net;
using log4net.Config;
using TORTEZA.Writer.SysWriterCommon;
using System.Configuration;

namespace PDFWriter
{
    /// <summary>
    /// The Raise* event helpers, DiskFullContinue and the members being overridden come from the
    /// base PDFWriter; m_DestinationFolderPath and m_guid are declared near the end of the class.
    /// </summary>
    class PDFManager : TORTEZA.Writer.PDFWriter
    {
        /// <summary>
        /// Helper for cleaning file names, creating folders and naming contacts; its drive-full and
        /// file-name events are passed on the same way as the converters' events.
        /// </summary>
        Methods m_objMethods;
        CalendarToPDFConverter m_objCalToPDFConverter;
        ContactToPdfConverter m_objContactToPDFConverter;
        TaskToPDFConverter m_objTaskToPDFConverter;
        JournalToPDFConverter m_objJournalToPDFConverter;
        StickyNotesToPDFConverter m_objStickyNoteToPDFConverter;
        MailToPDFConverter m_objMailToPDFConverter;
        /// <summary>
        /// Static, so it is shared by every PDFManager instance. Add overwrites it from the item's
        /// page details whenever single-PDF mode is on and reads it when merging.
        /// </summary>
        public static string Merge_PdfFileName;
        public enum PDFMode { PDFWithHTML, PDFWithPageTable }

        /// <summary>
        /// Leaves the helper, every converter and the destination path null and never sets m_guid,
        /// so GetWriterID returns Guid.Empty for an instance built this way.
        /// </summary>
        public PDFManager()
        {
            m_objMethods = null;
            m_objCalToPDFConverter = null;
            m_objContactToPDFConverter = null;
            m_objTaskToPDFConverter = null;
            m_objJournalToPDFConverter = null;
            m_objStickyNoteToPDFConverter = null;
            m_objMailToPDFConverter = null;
            m_DestinationFolderPath = null;
        }
        /// <summary>
        /// Every field is reset to null first, so if a step below throws, the fields not yet
        /// reached stay null. The exception is logged and not rethrown, so the caller still gets an
        /// instance.
        /// </summary>
        public PDFManager(string DestinationFolderPath)
        {
            m_objMethods = null;
            m_objCalToPDFConverter = null;
            m_objContactToPDFConverter = null;
            m_objTaskToPDFConverter = null;
            m_objJournalToPDFConverter = null;
            m_objStickyNoteToPDFConverter = null;
            m_objMailToPDFConverter = null;
            m_DestinationFolderPath = null;
            try
            {
                // Loads the log4net settings from the application configuration file before
                // anything is logged.
                XmlConfigurator.Configure();

                m_DestinationFolderPath = DestinationFolderPath;
                m_objMethods = new Methods();
                m_objMethods.eDriveFullInfo += new Methods.ExportDriveFullInfo(m_objMethods_eDriveFullInfo);
                m_objMethods.onExportFileNameChanged += new Methods.ExportFileNameChanged(m_objMethods_onExportFileNameChanged);


                m_objCalToPDFConverter = new CalendarToPDFConverter();
                m_objCalToPDFConverter.eDriveFullInfo += new CalendarToPDFConverter.ExportDriveFullInfo(m_objCalToPDFConverter_eDriveFullInfo);
                // The calendar converter's file-name event uses the task handler; every file-name
                // handler here calls RaiseOnFileNameChanged, so the result is the same.
                m_objCalToPDFConverter.onExportFileNameChanged += new CalendarToPDFConverter.ExportFileNameChanged(m_objTaskToPDFConverter_onExportFileNameChanged);

                m_objContactToPDFConverter = new ContactToPdfConverter();
                // Only the drive-full event is subscribed for the contact converter.
                m_objContactToPDFConverter.eDriveFullInfo += new ContactToPdfConverter.ExportDriveFullInfo(m_objContactToPDFConverter_eDriveFullInfo);

                m_objTaskToPDFConverter = new TaskToPDFConverter();
                m_objTaskToPDFConverter.eDriveFullInfo += new TaskToPDFConverter.ExportDriveFullInfo(m_objTaskToPDFConverter_eDriveFullInfo);
                m_objTaskToPDFConverter.onExportFileNameChanged += new TaskToPDFConverter.ExportFileNameChanged(m_objTaskToPDFConverter_onExportFileNameChanged);

                m_objJournalToPDFConverter = new JournalToPDFConverter();
                m_objJournalToPDFConverter.eDriveFullInfo += new JournalToPDFConverter.ExportDriveFullInfo(m_objJournalItem_eDriveFullInfo);
                m_objJournalToPDFConverter.onExportFileNameChanged += new JournalToPDFConverter.ExportFileNameChanged(m_objJournalToPDFConverter_onExportFileNameChanged);

                m_objStickyNoteToPDFConverter = new StickyNotesToPDFConverter();
                m_objStickyNoteToPDFConverter.eDriveFullInfo += new StickyNotesToPDFConverter.ExportDriveFullInfo(m_objStickyNoteToPDFConverter_eDriveFullInfo);
                m_objStickyNoteToPDFConverter.onExportFileNameChanged += new StickyNotesToPDFConverter.ExportFileNameChanged(m_objStickyNoteToPDFConverter_onExportFileNameChanged);

                m_objMailToPDFConverter = new MailToPDFConverter();
                m_objMailToPDFConverter.eDriveFullInfo += new MailToPDFConverter.ExportDriveFullInfo(m_objMailToPDFConverter_eDriveFullInfo);
                m_objMailToPDFConverter.onExportFileNameChanged += new MailToPDFConverter.ExportFileNameChanged(m_objMailToPDFConverter_onExportFileNameChanged);
                // The writer ID is created only after all converters are wired; if an earlier step
                // throws, m_guid stays Guid.Empty.
                m_guid = Guid.NewGuid();

                // A failed license check throws a bare exception into the outer catch, which logs
                // it and skips the write-mode choice below. Methods.pDFWriteMode then keeps
                // whatever value it already had.
                if (!ValidateLic()) throw new Exception();

                try
                {
                    // Reads the UseAspose app setting: true selects PDFWriteWithAspose, false
                    // selects PDFWriteWithNReco. A missing key makes bool.Parse throw on null, and
                    // text such as "yes" throws FormatException; both fall back to the Aspose
                    // mode. pDFWriteMode is static, so the choice holds for the whole process.
                    if (bool.Parse(ConfigurationManager.AppSettings.Get("UseAspose")))
                        Methods.pDFWriteMode = Methods.PDFWriteMode.PDFWriteWithAspose;
                    else
                        Methods.pDFWriteMode = Methods.PDFWriteMode.PDFWriteWithNReco;
                }
                catch (Exception)
                {
                    Methods.pDFWriteMode = Methods.PDFWriteMode.PDFWriteWithAspose;
                }


            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("PDFManager->PDFManager :: " + e.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Each file-name handler passes the converter's ExportFileInfo on unchanged to the base
        /// class's RaiseOnFileNameChanged.
        /// </summary>
        private void m_objJournalToPDFConverter_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo)
        {
            RaiseOnFileNameChanged(p_objExportFileInfo);
        }

        private void m_objMailToPDFConverter_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo)
        {
            RaiseOnFileNameChanged(p_objExportFileInfo);
        }

        private void m_objTaskToPDFConverter_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo)
        {
            RaiseOnFileNameChanged(p_objExportFileInfo);
        }

        private void m_objStickyNoteToPDFConverter_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_objExportFileInfo)
        {
            RaiseOnFileNameChanged(p_objExportFileInfo);
        }

        private void m_objMethods_onExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_exportFileNameChangedInfo)
        {
            RaiseOnFileNameChanged(p_exportFileNameChangedInfo);
        }

        /// <summary>
        /// Each drive-full handler calls RaiseOnExportDriveFull; only the mail handler and
        /// m_objPdfManager_eDriveFullInfo wrap that call in a try/catch that logs.
        /// </summary>
        void m_objMethods_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }
        void m_objMailToPDFConverter_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("PDFManager->m_objMailToPDFConverter_eDriveFullInfo :: " + e.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + e.StackTrace);
            }

        }
        void m_objPdfManager_eDriveFullInfo()
        {
            try
            {
                RaiseOnExportDriveFull();
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("PDFManager->m_objPdfManager_eDriveFullInfo :: " + e.Message);
                MessageClass.ObjLogger.Error("Stack Strace :: " + e.StackTrace);
            }

        }
        void m_objStickyNoteToPDFConverter_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }

        void m_objJournalItem_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }

        void m_objTaskToPDFConverter_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }

        void m_objContactToPDFConverter_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }

        void m_objCalToPDFConverter_eDriveFullInfo()
        {
            RaiseOnExportDriveFull();
        }

        /// <summary>
        /// Returns the Created value left by the last CreateFolder call, so the result describes
        /// the deepest level. A null folder, an empty path or an exception before the loop gives
        /// false.
        /// </summary>
        public override bool AddFolder(Folder p_objFolder)
        {
            string m_functionName = "AddFolder";
            bool Created = false;
            string[] folders = null;
            string folderPath = null;
            try
            {

                if (p_objFolder == null)
                {
                    MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + MessageClass.ErrMsg_FoderObject_Is_Null);
                }
                else
                {
                    try
                    {
                        if (!String.IsNullOrEmpty(p_objFolder.m_folderPath))
                        {
                            // Example: "\Inbox\Archive\" trims to "Inbox\Archive" and splits into
                            // "Inbox" and "Archive". Without the trim, the leading and trailing
                            // backslashes would give empty segments.
                            folderPath = p_objFolder.m_folderPath.Trim(new char[] { '\\' });
                            folders = folderPath.Split('\\');

                            string strCreateDir = m_DestinationFolderPath;
                            strCreateDir = strCreateDir.TrimEnd(new char[] { '\\' });
                            // The split is made on the untrimmed destination. A destination with
                            // no backslash, such as "C:", gets a separator appended, so
                            // CreateFolder receives "C:\" as the parent.
                            var arr = m_DestinationFolderPath.Split('\\');
                            if (arr.Length == 1)
                                strCreateDir = strCreateDir + Path.DirectorySeparatorChar;

                            // Each created path becomes the parent for the next segment. A segment
                            // that throws is logged and the loop goes on with the previous parent,
                            // so the later segments land one level higher.
                            for (int i = 0; i < folders.Length; i++)
                            {
                                try
                                {
                                    // Invalid file-name characters are removed from each segment
                                    // before its directory is created.
                                    string folderName = m_objMethods.RemoveInvalidCharsFromFileName(folders[i]);
                                    strCreateDir = m_objMethods.CreateFolder(strCreateDir, folderName, out Created);

                                }
                                catch (Exception)
                                {
                                    MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + MessageClass.ErrMsg_FolderCreation_Failed);
                                }
                            }
                        }
                        else
                        {
                            MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + MessageClass.ErrMsg_FolderPath_Is_Null);
                        }
                    }
                    catch (Exception e)
                    {
                        MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + e.Message);
                    }
                }
            }
            catch (Exception exp)
            {
                MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + exp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + exp.StackTrace);
            }
            finally
            {
                p_objFolder = null;
                folders = null;
                folderPath = null;
            }
            return Created;
        }

        /// <summary>
        /// This overload is not supported; callers use the CreateParams[] overload.
        /// </summary>
        public override bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Exports one item through Add and picks the event from ItemCreated, not Created; the
        /// return value is also ItemCreated. An exception escaping Add, such as one from the merge
        /// step, skips both events and is only logged.
        /// </summary>
        public override bool AddItem(Folder p_objFolder, CreateParams p_Params)
        {
            bool Created = false;
            ItemInfo f_InfoObj = new ItemInfo();
            bool ItemCreated = false;
            try
            {
                Add(p_Params, ref ItemCreated, ref Created, ref f_InfoObj);
                if (ItemCreated)
                {
                    RaiseOnExportSuccess(f_InfoObj);
                }
                else
                {
                    // Sets a fixed failure text on the info object before the failure event is
                    // raised.
                    f_InfoObj.ErrorMsg = "Fail To Export";
                    RaiseOnExportFailure(f_InfoObj);
                }
            }
            catch (Exception exp)
            {
                MessageClass.ObjLogger.Error("PDFManager->AddItem :: " + exp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + exp.StackTrace);
            }
            finally
            {
                try
                {
                    p_objFolder = null;
                    p_Params = null;
                    f_InfoObj = null;

                    // Iterating over a ToArray copy allows Remove inside the loop. A path leaves
                    // the queue when it is deleted or on FileNotFoundException. A path that no
                    // longer exists as a directory, or whose delete fails in another way, stays
                    // queued.
                    if (Methods.m_DeleteFilePaths.Count > 0)
                    {
                        foreach (string nextDirToBeDel in Methods.m_DeleteFilePaths.ToArray())
                        {
                            try
                            {
                                if (Directory.Exists(nextDirToBeDel))
                                {
                                    Directory.Delete(nextDirToBeDel, true);
                                    Methods.m_DeleteFilePaths.Remove(nextDirToBeDel);
                                }
                            }
                            catch (FileNotFoundException)
                            {
                                Methods.m_DeleteFilePaths.Remove(nextDirToBeDel);
                            }
                            catch (Exception ex)
                            {
                                MessageClass.ObjLogger.Error("PDFManager->AddItem :: " + ex.Message);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
            return ItemCreated;
        }

        /// <summary>
        /// Exports each CreateParams in turn and raises one event per entry; entries whose
        /// objGenericMsgItem is null, or that are null themselves, report failure. Returns true
        /// unless Add cleared Created or the loop threw; a null array throws on Length and gives
        /// false.
        /// </summary>
        public override bool AddFolderItems(Folder p_objFolder, CreateParams[] p_Params)
        {
            string m_functionName = "AddFolderItems";
            string m_strPdfFilePath = string.Empty;
            bool Created = true;
            ItemInfo f_InfoObj = null;
            bool ItemCreated = false;
            try
            {
                for (int itemCount = 0; itemCount < p_Params.Length; itemCount++)
                {
                    try
                    {
                        // A fresh ItemInfo and a reset ItemCreated for each entry stop one item's
                        // result from reaching the next item's event.
                        f_InfoObj = new ItemInfo();
                        ItemCreated = false;
                        if (p_Params[itemCount].objGenericMsgItem != null)
                        {

                            Add(p_Params[itemCount], ref ItemCreated, ref Created, ref f_InfoObj);
                        }
                        else { MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + MessageClass.ErrMsg_GenericMsgClassObj_Is_Null); }
                    }
                    catch (Exception exp)
                    {
                        MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + exp.Message);
                        MessageClass.ObjLogger.Error("StackTrace :: " + exp.StackTrace);
                    }
                    finally
                    {

                        // Runs even when the null check or Add failed, so every entry reports an
                        // outcome.
                        if (ItemCreated)
                        {
                            RaiseOnExportSuccess(f_InfoObj);
                        }
                        else
                        {
                            f_InfoObj.ErrorMsg = "Fail To Export";
                            RaiseOnExportFailure(f_InfoObj);
                        }

                        // Deletes every queued directory after each entry without removing it from
                        // the list; each failed delete, including one for a path already gone, is
                        // logged on its own.
                        if (Methods.m_DeleteFilePaths.Count > 0)
                        {
                            foreach (string nextDirToBeDel in Methods.m_DeleteFilePaths)
                            {
                                try
                                {

                                    Directory.Delete(nextDirToBeDel, true);
                                }
                                catch (Exception e)
                                {
                                    MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + e.Message);
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                Created = false;
                MessageClass.ObjLogger.Error("PDFManager->" + m_functionName + " :: " + exp.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + exp.StackTrace);
            }
            finally
            {
                p_objFolder = null;
                p_Params = null;
            }
            return Created;
        }

        /// <summary>
        /// Sends the item to a converter by its type name and retries a failed save once when
        /// DiskFullContinue is true. It then copies subject, type, saved path and reader ID into
        /// f_InfoObj. created is only ever cleared here, never set; a type matching no case saves
        /// nothing and leaves itemCreated as passed in.
        /// </summary>
        private void Add(CreateParams p_Params, ref bool itemCreated, ref bool created, ref ItemInfo f_InfoObj)
        {
            string filepath = null;
            Mail mailItem = null;
            AppointmentItem objAppointment = null;
            ContactItem contactItem = null;
            JournalItem objJournalItem = null;
            NoteItem objNoteItem = null;
            TaskItem objTaskItem = null;
            // Captured once before the first attempt. The retry checks the current
            // DiskFullContinue property but still passes this earlier value to the converter.
            bool diskFullContinue = DiskFullContinue;


            // Sets the static Methods.Create_SinglePDF for this item; being static, it is shared
            // across the process.
            Methods.Create_SinglePDF = p_Params.pdfPageDetails.CreateSingle_PDF;

            try
            {
                #region Create Item
                // Matching uses the runtime type's full name, so a subclass of one of these item
                // types would match no case.
                switch (p_Params.objGenericMsgItem.GetType().ToString().ToLower())
                {
                    case "torteza.sysmessagingitems.mail":


                        string s_OriginalPDFFilePath = null;

                        // The path the PDF would have had without renaming, reported as
                        // OriginalFilePath next to the actual SavedFilePath. Example: "D:\Out\"
                        // and "Report" give "D:\Out\Report" plus MessageClass.FileExtension.
                        if (p_Params != null && !String.IsNullOrEmpty(p_Params.DestinationFolderPath) && !String.IsNullOrEmpty(p_Params.DestinationFileNameWithoutExtension))
                        {
                            s_OriginalPDFFilePath = p_Params.DestinationFolderPath.TrimEnd(new Char[] { '\\' })
                           + @"\" + p_Params.DestinationFileNameWithoutExtension + MessageClass.FileExtension;
                        }

                        // The FileNameChanged value reported is the one from the last attempt.
                        itemCreated = m_objMailToPDFConverter.SaveMail(p_Params, out filepath,out  bool FileNameChanged, diskFullContinue);
                        if (!itemCreated && DiskFullContinue)
                            itemCreated = m_objMailToPDFConverter.SaveMail(p_Params, out filepath, out FileNameChanged, diskFullContinue);

                        if (!itemCreated)
                        {
                            created = false;
                        }

                        //Collecting Item Info

                        mailItem = (Mail)p_Params.objGenericMsgItem;
                        f_InfoObj.Subject = mailItem.Subject;
                        f_InfoObj.Type = TORTEZA.Writer.ItemType.Mail;
                        f_InfoObj.EmlPath = mailItem.m_strEMLFilePath;
                        f_InfoObj.SavedFilePath = filepath;
                        f_InfoObj.OriginalFilePath = s_OriginalPDFFilePath;
                        f_InfoObj.FileNameChanged = FileNameChanged;
                        // Any null link in this ID chain throws. The catch below then logs it,
                        // leaving f_InfoObj only partly filled.
                        f_InfoObj.ReaderID = mailItem.m_objMail_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        if (p_Params.pdfPageDetails.CreateSingle_PDF)
                            Merge_PdfFileName = p_Params.pdfPageDetails.MergPDFFileName;
                        break;
                    case "torteza.sysmessagingitems.appointmentitem":

                        // Same save, retry and info pattern as mail, without the original path or
                        // the file-name-changed flag.
                        itemCreated = m_objCalToPDFConverter.SaveCalendar(p_Params, out filepath, diskFullContinue);
                        if (itemCreated == false)
                            if (DiskFullContinue)
                                itemCreated = m_objCalToPDFConverter.SaveCalendar(p_Params, out filepath, diskFullContinue);

                        if (itemCreated == false)
                        {
                            created = false;
                        }

                        //Collecting Item Info
                        objAppointment = (AppointmentItem)p_Params.objGenericMsgItem;
                        f_InfoObj.Subject = objAppointment.Subject;
                        f_InfoObj.Type = TORTEZA.Writer.ItemType.Calendar;
                        f_InfoObj.EmlPath = null;
                        f_InfoObj.SavedFilePath = filepath;
                        f_InfoObj.ReaderID = objAppointment.Appointment_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        if (p_Params.pdfPageDetails.CreateSingle_PDF)
                            Merge_PdfFileName = p_Params.pdfPageDetails.MergPDFFileName;
                        break;
                    case "torteza.sysmessagingitems.contactitem":
                        itemCreated = m_objContactToPDFConverter.SaveContact(p_Params,out filepath, diskFullContinue);
                        if (itemCreated == false)
                            if (DiskFullContinue)
                                itemCreated = m_objContactToPDFConverter.SaveContact(p_Params, out filepath, diskFullContinue);

                        if (itemCreated == false)
                        {
                            created = false;
                        }

                        //Collecting Item Info
                        contactItem = (ContactItem)p_Params.objGenericMsgItem;
                        // The name from GetContactFileName is reported as the subject for a
                        // contact.
                        f_InfoObj.Subject = m_objMethods.GetContactFileName(contactItem); ;
                        f_InfoObj.Type = TORTEZA.Writer.ItemType.Contact;
                        f_InfoObj.EmlPath = null;
                        f_InfoObj.SavedFilePath = filepath;
                        f_InfoObj.ReaderID = contactItem.Contact_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        if (p_Params.pdfPageDetails.CreateSingle_PDF)
                            Merge_PdfFileName = p_Params.pdfPageDetails.MergPDFFileName;
                        break;
                    case "torteza.sysmessagingitems.journalitem":
                        itemCreated = m_objJournalToPDFConverter.SaveJournal(p_Params, out filepath,diskFullContinue);
                        if (itemCreated == false)
                            if (DiskFullContinue)
                                itemCreated = m_objJournalToPDFConverter.SaveJournal(p_Params, out filepath, diskFullContinue);

                        if (itemCreated == false)
                        {
                            created = false;
                        }

                        //Collecting Item Info
                        objJournalItem = (JournalItem)p_Params.objGenericMsgItem;
                        f_InfoObj.Subject = objJournalItem.Subject;
                        f_InfoObj.Type = TORTEZA.Writer.ItemType.Journal;
                        f_InfoObj.EmlPath = null;
                        f_InfoObj.SavedFilePath = filepath;
                        f_InfoObj.ReaderID = objJournalItem.Journal_ID.m_objFolderID.m_objMailboxId.m_strReaderID ;
                        if (p_Params.pdfPageDetails.CreateSingle_PDF)
                            Merge_PdfFileName = p_Params.pdfPageDetails.MergPDFFileName;
                        break;
                    case "torteza.sysmessagingitems.noteitem":
                        itemCreated = m_objStickyNoteToPDFConverter.SaveStickyNotes(p_Params, out filepath, diskFullContinue);
                        if (itemCreated == false)
                            if (DiskFullContinue)
                                itemCreated = m_objStickyNoteToPDFConverter.SaveStickyNotes(p_Params, out filepath, diskFullContinue);

                        if (itemCreated == false)
                        {
                            created = false;
                        }

                        //Collecting Item Info
                        objNoteItem = (NoteItem)p_Params.objGenericMsgItem;
                        f_InfoObj.Subject = objNoteItem.Subject;
                        f_InfoObj.Type = TORTEZA.Writer.ItemType.Note;
                        f_InfoObj.EmlPath = null;
                        f_InfoObj.SavedFilePath = filepath;
                        f_InfoObj.ReaderID = objNoteItem.Note_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        if (p_Params.pdfPageDetails.CreateSingle_PDF)
                            Merge_PdfFileName = p_Params.pdfPageDetails.MergPDFFileName;
                        break;
                    case "torteza.sysmessagingitems.taskitem":
                        itemCreated = m_objTaskToPDFConverter.SaveTask(p_Params, out filepath, diskFullContinue);
                        if (itemCreated == false)
                            if (DiskFullContinue)
                                itemCreated = m_objTaskToPDFConverter.SaveTask(p_Params, out filepath, diskFullContinue);

                        if (itemCreated == false)
                        {
                            created = false;
                        }

                        //Collecting Item Info
                        objTaskItem = (TaskItem)p_Params.objGenericMsgItem;
                        f_InfoObj.Subject = objTaskItem.Subject;
                        f_InfoObj.Type = TORTEZA.Writer.ItemType.Task;
                        f_InfoObj.EmlPath = null;
                        f_InfoObj.SavedFilePath = filepath;
                        f_InfoObj.ReaderID = objTaskItem.Task_ID.m_objFolderID.m_objMailboxId.m_strReaderID;
                        if (p_Params.pdfPageDetails.CreateSingle_PDF)
                            Merge_PdfFileName = p_Params.pdfPageDetails.MergPDFFileName;
                        break;
                }
                #endregion
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("PDFManager->Add :: " + e.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + e.StackTrace);
            }

            #region Merging
            //create single pdf start
            if (p_Params.pdfPageDetails.CreateSingle_PDF)
            {
                // Runs after every item and outside the try, so an exception here, such as
                // DirectoryNotFoundException for a missing destination, goes to the caller. A
                // merge happens only when the folder's top level holds more than one PDF: two
                // files merge, one does not. If the item's case threw before setting
                // Merge_PdfFileName, the previous item's value is used.
                if (Directory.GetFiles(p_Params.DestinationFolderPath, "*.pdf", SearchOption.TopDirectoryOnly).Length > 1)
                {
                    // Leading backslashes are trimmed from the merge file name, so "\All" becomes
                    // "All".
                    Methods.Merge_Multiple_Pdf(p_Params.DestinationFolderPath, p_Params.pdfPageDetails.SaveAttachOnPin, Merge_PdfFileName.TrimStart(new char[] { '\\' }));
                }
            }
            #endregion
            //create single pdf end

            mailItem = null;
            objAppointment = null;
            contactItem = null;
            objJournalItem = null;
            objNoteItem = null;
            objTaskItem = null;
        }

        public override Guid GetWriterID()
        {
            return m_guid;
        }
        /// <summary>
        /// Does nothing; the converters and their event subscriptions stay as they are.
        /// </summary>
        public override void Release()
        { }

        private string m_DestinationFolderPath;
        private Guid m_guid;

        /// <summary>
        /// Checks the license file in the application's startup folder with IsValidAsposeLicense
        /// and returns that result; any exception is logged and false is returned. StartupPath
        /// comes from System.Windows.Forms, so this needs that assembly at run time.
        /// </summary>
        public bool ValidateLic()
        {

            FileProtectionAsposePDF fileProtection = new FileProtectionAsposePDF();
            string licPath = null;
            string s1 = null;
            bool expVal = false;
            try
            {

                licPath = System.Windows.Forms.Application.StartupPath + @"\unis000.dat";
                expVal = fileProtection.IsValidAsposeLicense(licPath);

                return expVal;
            }
            catch (Exception e)
            {
                MessageClass.ObjLogger.Error("PDFManager ===>  ValidateLic  :: " + e.Message);
                MessageClass.ObjLogger.Error("StackTrace :: " + e.StackTrace);
            }
            return expVal;

        }
    }
}
