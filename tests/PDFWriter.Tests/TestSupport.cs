/*
 * These helpers create fresh temporary folders, write EML files with MimeKit and build
 * CreateParams for mails and other items. They also run external PDF tools and return their
 * standard output as text. TestHost creates the writer through its factory, sets the static write
 * mode unless told not to, and records the writer's success, failure and rename events in lists
 * that the tests inspect.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MimeKit;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;

namespace PDFWriter.Tests
{
    /// <summary>Test-side helpers: folders, EML files, item parameters and PDF text.</summary>
    internal static class TestSupport
    {
        internal static string NewFolder()
        {
            // Each call makes a new folder under the system temp path with a GUID name, so tests
            // never share files; nothing here deletes the folders.
            string path = Path.Combine(Path.GetTempPath(), "pdfwriter-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Builds a mail from the given sender to a fixed reader with a fixed send time, the given
        /// text body and each attachment by name. It is written under a random GUID name in the
        /// folder, and the full path is returned.
        /// </summary>
        internal static string WriteEml(string folder, string subject, string from, string textBody, params (string Name, byte[] Data)[] attachments)
        {
            var message = new MimeMessage();
            message.From.Add(MailboxAddress.Parse(from));
            message.To.Add(MailboxAddress.Parse("reader@example.org"));
            message.Subject = subject;
            message.Date = new DateTimeOffset(2024, 5, 6, 7, 8, 9, TimeSpan.Zero);
            var builder = new BodyBuilder { TextBody = textBody };
            foreach (var attachment in attachments)
                builder.Attachments.Add(attachment.Name, attachment.Data);
            message.Body = builder.ToMessageBody();
            string path = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".eml");
            message.WriteTo(path);
            return path;
        }

        internal static CreateParams MailParams(string emlPath, string destination, string name, PDFSettings settings = null)
        {
            // The attachments are read back from the written EML, and a nested ID chain ending in
            // a reader ID is filled in, before the mail goes through ItemParams.
            var mail = new Mail { m_strEMLFilePath = emlPath, Subject = name, Attachments = new TORTEZA.MessagingHelper.MailManipulator().GetAttachmentFromEml(emlPath),
                m_objMail_ID = new ItemID { m_objFolderID = new FolderID { m_objMailboxId = new MailboxID { m_strReaderID = "reader-1" } } } };
            return ItemParams(mail, destination, name, settings);
        }

        /// <summary>
        /// Every entry gets its own new temp folder; with no settings given it uses A4 portrait.
        /// </summary>
        internal static CreateParams ItemParams(GenericMessageItem item, string destination, string name, PDFSettings settings = null)
        {
            return new CreateParams
            {
                objGenericMsgItem = item,
                DestinationFolderPath = destination,
                DestinationFileNameWithoutExtension = name,
                TempStorageFolderPath = NewFolder(),
                pdfPageDetails = settings ?? new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait" },
            };
        }

        internal static string Run(string program, string arguments)
        {
            // The program is started directly without the shell, with standard output redirected
            // so it can be read; standard error is not captured.
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child process while the test waits.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>The files embedded in a PDF, by name.</summary>
        internal static Dictionary<string, byte[]> EmbeddedFiles(string pdfPath)
        {
            string folder = NewFolder();
            // pdfdetach -saveall writes every embedded file into the new folder, and the
            // dictionary is then keyed by each file's name.
            Run("pdfdetach", "-saveall -o \"" + folder + "\" \"" + pdfPath.Replace('\\', '/') + "\"");
            var files = new Dictionary<string, byte[]>();
            foreach (string file in Directory.GetFiles(folder))
                files[Path.GetFileName(file)] = File.ReadAllBytes(file);
            return files;
        }

        /// <summary>A one-page PDF holding the given text.</summary>
        internal static byte[] OnePagePdf(string text)
        {
            using (var stream = new MemoryStream())
            {
                // GetInstance ties a PDF writer to the stream before Open; Close finishes the
                // document, so ToArray returns the complete file.
                var document = new iTextSharp.text.Document();
                iTextSharp.text.pdf.PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new iTextSharp.text.Paragraph(text));
                document.Close();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// -layout keeps the page layout, and the trailing "-" sends the text to standard output,
        /// which Run returns with form feeds between pages.
        /// </summary>
        internal static string PdfText(string pdfPath) => Run("pdftotext", "-layout \"" + pdfPath.Replace('\\', '/') + "\" -");
    }

    /// <summary>Does the host's part: creates the writer through the factory and records its events.</summary>
    internal sealed class TestHost
    {
        internal readonly TORTEZA.Writer.PDFWriter Writer;
        /// <summary>
        /// Filled in event order by the handlers wired in the constructor; nothing clears the
        /// lists, so each test builds its own host.
        /// </summary>
        internal readonly List<ItemInfo> Successes = new List<ItemInfo>();
        internal readonly List<ItemInfo> Failures = new List<ItemInfo>();
        internal readonly List<ExportFileInfo> Renames = new List<ExportFileInfo>();

        /// <param name="setWriteMode">The licence check refuses here, so the write mode stays None and
        /// nothing is exported; the tests begin behind the check by setting the mode themselves.</param>
        internal TestHost(string destination, bool setWriteMode = true)
        {
            // Created through the factory with only a destination folder, then cast to the
            // concrete writer type that the tests call.
            Writer = (TORTEZA.Writer.PDFWriter)new PDFWriterFactory().CreateInstance(new CreateWriterParams { DestinationFolderPath = destination });
            if (setWriteMode)
                Methods.pDFWriteMode = Methods.PDFWriteMode.PDFWriteWithAspose;
            Writer.OnExportSuccess += info => Successes.Add(info);
            Writer.OnExportFailure += info => Failures.Add(info);
            Writer.OnFileNameChanged += info => Renames.Add(info);
        }
    }
}
