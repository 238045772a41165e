/*
 * These tests cover steps that run after the main render: the MIME header page, merging, Bates
 * numbering with date stamps, and combining several mails into one PDF. They export through a
 * TestHost and read results with pdftotext, which separates pages with form feeds, so page checks
 * split the text on '\f'. LongTask and BatesSettings build inputs shared by several tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace PDFWriter.Tests
{
    public class PostStepTests
    {
        static TaskItem LongTask(string subject, int paragraphs) =>
            new TaskItem { Subject = subject, HTMLBody = string.Concat(Enumerable.Range(1, paragraphs).Select(i => "<p>Line " + i + "</p>")) };

        /// <summary>
        /// A4 portrait with Bates numbering on; passing null leaves numbering enabled without its
        /// settings, which the failure test relies on.
        /// </summary>
        static PDFSettings2 BatesSettings(PdfBatesNumber bates) =>
            new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", BatesNumbering = true, PdfBatesNum = bates };

        [Fact]
        public void MimeView_AppendsAPageWithTheMailHeaders()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Header check", "ivy@example.org", "Body.");
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Header check", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", MIMEView = true }));

            // pdftotext ends every page with a form feed, so the last split element is empty and
            // the header page is the one before it.
            string[] pages = TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath).Split('\f');
            string headerPage = pages[pages.Length - 2];
            Assert.Contains("From: ivy@example.org", headerPage);
            Assert.Contains("Subject: Header check", headerPage);
            Assert.Contains("Message-Id:", headerPage, StringComparison.OrdinalIgnoreCase);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MimeView_ShowsHeaderMarkupAsText(bool fromFile)
        {
            // From the mail file's raw headers, or from the stored header when there is no file.
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Markup", "ivy@example.org", "Body.");
            // The header value contains a closing xmp tag and an h1; finding it verbatim in the
            // PDF text means it was shown as text, not parsed as markup.
            const string note = "X-Note: </xmp><h1>Shouted</h1>";
            // The note is prepended as the first header line of the EML file.
            File.WriteAllText(eml, note + "\r\n" + File.ReadAllText(eml));
            CreateParams entry = TestSupport.MailParams(eml, destination, "Markup", new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", MIMEView = true });
            // Without a file path the writer has only TransportMessageHeader, which carries the
            // same markup header.
            if (!fromFile)
            {
                ((Mail)entry.objGenericMsgItem).TransportMessageHeader = "From: ivy@example.org\r\nSubject: Markup\r\n" + note + "\r\n";
                ((Mail)entry.objGenericMsgItem).m_strEMLFilePath = null;
            }
            var host = new TestHost(destination);

            host.Writer.AddItem(null, entry);

            Assert.Contains(note, TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath));
        }

        [Fact]
        public void Merge_CutsALargerOldOutputAndRemovesItOnABadInput()
        {
            string folder = TestSupport.NewFolder();
            string page = Path.Combine(folder, "page.pdf"), text = Path.Combine(folder, "note.txt"), merged = Path.Combine(folder, "merged.pdf");
            File.WriteAllBytes(page, TestSupport.OnePagePdf("Merged page"));
            File.WriteAllText(text, "not a pdf");
            // An existing 100,000-byte zero-filled output is larger than a one-page merge result,
            // so a smaller file afterwards shows that the old bytes were cut.
            File.WriteAllBytes(merged, new byte[100000]);

            new ConvertToPDF().Merge(new List<string> { page }, merged);
            Assert.True(new FileInfo(merged).Length < 100000);

            // A text file among the inputs must make Merge remove the output entirely.
            new ConvertToPDF().Merge(new List<string> { page, text }, merged);
            Assert.False(File.Exists(merged));
        }

        [Fact]
        public void Bates_NumbersEveryPageInSequenceAndAcrossPdfs()
        {
            string destination = TestSupport.NewFolder();
            // Start 7, step 1 and 4 digits with prefix ABC- and suffix -X give ABC-0007-X on page
            // 1 and ABC-0008-X on page 2. BatesAcrossPDF carries the counter on into the next PDF.
            var bates = new PdfBatesNumber { BatesStartNo = "7", IncrementedBy = "1", BatesNoOfDigit = "4", PrefixText = "ABC-", SufixText = "-X", BatesAcrossPDF = true, _FontType = "helvetica", FontSize = "10", _BatesNumberPosition = Position.bottomRight };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(LongTask("Long", 90), destination, "first", BatesSettings(bates)));
            host.Writer.AddItem(null, TestSupport.ItemParams(LongTask("Short", 1), destination, "second", BatesSettings(bates)));

            // Blank pieces, such as the one after the final form feed, are dropped so that
            // first.Length is the page count.
            string[] first = TestSupport.PdfText(host.Successes[0].SavedFilePath).Split('\f').Where(p => p.Trim().Length > 0).ToArray();
            Assert.True(first.Length > 1);
            for (int page = 0; page < first.Length; page++)
                Assert.Contains("ABC-" + (7 + page).ToString("0000") + "-X", first[page]);
            // For example, if the first PDF had 3 pages (0007 to 0009), the second PDF starts at 7
            // + 3, so it shows ABC-0010-X.
            Assert.Contains("ABC-" + (7 + first.Length).ToString("0000") + "-X", TestSupport.PdfText(host.Successes[1].SavedFilePath));
        }

        [Fact]
        public void Bates_WithAFileNumber_KeepsThePageNumber()
        {
            string destination = TestSupport.NewFolder();
            // With a file number set, a label joins F plus the two-digit 07, the separator "-",
            // and P plus the three-digit page number. That gives F07-P001, then F07-P002 on the
            // next page: the file part stays fixed while the page part counts up.
            var bates = new PdfBatesNumber { BatesStartNo = "1", IncrementedBy = "1", BatesNoOfDigit = "3", BatesStartNoForFile = "7", BatesNoOfDigitForFile = "2",
                PrefixTextForFile = "F", TextSeperator = "-", PrefixText = "P", _FontType = "helvetica", FontSize = "10", _BatesNumberPosition = Position.bottomRight };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(LongTask("Filed", 90), destination, "filed", BatesSettings(bates)));

            string[] pages = TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath).Split('\f');
            Assert.Contains("F07-P001", pages[0]);
            Assert.Contains("F07-P002", pages[1]);
        }

        [Fact]
        public void Bates_StampsTheDateInTheChosenFormat()
        {
            string destination = TestSupport.NewFolder();
            // The format yyyy-dd-MM puts the day before the month, and the stamp is compared with
            // today's date formatted the same way.
            var bates = new PdfBatesNumber { BatesStartNo = "1", IncrementedBy = "1", PrefixText = "P", ChkDateTime = true, _DateTimeFormat = "yyyy-dd-MM", _DateStampPosition = Position.topLeft, _FontType = "times", FontSize = "9" };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.ItemParams(LongTask("Dated", 1), destination, "dated", BatesSettings(bates)));

            Assert.Contains(DateTime.Today.ToString("yyyy-dd-MM"), TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath));
        }

        [Fact]
        public void Bates_WithoutBatesSettings_ReportsFailure()
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);

            // Bates numbering is on but PdfBatesNum is null, so the export must give one failure
            // and no success.
            host.Writer.AddItem(null, TestSupport.ItemParams(LongTask("No settings", 1), destination, "none", BatesSettings(null)));

            Assert.Empty(host.Successes);
            Assert.Single(host.Failures);
        }

        [Fact]
        public void SinglePdf_MergesTheMailsWithTheirPinnedAttachments()
        {
            string destination = TestSupport.NewFolder();
            string folder = TestSupport.NewFolder();
            // CreateSingle_PDF gathers each mail exported with these settings into one file, and
            // SaveAttachOnPin is expected to embed each attachment in it.
            var settings = new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Portrait", CreateSingle_PDF = true, SaveAttachOnPin = true, MergPDFFileName = "All" };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(TestSupport.WriteEml(folder, "First mail", "jo@example.org", "First body.", ("one.txt", Encoding.UTF8.GetBytes("one"))), destination, "First mail", settings));
            host.Writer.AddItem(null, TestSupport.MailParams(TestSupport.WriteEml(folder, "Second mail", "jo@example.org", "Second body.", ("two.txt", Encoding.UTF8.GetBytes("two"))), destination, "Second mail", settings));

            // Exactly one PDF remains, named after the last segment of the destination folder.
            string merged = Assert.Single(Directory.GetFiles(destination, "*.pdf"));
            Assert.Equal(Path.GetFileName(destination) + ".pdf", Path.GetFileName(merged));
            string text = TestSupport.PdfText(merged);
            Assert.Contains("First body.", text);
            Assert.Contains("Second body.", text);
            // Attachments are checked as embedded files, matched by name and compared byte for
            // byte.
            var embedded = TestSupport.EmbeddedFiles(merged);
            Assert.Equal(Encoding.UTF8.GetBytes("one"), embedded["one.txt"]);
            Assert.Equal(Encoding.UTF8.GetBytes("two"), embedded["two.txt"]);
        }
    }
}
