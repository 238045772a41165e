/*
 * Tests how attachments are appended to the PDF written for a mail or item: attachments that can
 * be converted add pages after the item's own, others are embedded as files, and nested mails are
 * followed into their bodies and attachments. Most tests build an EML or item in a fresh folder,
 * pass it through TestHost's Writer.AddItem with SaveAttachAsAppend, and inspect the single saved
 * PDF with TestSupport's text, image and embedded-file readers. Others call Methods, one
 * non-public member by reflection, or ConvertToPDF's merge and conversion helpers directly.
 * Several end by opening an output with FileShare.None, so they fail while that file is still held
 * open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace PDFWriter.Tests
{
    public class AppendTests
    {
        /// <summary>
        /// Fixtures are read from a Data folder under the test's base directory, so they must be
        /// copied to the build output; a missing one throws before the test runs anything.
        /// </summary>
        static byte[] Data(string name) => File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));

        /// <summary>
        /// A small PNG kept inline as base64; it is internal so other tests in the assembly can
        /// reuse it.
        /// </summary>
        internal static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAACgAAAAUCAIAAABwJOjsAAAAJElEQVR4nGM4ISc3IIhh1OJRi0ctHrV41OJRi0ctHrV45FgMAFLhLK5mrmiuAAAAAElFTkSuQmCC");

        static byte[] Zip()
        {
            using (var stream = new MemoryStream())
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                using (var writer = new StreamWriter(archive.CreateEntry("inside.txt").Open()))
                    writer.Write("zipped");
                // The archive must be disposed before ToArray, because a ZipArchive writes its
                // central directory only on dispose; disposing it also closes the MemoryStream,
                // which is fine since ToArray still works on a closed MemoryStream.
                return stream.ToArray();
            }
        }

        [Fact]
        public void Append_AddsPagesForEachConvertibleAttachmentAfterTheMailAndEmbedsTheRest()
        {
            string destination = TestSupport.NewFolder();
            string folder = TestSupport.NewFolder();
            string inner = TestSupport.WriteEml(folder, "Inner mail", "frank@example.org", "Inner body.", ("inner-note.txt", Encoding.UTF8.GetBytes("Inner attachment text")));
            // A .msg attachment is made by converting a second EML with MailManipulator into
            // forwarded.msg, whose bytes are attached below next to the raw bytes of the inner
            // EML.
            var msgMail = new TORTEZA.SysMessagingItems.Mail { m_strEMLFilePath = TestSupport.WriteEml(folder, "Msg mail", "hank@example.org", "Msg inner body.") };
            string msg = Path.Combine(folder, "forwarded.msg");
            new TORTEZA.MessagingHelper.MailManipulator().convertEmailItemToMsg(ref msgMail, msg, folder);
            // Eight of these attachments can be turned into pages; archive.zip and the zero-byte
            // empty.txt cannot, so they are expected among the embedded files instead.
            string eml = TestSupport.WriteEml(folder, "Everything", "gina@example.org", "Outer body.",
                ("report.docx", Data("report.docx")), ("figures.xlsx", Data("figures.xlsx")), ("deck.pptx", Data("deck.pptx")),
                ("notes.txt", Encoding.UTF8.GetBytes("Text attachment line")), ("pic.png", Png), ("scan.pdf", TestSupport.OnePagePdf("Scanned page text")),
                ("forwarded.eml", File.ReadAllBytes(inner)), ("forwarded.msg", File.ReadAllBytes(msg)), ("archive.zip", Zip()), ("empty.txt", new byte[0]));
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Everything", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", SaveAttachAsAppend = true }));

            string pdf = Assert.Single(host.Successes).SavedFilePath;
            // The extracted text is split at form feeds into pages, and the outer body must be on
            // the first one, so attachments may only follow it.
            string[] pages = TestSupport.PdfText(pdf).Split('\f');
            Assert.Contains("Outer body.", pages[0]);
            // The first three strings must be inside the docx, xlsx and pptx fixtures; the rest
            // come from attachments built here, including both nested mails' bodies and the inner
            // mail's own attachment.
            foreach (string text in new[] { "Word attachment text", "Sheet cell text", "Slide attachment text", "Text attachment line", "Inner body.", "Inner attachment text", "Msg inner body.", "Scanned page text" })
                Assert.Contains(pages.Skip(1), page => page.Contains(text));
            // The PNG carries no text, so its page is found through pdfimages' image listing; the
            // path's backslashes are turned into slashes before quoting.
            Assert.Contains("image", TestSupport.Run("pdfimages", "-list \"" + pdf.Replace('\\', '/') + "\""));
            // The keys are sorted so the check does not depend on embedding order, and the exact
            // list means no convertible attachment was embedded as well.
            Assert.Equal(new[] { "archive.zip", "empty.txt" }, TestSupport.EmbeddedFiles(pdf).Keys.OrderBy(k => k));
        }
    
        [Fact]
        public void MsgToHtml_ReportsAFailedRenderingOfTheConvertedMail()
        {
            // No host call makes the converted mail fail, so the rendering is called directly with a
            // temp folder that cannot be made, where the mail's attachment cannot be saved.
            string folder = TestSupport.NewFolder();
            var msgMail = new TORTEZA.SysMessagingItems.Mail { m_strEMLFilePath = TestSupport.WriteEml(folder, "With file", "hank@example.org", "Body.", ("notes.txt", Encoding.UTF8.GetBytes("notes"))) };
            string msg = Path.Combine(folder, "mail.msg");
            new TORTEZA.MessagingHelper.MailManipulator().convertEmailItemToMsg(ref msgMail, msg, folder);
            var entry = TestSupport.MailParams(msgMail.m_strEMLFilePath, folder, "With file");

            // Since msg is a file, no folder can be created under it, so the rendering must return
            // false rather than throw.
            Assert.False(new Methods()._GenerateHtmlForEmail(out string html, msg, entry, Path.Combine(msg, "temp"), true));
        }

        [Fact]
        public void Append_KeepsEachAttachmentOfAnEmbeddedMailWhenTwoShareABaseName()
        {
            string destination = TestSupport.NewFolder();
            string folder = TestSupport.NewFolder();
            string inner = TestSupport.WriteEml(folder, "Minutes", "frank@example.org", "Inner body.", ("minutes.txt", Encoding.UTF8.GetBytes("Minutes text")), ("minutes.png", Png));
            CreateParams entry = TestSupport.MailParams(TestSupport.WriteEml(folder, "Forward", "gina@example.org", "Outer body."), destination, "Forward", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", SaveAttachAsAppend = true });
            // The parsed attachment list is swapped for one embedded-message attachment pointing
            // at the inner EML; that mail's minutes.txt and minutes.png share the base name
            // minutes, and both must reach the PDF.
            entry.objGenericMsgItem.Attachments = new System.Collections.ArrayList { new TORTEZA.SysMessagingItems.Attachment { FileName = "Minutes.eml", Extension = ".eml", IsEmbeded = true, EmbeddedMessage = new TORTEZA.SysMessagingItems.Mail { m_strEMLFilePath = inner } } };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, entry);

            string pdf = Assert.Single(host.Successes).SavedFilePath;
            Assert.Contains("Minutes text", TestSupport.PdfText(pdf));
            Assert.Contains("image", TestSupport.Run("pdfimages", "-list \"" + pdf.Replace('\\', '/') + "\""));
        }

        [Fact]
        public void Append_AddsEveryOneOfThreeAttachmentsWithTheSameName()
        {
            string destination = TestSupport.NewFolder();
            var task = new TORTEZA.SysMessagingItems.TaskItem { Subject = "Notes", HTMLBody = "<p>Task body.</p>", Attachments = new System.Collections.ArrayList() };
            foreach (string text in new[] { "First note text", "Second note text", "Third note text" })
                task.Attachments.Add(new TORTEZA.SysMessagingItems.Attachment { FileName = "notes.txt", Extension = ".txt", AsArray = Encoding.UTF8.GetBytes(text) });
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(task, destination, "Notes", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", SaveAttachAsAppend = true }));

            string pdfText = TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath);
            foreach (string text in new[] { "First note text", "Second note text", "Third note text" })
                Assert.Contains(text, pdfText);
        }

        [Fact]
        public void Append_PutsAnImageOnAPageOfTheConfiguredSize()
        {
            string destination = TestSupport.NewFolder();
            var settings = new PDFSettings2 { Paper_Size = "A3", Paper_Orientation = "Portrait", SaveAttachAsAppend = true };
            var task = new TORTEZA.SysMessagingItems.TaskItem { Subject = "Picture", HTMLBody = "<p>Task body.</p>", Attachments = new System.Collections.ArrayList
                { new TORTEZA.SysMessagingItems.Attachment { FileName = "pic.png", Extension = ".png", AsArray = Png } } };
            var host = new TestHost(destination);
            // The same PNG is also converted directly by ConvertImgToPDF into a separate file, so
            // the page size is checked on both paths.
            string png = Path.Combine(TestSupport.NewFolder(), "pic.png"), pdf = Path.ChangeExtension(png, ".pdf");
            File.WriteAllBytes(png, Png);

            host.Writer.AddItem(null, TestSupport.ItemParams(task, destination, "Picture", settings));
            new Methods().ConvertImgToPDF(png, pdf, TestSupport.ItemParams(task, destination, "Picture", settings));

            // A3 portrait is 297 by 420 mm, which pdfinfo shows as 842 x 1191 points; with -f 2 -l
            // 2 it prints a line for page 2, the image page after the task body.
            Assert.Contains("842 x 1191", TestSupport.Run("pdfinfo", "-f 2 -l 2 \"" + Assert.Single(host.Successes).SavedFilePath.Replace('\\', '/') + "\"").Split('\n').First(l => l.StartsWith("Page    2 size:")));
            Assert.Contains("842 x 1191", TestSupport.Run("pdfinfo", "\"" + pdf + "\"").Split('\n').First(l => l.StartsWith("Page size:")));
        }

        [Fact]
        public void Append_AnImageThatFailsToLoadLeavesItsPdfUnlocked()
        {
            string folder = TestSupport.NewFolder();
            string png = Path.Combine(folder, "broken.png"), pdf = Path.Combine(folder, "broken.pdf");
            File.WriteAllBytes(png, Encoding.UTF8.GetBytes("not an image"));

            Assert.False(new Methods().ConvertImgToPDF_new(png, pdf, TestSupport.ItemParams(new TORTEZA.SysMessagingItems.TaskItem(), folder, "broken")));

            // FileMode.Open throws if the PDF is missing, so the failed conversion must still
            // leave its output file, and FileShare.None fails while another handle still holds it.
            using (File.Open(pdf, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        /// <summary>The EML append that no host run reaches, called twice on one Methods as two mails would.</summary>
        [Fact]
        public void Append_FromEml_MergesASecondMailToo()
        {
            var methods = new Methods();
            // GetMethod by name alone throws AmbiguousMatchException if several non-public
            // instance overloads are called AppendAttach, and gives null if there is none.
            var append = typeof(Methods).GetMethod("AppendAttach", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (string subject in new[] { "First", "Second" })
            {
                string folder = TestSupport.NewFolder(), pdf = Path.Combine(folder, subject + ".pdf");
                File.WriteAllBytes(pdf, TestSupport.OnePagePdf(subject + " body"));
                var entry = TestSupport.MailParams(TestSupport.WriteEml(folder, subject, "gina@example.org", "Body.", ("data.bin", new byte[] { 1, 2, 3 })), folder, subject);

                string merged = (string)append.Invoke(methods, new object[] { false, pdf, entry });

                // IsType fails on a null result, so both calls must return the merged file's path;
                // the second call checks that the first left nothing on the shared instance that
                // breaks it.
                Assert.Contains(subject + " body", TestSupport.PdfText(Assert.IsType<string>(merged)));
            }
        }

        [Fact]
        public void Append_AddsTheAttachmentPagesAfterAnItem()
        {
            string destination = TestSupport.NewFolder();
            var attachment = new TORTEZA.SysMessagingItems.Attachment { FileName = "notes.txt", Extension = ".txt", AsArray = Encoding.UTF8.GetBytes("Task attachment text") };
            byte[] mail = File.ReadAllBytes(TestSupport.WriteEml(TestSupport.NewFolder(), "Inner mail", "frank@example.org", "Inner mail body."));
            var mailFile = new TORTEZA.SysMessagingItems.Attachment { FileName = "inner.eml", Extension = ".eml", AsArray = mail };
            // The EML is attached as plain bytes without IsEmbeded, unlike the embedded-message
            // case above.
            var task = new TORTEZA.SysMessagingItems.TaskItem { Subject = "Review", HTMLBody = "<p>Task body.</p>", Attachments = new System.Collections.ArrayList { attachment, mailFile } };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(task, destination, "Review", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", SaveAttachAsAppend = true }));

            string pdf = Assert.Single(host.Successes).SavedFilePath;
            string[] pages = TestSupport.PdfText(pdf).Split('\f');
            Assert.Contains("Task body.", pages[0]);
            // Page index 1 is the page right after the short task body, so the text attachment,
            // first in the list, must come first among the appended pages.
            Assert.Contains("Task attachment text", pages[1]);
            Assert.Contains(pages.Skip(1), page => page.Contains("Inner mail body."));
            Assert.Empty(TestSupport.EmbeddedFiles(pdf));
        }

        static string Pdf(string folder, string name, string text)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, TestSupport.OnePagePdf(text));
            return path;
        }

        [Fact]
        public void MergeWithWriterParams_KeepsTheInputsWhenTheOutputCannotBeCreated()
        {
            string folder = TestSupport.NewFolder();
            string mail = Pdf(folder, "mail.pdf", "Mail page");

            // The output's parent folder is never created, so the merge cannot write; only the
            // survival of the input is checked.
            new ConvertToPDF().MergeWithWriterParams(new List<string> { mail }, Path.Combine(folder, "missing", "merged.pdf"), new CreateParams());

            Assert.True(File.Exists(mail));
        }

        [Fact]
        public void MergePDFFiles_WithoutPageDetails_MergesTheFiles()
        {
            string folder = TestSupport.NewFolder();
            string merged = Path.Combine(folder, "merged.pdf");

            Assert.True(new ConvertToPDF().MergePDFFiles(Pdf(folder, "first.pdf", "First page"), new[] { Pdf(folder, "second.pdf", "Second page") }, merged, new CreateParams()));
            Assert.Contains("Second page", TestSupport.PdfText(merged));
        }

        [Fact]
        public void MergeFiles_TakesAnyNumberOfSourcesSkipsBlanksAndReleasesTheOutputOnABadSource()
        {
            string folder = TestSupport.NewFolder();
            string one = Path.Combine(folder, "one.pdf"), three = Path.Combine(folder, "three.pdf"), bad = Path.Combine(folder, "bad.pdf"), text = Path.Combine(folder, "note.txt");
            string a = Pdf(folder, "a.pdf", "Page A"), b = Pdf(folder, "b.pdf", "Page B"), c = Pdf(folder, "c.pdf", "Page C");
            File.WriteAllText(text, "not a pdf");
            var converter = new ConvertToPDF();

            Assert.True(converter.MergeFiles(one, new[] { a }, null));
            Assert.True(converter.MergeFiles(three, new[] { a, "", b, c }, new PDFSettings2 { Paper_Size = "A4" }));
            // Only non-blank pieces are counted, since splitting at form feeds can leave an empty
            // piece after the last page; the empty source string was skipped, giving three.
            Assert.Equal(3, TestSupport.PdfText(three).Split('\f').Count(page => page.Trim().Length > 0));
            Assert.False(converter.MergeFiles(bad, new[] { a, text }, null));
            // A text file among the sources makes the merge fail, yet bad.pdf must exist and be
            // released, checked by an exclusive open.
            using (new FileStream(bad, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void ConvertImageAndTextToPDF_ReturnFalseAndReleaseTheOutputWhenNoPageIsWritten()
        {
            string folder = TestSupport.NewFolder();
            string picture = Path.Combine(folder, "pic.png"), picturePdf = Path.Combine(folder, "pic.pdf"), textPdf = Path.Combine(folder, "text.pdf");
            File.WriteAllText(picture, "not an image");

            // Text that is not an image, and an empty text, each give no page, so both conversions
            // return false; their outputs must still exist and be released.
            Assert.False(new ConvertToPDF().ConvertImageToPDF(picture, picturePdf));
            Assert.False(new ConvertToPDF().ConvertTextToPDF("", textPdf));
            using (new FileStream(picturePdf, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            using (new FileStream(textPdf, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }
    }
}
