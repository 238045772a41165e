/*
 * Tests the ways attachments are kept with a written PDF: embedded into it as files when
 * SaveAttachOnPin is set, saved beside it when SaveAttachAsOnDisk is set, and, for extensions on
 * the exclude list in the disk mode, put into the PDF instead. Most tests feed an EML or item
 * through TestHost's Writer.AddItem and read back the single success's embedded files or the
 * destination folder. Two call non-public Methods members by reflection for paths a host run does
 * not reach, so renaming those members or changing their parameters breaks these tests at run
 * time.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace PDFWriter.Tests
{
    public class AttachmentTests
    {
        /// <summary>
        /// Fixed contents compared byte for byte with what ends up embedded or on disk.
        /// </summary>
        static readonly byte[] Notes = Encoding.UTF8.GetBytes("meeting notes");
        static readonly byte[] Data = { 1, 2, 3, 4, 5 };

        static string Eml() => TestSupport.WriteEml(TestSupport.NewFolder(), "Budget", "dave@example.org", "See attachments.",
            ("notes.txt", Notes), ("data.bin", Data));

        /// <summary>
        /// Named File, this helper hides System.IO.File inside the class, which is why the tests
        /// spell out System.IO.File; the extension is derived from the name, so scan.pdf gives
        /// .pdf.
        /// </summary>
        static Attachment File(string name, byte[] bytes) => new Attachment { FileName = name, DisplayName = name, Extension = Path.GetExtension(name), AsArray = bytes };

        [Fact]
        public void Pin_EmbedsEachAttachmentOfAMailWithItsBytes()
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(Eml(), destination, "Budget", new PDFSettings2 { SaveAttachOnPin = true }));

            var embedded = TestSupport.EmbeddedFiles(Assert.Single(host.Successes).SavedFilePath);
            Assert.Equal(Notes, embedded["notes.txt"]);
            Assert.Equal(Data, embedded["data.bin"]);
        }

        [Fact]
        public void Pin_MailFileThatCannotBeRead_ReportsFailureAndWritesNoPdf()
        {
            string destination = TestSupport.NewFolder();
            string eml = Path.Combine(TestSupport.NewFolder(), "damaged.eml");
            System.IO.File.WriteAllBytes(eml, new byte[0]);
            // The mail object lists a readable attachment of its own, so the failure must come
            // from the zero-byte EML file itself.
            var mail = new Mail { m_strEMLFilePath = eml, Subject = "Damaged", Attachments = new ArrayList { File("notes.txt", Notes) } };
            var host = new TestHost(destination);

            // AddItem must return false, report no success and leave no PDF of any kind in the
            // destination.
            Assert.False(host.Writer.AddItem(null, TestSupport.ItemParams(mail, destination, "Damaged", new PDFSettings2 { SaveAttachOnPin = true })));

            Assert.Empty(host.Successes);
            Assert.Empty(Directory.GetFiles(destination, "*.pdf"));
        }

        /// <summary>The one-attachment pin that a worker thread would run, which no host run reaches.</summary>
        [Fact]
        public void Pin_OnAThread_ReplacesALongerFileAtTheFinalPath()
        {
            string folder = TestSupport.NewFolder();
            string source = Path.Combine(folder, "source.pdf"), final = Path.Combine(folder, "final.pdf"), notes = Path.Combine(folder, "notes.txt");
            System.IO.File.WriteAllBytes(source, TestSupport.OnePagePdf("Pinned page"));
            System.IO.File.WriteAllBytes(notes, Notes);
            // final is filled with 100000 characters, more than the result, so if it were
            // overwritten in place without truncating, the x tail would follow the PDF and the
            // trimmed text would not end with %%EOF.
            System.IO.File.WriteAllText(final, new string('x', 100000));
            // Looked up as a non-public static method with one object parameter, the shape a
            // ParameterizedThreadStart needs.
            var pin = typeof(Methods).GetMethod("AttachPDFOnPin", BindingFlags.NonPublic | BindingFlags.Static, null, new[] { typeof(object) }, null);

            pin.Invoke(null, new object[] { new ThreadParam { strPDFPath = source, strFinalPDFPath = final, AttachName = notes } });

            Assert.EndsWith("%%EOF", System.IO.File.ReadAllText(final).TrimEnd());
            // AttachName is a full path, yet the file is embedded under its bare name notes.txt.
            Assert.Equal(Notes, TestSupport.EmbeddedFiles(final)["notes.txt"]);
        }

        [Theory]
        [InlineData(".eml")]
        [InlineData(".msg")]
        public void Pin_WritesOutAnEmbeddedMailItemAndEmbedsIt(string extension)
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Forwarded", "erin@example.org", "Inner body.");
            // The attachment carries a parsed mail object rather than bytes, so pinning must first
            // write that mail out in the format its extension names.
            var embeddedMail = new Attachment { FileName = "Forwarded" + extension, Extension = extension, IsEmbeded = true, EmbeddedMessage = new Mail { m_strEMLFilePath = eml, Subject = "Forwarded" } };
            var task = new TaskItem { Subject = "Follow up", Attachments = new ArrayList { embeddedMail } };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(task, destination, "Follow up", new PDFSettings2 { SaveAttachOnPin = true }));

            byte[] written = TestSupport.EmbeddedFiles(Assert.Single(host.Successes).SavedFilePath)["Forwarded" + extension];
            // An .eml must be the original file byte for byte; a .msg is generated, so only its
            // leading signature bytes are checked.
            if (extension == ".eml")
                Assert.Equal(System.IO.File.ReadAllBytes(eml), written);
            else
                Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, written.Take(4).ToArray());
        }

        [Fact]
        public void OnDisk_WritesAMailsAttachmentsIntoAFolderNamedAfterThePdf()
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);
            // With createFolderforAttach the files go into a folder named after the PDF, Budget
            // here, and Subject+File Name joins subject and file name with an underscore: Budget
            // and notes.txt give Budget_notes.txt.
            var settings = new PDFSettings2 { SaveAttachAsOnDisk = true, createFolderforAttach = true, SaveAttachNamingCon = "Subject+File Name" };

            host.Writer.AddItem(null, TestSupport.MailParams(Eml(), destination, "Budget", settings));

            Assert.Equal(Notes, System.IO.File.ReadAllBytes(Path.Combine(destination, "Budget", "Budget_notes.txt")));
            Assert.Equal(Data, System.IO.File.ReadAllBytes(Path.Combine(destination, "Budget", "Budget_data.bin")));
        }

        [Fact]
        public void OnDisk_SavesAnAttachmentWithoutAnExtensionProperty()
        {
            string destination = TestSupport.NewFolder();
            // Extension is left null, so the saved name must come from FileName alone; without
            // createFolderforAttach the file goes into an Attachments folder under the
            // destination.
            var task = new TaskItem { Subject = "Plan", Attachments = new ArrayList { new Attachment { FileName = "notes.txt", AsArray = Notes } } };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(task, destination, "Plan", new PDFSettings2 { SaveAttachAsOnDisk = true, SaveAttachNamingCon = "File Name" }));

            Assert.Equal(Notes, System.IO.File.ReadAllBytes(Path.Combine(destination, "Attachments", "notes.txt")));
        }

        /// <summary>The native save named by the host's naming convention, which no host run reaches.</summary>
        [Fact]
        public void OnDisk_ConventionNamesNumberEachClashAndCompleteANameWithoutExtension()
        {
            string destination = TestSupport.NewFolder();
            var entry = TestSupport.MailParams(TestSupport.WriteEml(TestSupport.NewFolder(), "Same names", "dave@example.org", "Three notes.",
                ("notes.txt", Encoding.UTF8.GetBytes("one")), ("notes.txt", Encoding.UTF8.GetBytes("two")), ("notes.txt", Encoding.UTF8.GetBytes("three"))), destination, "Same names");
            // One NamingConvention with PropName Attachments and PType Property; as the asserts
            // show, the files then land directly in the destination under their own names.
            entry.AttachmentConventionObject = new AttachmentConvention { AttachmentNamingConventionProperties = new ArrayList { new NamingConvention { PropName = "Attachments", PType = "Property" } } };
            var save = typeof(Methods).GetMethod("saveAttachInNativeFormat", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(CreateParams), typeof(string), typeof(string) }, null);

            // The first call passes the mail's EML path; the second passes null with a fresh mail
            // whose attachment exists only in its list.
            save.Invoke(new Methods(), new object[] { entry, ((Mail)entry.objGenericMsgItem).m_strEMLFilePath, null });
            entry.objGenericMsgItem = new Mail { Attachments = new ArrayList { new Attachment { FileName = "readme", Extension = ".md", AsArray = Notes } } };
            save.Invoke(new Methods(), new object[] { entry, null, null });

            Assert.Equal("one", System.IO.File.ReadAllText(Path.Combine(destination, "notes.txt")));
            Assert.Equal("two", System.IO.File.ReadAllText(Path.Combine(destination, "notes(1).txt")));
            // Clashing names are numbered from 1 before the extension: the first notes.txt keeps
            // its name, the next two become notes(1).txt and notes(2).txt.
            Assert.Equal("three", System.IO.File.ReadAllText(Path.Combine(destination, "notes(2).txt")));
            // FileName readme has no extension, so Extension .md is added to it.
            Assert.Equal(Notes, System.IO.File.ReadAllBytes(Path.Combine(destination, "readme.md")));
        }

        [Fact]
        public void OnDisk_ExcludedExtensionsGoIntoThePdfInstead()
        {
            string destination = TestSupport.NewFolder();
            var task = new TaskItem { Subject = "Plan", Attachments = new ArrayList { File("notes.txt", Notes), File("scan.pdf", TestSupport.OnePagePdf("Scanned page text")), File("data.bin", Data) } };
            var entry = TestSupport.ItemParams(task, destination, "Plan", new PDFSettings2 { SaveAttachAsOnDisk = true, SaveAttachNamingCon = "File Name" });
            entry.AttachmentExtensionExcludeList = new System.Collections.Generic.List<string> { ".pdf", ".bin" };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, entry);

            string pdf = Assert.Single(host.Successes).SavedFilePath;
            // Only notes.txt reaches the disk; the excluded scan.pdf must show up as pages and
            // data.bin as an embedded file.
            Assert.Equal(new[] { "notes.txt" }, System.Array.ConvertAll(Directory.GetFiles(Path.Combine(destination, "Attachments")), Path.GetFileName));
            Assert.Equal(Notes, System.IO.File.ReadAllBytes(Path.Combine(destination, "Attachments", "notes.txt")));
            Assert.Contains("Scanned page text", TestSupport.PdfText(pdf));
            Assert.Equal(Data, TestSupport.EmbeddedFiles(pdf)["data.bin"]);
        }

        [Fact]
        public void OnDisk_AnExcludedMailGoesIntoThePdfWithEachOfItsAttachments()
        {
            string destination = TestSupport.NewFolder();
            string folder = TestSupport.NewFolder();
            string inner = TestSupport.WriteEml(folder, "Minutes", "frank@example.org", "Inner body.", ("minutes.txt", Encoding.UTF8.GetBytes("Minutes text")), ("minutes.pdf", TestSupport.OnePagePdf("Scanned minutes")));
            string eml = TestSupport.WriteEml(folder, "Forward", "gina@example.org", "Outer body.", ("forwarded.eml", System.IO.File.ReadAllBytes(inner)));
            var entry = TestSupport.MailParams(eml, destination, "Forward", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", SaveAttachAsOnDisk = true, SaveAttachNamingCon = "File Name" });
            // Excluding .eml puts the forwarded mail into the PDF, and the asserts need its body,
            // its text attachment and the page of its nested PDF.
            entry.AttachmentExtensionExcludeList = new System.Collections.Generic.List<string> { ".eml" };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, entry);

            string text = TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath);
            foreach (string part in new[] { "Inner body.", "Minutes text", "Scanned minutes" })
                Assert.Contains(part, text);
        }
    }
}
