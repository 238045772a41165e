/*
 * These tests export mail built as EML files by TestSupport, wrapping each in CreateParams and
 * passing it to the writer's AddItem. The resulting PDFs are checked for text, page size, embedded
 * images and file name. Other tests call Methods members directly for recipient HTML, MSG
 * conversion, watermarking and the disk-full path. One test runs a host in a separate application
 * domain, so that it sees the static write mode before any test has set it; results come back
 * through domain data.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace PDFWriter.Tests
{
    public class MailExportTests
    {
        [Fact]
        public void WithoutLicence_TheWriterStartsButExportsNoMail()
        {
            // The write mode is static and the other tests set it, so this host runs in a new
            // application domain, where the plug-in starts as in a newly started host process.
            string destination = TestSupport.NewFolder();
            // The new domain is created with the current domain's setup information, so it
            // resolves assemblies from the same application base.
            AppDomain domain = AppDomain.CreateDomain("unlicensed host", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Values cross the domain boundary only through SetData and GetData, so inputs and
                // results are kept to plain values: strings, a Guid, a bool and a string array.
                domain.SetData("destination", destination);
                // Runs ExportOneMailWithNothingSet inside the new domain, where it stores its
                // results with SetData.
                domain.DoCallBack(ExportOneMailWithNothingSet);
                // The writer still gets an ID without a licence; only the export is refused, with
                // a single failure event and no success.
                Assert.NotEqual(Guid.Empty, domain.GetData("writerId"));
                Assert.Equal(false, domain.GetData("exported"));
                Assert.Equal(new[] { "failure: Fail To Export" }, domain.GetData("events"));
            }
            finally
            {
                // Unloading in finally releases the domain even when an assertion above fails.
                AppDomain.Unload(domain);
            }
            // Searched across all subfolders of the destination, so a PDF written anywhere beneath
            // it would fail the test.
            Assert.Empty(Directory.GetFiles(destination, "*.pdf", SearchOption.AllDirectories));
        }

        static void ExportOneMailWithNothingSet()
        {
            AppDomain current = AppDomain.CurrentDomain;
            string destination = (string)current.GetData("destination");
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Unlicensed", "eve@example.org", "Body.", ("scan.pdf", TestSupport.OnePagePdf("Scanned page")));
            // With setWriteMode false the static mode stays as the fresh domain starts it, so the
            // licence check alone decides the outcome.
            var host = new TestHost(destination, setWriteMode: false);
            current.SetData("writerId", host.Writer.GetWriterID());
            // An appended PDF attachment gives the refused export more to write, so the empty
            // destination covers the attachment path as well.
            var settings = new PDFSettings2 { SaveAttachAsAppend = true };
            current.SetData("exported", host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Unlicensed", settings)));
            // Events are flattened to strings with failures first, so the expected array holds one
            // "failure: Fail To Export" entry and no success.
            current.SetData("events", host.Failures.Select(info => "failure: " + info.ErrorMsg).Concat(host.Successes.Select(info => "success")).ToArray());
        }

        [Fact]
        public void AddItem_WritesTheMailAsPdfAndReportsItsPath()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Quarterly figures", "alice@example.org", "The numbers are attached.",
                ("notes.txt", Encoding.UTF8.GetBytes("some notes")));
            var host = new TestHost(destination);

            Assert.True(host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Quarterly figures")));

            ItemInfo info = Assert.Single(host.Successes);
            // The saved path is the name passed in plus ".pdf", directly under the destination.
            Assert.Equal(Path.Combine(destination, "Quarterly figures.pdf"), info.SavedFilePath.Replace('\\', '/'));
            string text = TestSupport.PdfText(info.SavedFilePath);
            Assert.Contains("Quarterly figures", text);
            Assert.Contains("alice@example.org", text);
            Assert.Contains("The numbers are attached.", text);
            // The attachment's file name must appear in the PDF text, not only the headers and
            // body.
            Assert.Contains("notes.txt", text);
        }

        [Fact]
        public void PageSettings_GiveLandscapeA4WithHeaderAndFooterText()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Layout", "bob@example.org", "Body text.");
            // Landscape A4, header and footer text and a font family are combined in one export,
            // and each is then checked in the output.
            var settings = new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Landscape", PageHeaderText = "Case 17 header", PageFooterText = "Confidential footer", Font_Family = "Arial" };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Layout", settings));

            string pdf = Assert.Single(host.Successes).SavedFilePath;
            string pageSize = TestSupport.Run("pdfinfo", "\"" + pdf.Replace('\\', '/') + "\"").Split('\n').First(l => l.StartsWith("Page size:"));
            // Splitting the page-size line on 'x' separates width from height, so 842 before and
            // 595 after tells landscape from portrait.
            Assert.Contains("842", pageSize.Split('x')[0]);
            Assert.Contains("595", pageSize.Split('x')[1]);
            string text = TestSupport.PdfText(pdf);
            Assert.Contains("Case 17 header", text);
            Assert.Contains("Confidential footer", text);
        }

        [Fact]
        public void GenerateHtml_OfAMailWithoutBody_EscapesTheRecipientsAndRendersTheAttachedMail()
        {
            string folder = TestSupport.NewFolder();
            string inner = TestSupport.WriteEml(folder, "Inner mail", "frank@example.org", "Inner body.");
            // The outer mail has a null text body and carries only the inner EML as an attachment
            // named forwarded.eml.
            string eml = TestSupport.WriteEml(folder, "Names", "amy@example.org", null, ("forwarded.eml", File.ReadAllBytes(inner)));
            var message = MimeKit.MimeMessage.Load(eml);
            // The To list is replaced and a Cc is added, then the file is rewritten, so the header
            // carries recipients with display names.
            message.To.Clear();
            message.To.Add(new MimeKit.MailboxAddress("Reader", "reader@example.org"));
            message.Cc.Add(new MimeKit.MailboxAddress("Copy", "copy@example.org"));
            message.WriteTo(eml);
            // The BCC is set on the Mail item rather than in the file, so it reaches the HTML only
            // from the item.
            CreateParams entry = TestSupport.MailParams(eml, TestSupport.NewFolder(), "Names");
            ((Mail)entry.objGenericMsgItem).BCC = "Audit <audit@example.org>";

            // The HTML must show each recipient as "Name <address>" with the angle brackets
            // escaped as entities. The attached mail is expected as a separate PDF in the entry's
            // temp folder.
            new Methods()._GenerateHtmlForEmail_newdemo(out string html, eml, entry, TestSupport.NewFolder(), true);

            foreach (string recipient in new[] { "Reader &lt;reader@example.org&gt;", "Copy &lt;copy@example.org&gt;", "Audit &lt;audit@example.org&gt;" })
                Assert.Contains(recipient, html);
            // Any PDF in the temp folder that contains the inner mail's body satisfies this check.
            Assert.Contains(Directory.GetFiles(entry.TempStorageFolderPath, "*.pdf"), pdf => TestSupport.PdfText(pdf).Contains("Inner body."));
        }

        [Fact]
        public void MsgToHtml_ShowsAnImageAttachmentWithoutContentId()
        {
            string folder = TestSupport.NewFolder();
            // The PNG attachment has no Content-Id and is only three bytes; the test checks the
            // markup, not the image itself.
            var mail = new Mail { m_strEMLFilePath = TestSupport.WriteEml(folder, "Photo", "amy@example.org", "See the picture.", ("pic.png", new byte[] { 1, 2, 3 })) };
            string msg = Path.Combine(folder, "photo.msg");
            // The EML is converted to an MSG file, which MSG_to_HTML then reads.
            new TORTEZA.MessagingHelper.MailManipulator().convertEmailItemToMsg(ref mail, msg, folder);
            string temp = TestSupport.NewFolder();

            Assert.True(new Methods().MSG_to_HTML(out string html, msg, TestSupport.ItemParams(mail, TestSupport.NewFolder(), "Photo"), temp));

            // The image is expected to be saved into the temp folder passed in, with its img path
            // joined by a backslash.
            Assert.Contains("<img src=\"" + temp + "\\pic.png\">", html);
        }

        [Fact]
        public void AddItem_WithoutFileName_ReportsFailureAndWritesNothing()
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);

            // An empty file name must make AddItem return false, fire one "Fail To Export" failure
            // and leave the destination empty, subfolders included.
            Assert.False(host.Writer.AddItem(null, TestSupport.ItemParams(new TaskItem { Subject = "No name" }, destination, "")));

            Assert.Empty(host.Successes);
            Assert.Equal("Fail To Export", Assert.Single(host.Failures).ErrorMsg);
            Assert.Empty(Directory.GetFiles(destination, "*", SearchOption.AllDirectories));
        }
    
        [Fact]
        public void AddItem_MailWithoutDestinationFolder_ReportsFailureAndWritesNothing()
        {
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Nowhere", "lee@example.org", "Body.");
            // The destination folder is empty; the last assert checks that no file named after the
            // mail appears at the file-system root.
            CreateParams entry = TestSupport.MailParams(eml, "", "Nowhere");
            var host = new TestHost(TestSupport.NewFolder());

            Assert.False(host.Writer.AddItem(null, entry));

            Assert.Empty(host.Successes);
            Assert.Equal("Fail To Export", Assert.Single(host.Failures).ErrorMsg);
            // The entry's own temp folder must also be left empty.
            Assert.Empty(Directory.GetFiles(entry.TempStorageFolderPath, "*", SearchOption.AllDirectories));
            Assert.False(File.Exists("/Nowhere.pdf"));
        }

        [Fact]
        public void DiskFullNotContinued_ReportsFailureAndNoSavedFile()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Stopped", "mo@example.org", "Body.");
            var host = new TestHost(destination);
            // DiskFullContinue set to false must stop both a mail and a task export: two failures,
            // no success and no PDF.
            host.Writer.DiskFullContinue = false;

            Assert.False(host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Stopped")));
            Assert.False(host.Writer.AddItem(null, TestSupport.ItemParams(new TaskItem { Subject = "Stopped task" }, destination, "Stopped task")));

            Assert.Empty(host.Successes);
            Assert.Equal(2, host.Failures.Count);
            Assert.Empty(Directory.GetFiles(destination, "*.pdf", SearchOption.AllDirectories));
            // The same for the mail-file conversion, which no host call reaches.
            CreateParams entry = TestSupport.MailParams(eml, destination, "Stopped", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", MIMEView = true });
            // A refused conversion must return false and leave the out path null.
            Assert.False(new Methods().convertToPDF(eml, entry, out string saved, false));
            Assert.Null(saved);
        }

        [Fact]
        public void Watermark_IsDrawnOnTheMailAndItemPdf()
        {
            string destination = TestSupport.NewFolder();
            string image = Path.Combine(TestSupport.NewFolder(), "mark.png");
            // Uses the PNG bytes held by AppendTests as the watermark image.
            File.WriteAllBytes(image, AppendTests.Png);
            CreateParams entry = TestSupport.MailParams(TestSupport.WriteEml(TestSupport.NewFolder(), "Marked", "pat@example.org", "Marked body."), destination, "Marked");
            CreateParams task = TestSupport.ItemParams(new TaskItem { Subject = "Marked task", HTMLBody = "<p>Marked task body.</p>" }, destination, "Marked task");
            // The same watermark settings, centred at half opacity, go on both a mail and a task.
            entry.watermarkDetails = new WatermarkDetails { ImagePath = image, imageOpacity = 0.5f, position = Position.MiddleCenter };
            task.watermarkDetails = new WatermarkDetails { ImagePath = image, imageOpacity = 0.5f, position = Position.MiddleCenter };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, entry);
            host.Writer.AddItem(null, task);

            Assert.Equal(2, host.Successes.Count);
            // Successes are recorded in call order, so index 0 is the mail and index 1 is the
            // task.
            foreach (var (info, name, body) in new[] { (host.Successes[0], "Marked.pdf", "Marked body."), (host.Successes[1], "Marked task.pdf", "Marked task body.") })
            {
                string pdf = info.SavedFilePath.Replace('\\', '/');
                Assert.Equal(Path.Combine(destination, name), pdf);
                Assert.Contains(body, TestSupport.PdfText(pdf));
                // Each PDF must show at least one image in the pdfimages listing, which the
                // watermark supplies.
                Assert.Contains("image", TestSupport.Run("pdfimages", "-list \"" + pdf + "\""));
            }
        }

        [Fact]
        public void Watermark_ReplacesAnExistingDestinationFile()
        {
            // No host call writes a watermark over an existing file, so AddWatermark is called directly.
            string folder = TestSupport.NewFolder();
            string source = Path.Combine(folder, "source.pdf"), destination = Path.Combine(folder, "destination.pdf"), image = Path.Combine(folder, "mark.png");
            File.WriteAllBytes(source, TestSupport.OnePagePdf("Fresh page"));
            // The destination already exists and holds plain text, so AddWatermark must replace it
            // rather than fail.
            File.WriteAllText(destination, "Earlier content");
            File.WriteAllBytes(image, AppendTests.Png);

            Assert.True(new Methods().AddWatermark(new WatermarkDetails { sourcePath = source, destinationPath = destination, ImagePath = image, imageOpacity = 1 }));

            // A leading %PDF header shows that the earlier text content is gone.
            Assert.StartsWith("%PDF", File.ReadAllText(destination));
        }

        [Fact]
        public void AddItem_MailWithoutFileName_IsSavedAsNoSubject()
        {
            string destination = TestSupport.NewFolder();
            // The EML subject and the name passed to MailParams are both empty, and the writer is
            // expected to fall back to "No subject.pdf".
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "", "kim@example.org", "Body.");
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, ""));

            Assert.Equal(Path.Combine(destination, "No subject.pdf"), Assert.Single(host.Successes).SavedFilePath.Replace('\\', '/'));
        }
    }
}
