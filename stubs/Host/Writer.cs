// Stand-in for the host program's writer SDK (TORTEZA.Writer): the writer interface, factory,
// base class with its events, and the parameter types the host hands to a writer.
using System;
using System.Collections;
using System.Collections.Generic;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;

namespace TORTEZA.Writer
{
    public enum Mode { WriteNormal, PDF }

    public class CreateWriterParams
    {
        public Mode objMode { get; set; }
        public string DestinationFolderPath { get; set; }
    }

    public interface IWriter
    {
        bool AddFolder(Folder p_objFolder);
        bool AddItem(Folder p_objFolder, CreateParams p_Params);
        bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems);
        bool AddFolderItems(Folder p_objFolder, CreateParams[] p_Params);
        Guid GetWriterID();
        void Release();
    }

    public interface IWriterFactory
    {
        IWriter CreateInstance(CreateWriterParams p_objParams);
    }

    public delegate void ExportItemHandler(ItemInfo p_objInfo);
    public delegate void ExportFileNameChangedHandler(ExportFileInfo p_objExportFileInfo);
    public delegate void ExportDriveFullHandler();

    /// <summary>Base class of the host's writers; the Raise methods raise the public events.</summary>
    public abstract class PDFWriter : IWriter
    {
        public event ExportItemHandler OnExportSuccess;
        public event ExportItemHandler OnExportFailure;
        public event ExportFileNameChangedHandler OnFileNameChanged;
        public event ExportDriveFullHandler OnExportDriveFull;

        /// <summary>The host's answer to a drive-full event: go on (true) or not.</summary>
        public bool DiskFullContinue { get; set; } = true;

        public abstract bool AddFolder(Folder p_objFolder);
        public abstract bool AddItem(Folder p_objFolder, CreateParams p_Params);
        public abstract bool AddFolderItems(Folder p_objFolder, GenericMessageItem[] p_objItems);
        public abstract bool AddFolderItems(Folder p_objFolder, CreateParams[] p_Params);
        public abstract Guid GetWriterID();
        public abstract void Release();

        protected void RaiseOnExportSuccess(ItemInfo p_objInfo) { OnExportSuccess?.Invoke(p_objInfo); }
        protected void RaiseOnExportFailure(ItemInfo p_objInfo) { OnExportFailure?.Invoke(p_objInfo); }
        protected void RaiseOnFileNameChanged(ExportFileInfo p_objExportFileInfo) { OnFileNameChanged?.Invoke(p_objExportFileInfo); }
        protected void RaiseOnExportDriveFull() { OnExportDriveFull?.Invoke(); }
    }

    public enum ItemType { Mail, Calendar, Contact, Journal, Note, Task }

    public class ItemInfo
    {
        public string Subject { get; set; }
        public ItemType Type { get; set; }
        public string EmlPath { get; set; }
        public string SavedFilePath { get; set; }
        public string OriginalFilePath { get; set; }
        public bool FileNameChanged { get; set; }
        public string ReaderID { get; set; }
        public string ErrorMsg { get; set; }
    }

    public class ExportFileInfo
    {
        public string OriginalFileName { get; set; }
        public string ChangedFileName { get; set; }
    }

    public class NamingConvention
    {
        public string PropName { get; set; }
        public object PType { get; set; }
        public string Format { get; set; }
    }

    public class AttachmentConvention
    {
        public ArrayList AttachmentNamingConventionProperties { get; set; }
        public string Delimiter { get; set; }
    }

    public class CreateParams
    {
        public GenericMessageItem objGenericMsgItem { get; set; }
        public string DestinationFolderPath { get; set; }
        public string DestinationFileNameWithoutExtension { get; set; }
        public string TempStorageFolderPath { get; set; }
        public string ShortFolderPath { get; set; }
        public string HtmlContent { get; set; }
        public PDFSettings pdfPageDetails { get; set; }
        public WatermarkDetails watermarkDetails { get; set; }
        public List<string> AttachmentExtensionExcludeList { get; set; }
        public AttachmentConvention AttachmentConventionObject { get; set; }
        public ArrayList AttachmentsName { get; set; }
        public Hashtable Properties { get; set; }
        public bool CreateSeperateFolderForAttachment { get; set; }
        public bool ShowSender { get; set; }
        public bool ShowReceiver { get; set; }
        public bool ShowCC { get; set; }
        public bool ShowSubject { get; set; }
        public bool ShowDate { get; set; }
        public bool ShowAttachment { get; set; }
        public bool ShowImages { get; set; }
        public bool ShowRfcHeaders { get; set; }
    }

    /// <summary>Stand-in for the product's licence-file check: it always refuses. No key exists.</summary>
    public class FileProtectionAsposePDF
    {
        public bool IsValidAsposeLicense(string p_licPath) { return false; }
    }

    /// <summary>Stand-in for the product's decoder of its encrypted settings files: decodes nothing.</summary>
    public class FileProtection
    {
        public string DecryptXMLFile(string p_path) { return null; }
    }
}
