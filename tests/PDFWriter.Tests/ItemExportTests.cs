/*
 * These tests export non-mail items to PDF through a TestHost and read each file back as text with
 * pdftotext or as page sizes with pdfinfo. Most go through AddItem or AddFolderItems and inspect
 * the success, failure and rename events that the host records. A few call Methods members
 * directly, for paths that no host call reaches. The static write mode that TestHost sets, or that
 * a test here switches, is shared by every test in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using iTextSharp.text;
using iTextSharp.text.pdf;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer.SysWriterCommon;
using Xunit;

namespace PDFWriter.Tests
{
    public class ItemExportTests
    {
        /// <summary>
        /// Rich-text body shared by the contact and task rows; the expected text assumes the bold
        /// group's markup is dropped and only its words are kept.
        /// </summary>
        const string RtfBody = @"{\rtf1\ansi Body from {\b rich text} here.}";

        /// <summary>
        /// Each row is an item followed by three strings that must all appear in its PDF: the
        /// subject or first name, one type-specific property value, and the body text. For the
        /// journal item the third string is the value of an entry in its custom property hashtable,
        /// not an HTML or RTF body.
        /// </summary>
        public static IEnumerable<object[]> Items()
        {
            yield return new object[] { new AppointmentItem { Subject = "Team meeting", FolderPath = "Calendar-Team", HTMLBody = "<p>Body of the meeting.</p>",
                RecurrenceObject = new Recurrence { DailyRecurrence = new Daily { Interval = 3 } } }, "Team meeting", "Calendar-Team", "Body of the meeting." };
            yield return new object[] { new ContactItem { FirstName = "Dana", LastName = "Lee", Title = "Dr.", RTFBody = RtfBody }, "Dana", "Lee", "Body from rich text here." };
            yield return new object[] { new TaskItem { Subject = "File the report", Ownership = "Team lead", RTFBody = RtfBody }, "File the report", "Team lead", "Body from rich text here." };
            yield return new object[] { new JournalItem { Subject = "Phone call", IPMClass = "IPM.Activity", m_objCustomPropertiesHash = new System.Collections.Hashtable { { "Duration", "15 min" } } }, "Phone call", "IPM.Activity", "15 min" };
            yield return new object[] { new NoteItem { Subject = "Buy milk", Color = "Yellow", HTMLBody = "<p>Two litres.</p>" }, "Buy milk", "Yellow", "Two litres." };
        }

        [Theory]
        [MemberData(nameof(Items))]
        public void AddItem_WritesEachItemTypeWithSubjectPropertiesAndBody(GenericMessageItem item, string subject, string propertyValue, string body)
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);

            Assert.True(host.Writer.AddItem(null, TestSupport.ItemParams(item, destination, "item")));

            // Assert.Single both checks that exactly one success event fired and returns it.
            string text = TestSupport.PdfText(Assert.Single(host.Successes).SavedFilePath);
            Assert.Contains(subject, text);
            Assert.Contains(propertyValue, text);
            Assert.Contains(body, text);
        }

        /// <summary>
        /// Landscape swaps the portrait width and height: A4 at 595 by 842 points becomes 842 x
        /// 595, and letter at 612 by 792 becomes 792 x 612. The second row also checks that
        /// lower-case paper and orientation names are accepted.
        /// </summary>
        [Theory]
        [InlineData("A4", "Landscape", "842 x 595")]
        [InlineData("letter", "landscape", "792 x 612")]
        public void NRecoMode_RendersTheItemAndHonoursLandscape(string paperSize, string orientation, string points)
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);
            // Switches the static write mode to the other rendering path; it stays set for later
            // code in the process until a TestHost sets the mode again.
            Methods.pDFWriteMode = Methods.PDFWriteMode.PDFWriteWithNReco;
            var settings = new PDFSettings2 { Paper_Size = paperSize, Paper_Orientation = orientation };
            host.Writer.AddItem(null, TestSupport.ItemParams(new TaskItem { Subject = "Wide task", HTMLBody = "<p>Wide body.</p>" }, destination, "wide", settings));

            // Backslashes become forward slashes so the path handed to pdfinfo uses forward
            // slashes.
            string pdf = Assert.Single(host.Successes).SavedFilePath.Replace('\\', '/');
            Assert.Contains("Wide body.", TestSupport.PdfText(pdf));
            // Only the first pdfinfo output line starting with "Page size:" is checked against the
            // expected width x height.
            string pageSize = TestSupport.Run("pdfinfo", "\"" + pdf + "\"").Split('\n').First(l => l.StartsWith("Page size:"));
            Assert.Contains(points, pageSize);
        }

        [Fact]
        public void HtmlFileToPdf_RendersTheFileAndReportsAFailedWrite()
        {
            // No host call converts an HTML file, so the conversion is called directly.
            string folder = TestSupport.NewFolder();
            string html = Path.Combine(folder, "page.html");
            File.WriteAllText(html, "<p>Text from the file.</p>");
            var entry = TestSupport.ItemParams(new TaskItem(), folder, "page");

            // The out parameter returns the path of the produced PDF, which is then read back.
            Assert.True(new Methods().HTMLToPDFConvert(html, entry, out string pdf));
            Assert.Contains("Text from the file.", TestSupport.PdfText(pdf));

            // The input is written again, so the only change for the second call is a temp folder
            // that does not exist, and the conversion must report false.
            File.WriteAllText(html, "<p>Text from the file.</p>");
            entry.TempStorageFolderPath = Path.Combine(folder, "missing");
            Assert.False(new Methods().HTMLToPDFConvert(html, entry, out pdf));
        }

        [Fact]
        public void TextFromHtml_KeepsTheTextBetweenTwoScriptOrStyleBlocks()
        {
            // Style and script blocks alternate with plain text; the expected result keeps just
            // the text between the blocks, joined without separators.
            string text = new Methods().GetTextFromHTMLScript("<style>p {}</style>First<script>a()</script>Second<style>b {}</style>Third<script>c()</script>");

            Assert.Equal("FirstSecondThird", text);
        }

        [Fact]
        public void AddFolderItems_ReportsOneEventPerEntry()
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);
            // The middle entry has no item, so it must give one failure event while the entries
            // around it still export: 2 PDFs, 2 successes, 1 failure.
            var entries = new[]
            {
                TestSupport.ItemParams(new TaskItem { Subject = "First" }, destination, "first"),
                TestSupport.ItemParams(null, destination, "missing"),
                TestSupport.ItemParams(new NoteItem { Subject = "Third" }, destination, "third"),
            };

            host.Writer.AddFolderItems(null, entries);

            Assert.Equal(2, Directory.GetFiles(destination, "*.pdf").Length);
            Assert.Equal(2, host.Successes.Count);
            Assert.Single(host.Failures);
        }

        [Fact]
        public void LongDestinationPath_LandsInTheShortFolderAndReportsTheRename()
        {
            // Two 120-character segments make the destination path long; the test expects the PDF
            // in ShortFolderPath, plus one rename event pairing the original name with the saved
            // path.
            string destination = Path.Combine(TestSupport.NewFolder(), new string('d', 120), new string('e', 120));
            string shortFolder = TestSupport.NewFolder();
            var host = new TestHost(destination);
            var entry = TestSupport.ItemParams(new NoteItem { Subject = "Long note", HTMLBody = "<p>Note text.</p>" }, destination, "note");
            entry.ShortFolderPath = shortFolder;

            host.Writer.AddItem(null, entry);

            string saved = Assert.Single(host.Successes).SavedFilePath.Replace('\\', '/');
            Assert.StartsWith(shortFolder, saved);
            Assert.True(File.Exists(saved));
            ExportFileInfoAssert(Assert.Single(host.Renames), saved);
        }

        [Fact]
        public void NetworkShare_KeepsAnEarlierPdfOfTheSameName()
        {
            string destination = TestSupport.NewFolder();
            // Turns the local folder into a UNC-style path: the leading '/' is dropped, slashes
            // become backslashes and two backslashes are prefixed. Both items use the file name
            // "task", so finding two PDFs shows that the second export did not overwrite the
            // first.
            string share = @"\\" + destination.TrimStart('/').Replace('/', '\\');
            var host = new TestHost(share);

            host.Writer.AddItem(null, TestSupport.ItemParams(new TaskItem { Subject = "First" }, share, "task"));
            host.Writer.AddItem(null, TestSupport.ItemParams(new TaskItem { Subject = "Second" }, share, "task"));

            Assert.Equal(2, Directory.GetFiles(destination, "*.pdf").Length);
        }

        /// <summary>
        /// Two-column table with one label/value row; the label font is a parameter so that a test
        /// can pass a zero-size font to make writing fail.
        /// </summary>
        static PdfPTable Table(Font labelFont)
        {
            var table = new PdfPTable(2);
            table.AddCell(new PdfPCell(new Phrase("Subject", labelFont)));
            table.AddCell(new PdfPCell(new Phrase("Plan")));
            return table;
        }

        /// <summary>The property-table PDF, which no host run reaches: every item is rendered from HTML.</summary>
        [Fact]
        public void PageTable_IsWrittenToANetworkShare()
        {
            string destination = TestSupport.NewFolder();
            string share = @"\\" + destination.TrimStart('/').Replace('/', '\\');

            // The PDF is written through the share path and then read from the local folder that
            // the share path points back to.
            Assert.True(new Methods().CreatePdfFile(share + @"\table.pdf", Table(new Font()), null, TestSupport.NewFolder(), out _, true));

            Assert.Contains("Plan", TestSupport.PdfText(Path.Combine(destination, "table.pdf")));
        }

        [Fact]
        public async Task PageTable_ATableThatFailsIsTriedOnceAndLeavesNoFile()
        {
            string folder = TestSupport.NewFolder();
            var methods = new Methods();
            // A null table must fail. The call runs on another task so that a hang or repeated
            // retries show up as the 60-second delay winning WhenAny, rather than as a test that
            // never ends.
            var failing = Task.Run(() => methods.CreatePdfFile(folder + @"\none.pdf", null, null, folder, out _, true));

            Assert.Same(failing, await Task.WhenAny(failing, Task.Delay(TimeSpan.FromSeconds(60))));
            Assert.False(await failing);
            // A zero-size label font is the second failing case; neither call may leave a PDF in
            // the folder.
            Assert.False(methods.CreatePdfFile(folder + @"\tiny.pdf", Table(new Font(Font.HELVETICA, 0)), null, folder, out _, true));
            Assert.Empty(Directory.GetFiles(folder, "*.pdf"));
        }

        [Fact]
        public void PageTable_ABodyThatFailsToParseKeepsTheRowsInPairs()
        {
            var table = new PdfPTable(2);
            var methods = new Methods();

            // The HTML value is malformed, with a cell outside any row. Size counts rows, so 2
            // means the failed body still filled both cells of its row and the Subject pair began
            // a fresh row instead of shifting one cell.
            methods.AppendHtmlValue(ref table, "Body", "<table><td>Cell</td></table>");
            methods.AppendPropertyNameAndValue(ref table, "Subject", "Plan");

            Assert.Equal(2, table.Size);
        }

        /// <summary>
        /// The rename event must carry an original name containing the entry name "note", and the
        /// saved path as its changed name, compared with forward slashes.
        /// </summary>
        static void ExportFileInfoAssert(TORTEZA.Writer.ExportFileInfo rename, string saved)
        {
            Assert.Contains("note", rename.OriginalFileName);
            Assert.Equal(saved, rename.ChangedFileName.Replace('\\', '/'));
        }
    }
}
