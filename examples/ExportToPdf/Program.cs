// Example host: does the host program's part for the PDF writer plug-in. It reads a JSON job,
// creates the writer through PDFWriterFactory, prints every event the writer raises, mirrors the
// source folder, exports the items and releases the writer.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using PDFWriter;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;

namespace ExportToPdf
{
    /// <summary>
    /// Shape of the JSON job file; Json.NET maps its keys onto these properties.
    /// </summary>
    class Job
    {
        public string DestinationFolder { get; set; }
        public string SourceFolderPath { get; set; }
        public bool Batch { get; set; }
        public List<CreateParams> Items { get; set; }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            // Exit code 2 means a wrong argument count and 0 means the run finished; exceptions
            // are not caught, so they end the process.
            if (args.Length != 1)
            {
                Console.WriteLine("usage: ExportToPdf <job.json>");
                return 2;
            }
            string jobPath = Path.GetFullPath(args[0]);
            // Relative paths in the job, such as the destination and any EML file paths, then
            // resolve against the job file's folder.
            Environment.CurrentDirectory = Path.GetDirectoryName(jobPath);
            // TypeNameHandling.Auto lets an item name a derived message type through a $type key,
            // which the Mail check below relies on.
            Job job = JsonConvert.DeserializeObject<Job>(File.ReadAllText(jobPath), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            string destination = Path.GetFullPath(job.DestinationFolder);
            Directory.CreateDirectory(destination);

            // The cast to the concrete writer gives access to its events; they are subscribed
            // before any item is added, so no event is missed.
            var writer = (TORTEZA.Writer.PDFWriter)new PDFWriterFactory().CreateInstance(new CreateWriterParams { DestinationFolderPath = destination });
            writer.OnExportSuccess += info => Console.WriteLine("success: " + info.Subject + " -> " + info.SavedFilePath);
            writer.OnExportFailure += info => Console.WriteLine("failure: " + info.Subject + ": " + info.ErrorMsg);
            writer.OnFileNameChanged += info => Console.WriteLine("file name changed: " + info.OriginalFileName + " -> " + info.ChangedFileName);
            writer.OnExportDriveFull += () => Console.WriteLine("drive full");

            var folder = new Folder { m_folderPath = job.SourceFolderPath };
            writer.AddFolder(folder);
            // The source path is mirrored under the destination: "\Inbox\Sub\" becomes
            // "Inbox\Sub", then "Inbox/Sub" on Linux, then destination/Inbox/Sub.
            string itemFolder = Path.Combine(destination, job.SourceFolderPath.Trim('\\').Replace('\\', Path.DirectorySeparatorChar));
            foreach (CreateParams item in job.Items)
            {
                // Values the item already sets win; otherwise it gets the mirrored folder and its
                // own uniquely named temp folder.
                item.DestinationFolderPath = item.DestinationFolderPath ?? itemFolder;
                item.TempStorageFolderPath = item.TempStorageFolderPath ?? Path.Combine(Path.GetTempPath(), "ExportToPdf", Guid.NewGuid().ToString("N"));
                // The host reads a mail's attachments from its EML file.
                if (item.objGenericMsgItem is Mail mail && mail.Attachments == null)
                    mail.Attachments = new MailManipulator().GetAttachmentFromEml(mail.m_strEMLFilePath);
            }
            // Batch sends all items in one AddFolderItems call; otherwise each item goes through
            // AddItem in job order.
            if (job.Batch)
                writer.AddFolderItems(folder, job.Items.ToArray());
            else
                foreach (CreateParams item in job.Items)
                    writer.AddItem(folder, item);
            // Release comes only after every item has been added.
            writer.Release();
            return 0;
        }
    }
}
