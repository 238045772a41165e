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
        public void AddItem_WritesTheMailAsPdfAndReportsItsPath()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Quarterly figures", "alice@example.org", "The numbers are attached.",
                ("notes.txt", Encoding.UTF8.GetBytes("some notes")));
            var host = new TestHost(destination);

            Assert.True(host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Quarterly figures")));

            ItemInfo info = Assert.Single(host.Successes);
            Assert.Equal(Path.Combine(destination, "Quarterly figures.pdf"), info.SavedFilePath.Replace('\\', '/'));
            string text = TestSupport.PdfText(info.SavedFilePath);
            Assert.Contains("Quarterly figures", text);
            Assert.Contains("alice@example.org", text);
            Assert.Contains("The numbers are attached.", text);
            Assert.Contains("notes.txt", text);
        }

        [Fact]
        public void PageSettings_GiveLandscapeA4WithHeaderAndFooterText()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "Layout", "bob@example.org", "Body text.");
            var settings = new PDFSettings2 { Paper_Size = "A4", Paper_Orientation = "Landscape", PageHeaderText = "Case 17 header", PageFooterText = "Confidential footer", Font_Family = "Arial" };
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, "Layout", settings));

            string pdf = Assert.Single(host.Successes).SavedFilePath;
            string pageSize = TestSupport.Run("pdfinfo", "\"" + pdf.Replace('\\', '/') + "\"").Split('\n').First(l => l.StartsWith("Page size:"));
            Assert.Contains("842", pageSize.Split('x')[0]);
            Assert.Contains("595", pageSize.Split('x')[1]);
            string text = TestSupport.PdfText(pdf);
            Assert.Contains("Case 17 header", text);
            Assert.Contains("Confidential footer", text);
        }

        [Fact]
        public void AddItem_WithoutFileName_ReportsFailureAndWritesNothing()
        {
            string destination = TestSupport.NewFolder();
            var host = new TestHost(destination);

            Assert.False(host.Writer.AddItem(null, TestSupport.ItemParams(new TaskItem { Subject = "No name" }, destination, "")));

            Assert.Empty(host.Successes);
            Assert.Equal("Fail To Export", Assert.Single(host.Failures).ErrorMsg);
            Assert.Empty(Directory.GetFiles(destination, "*", SearchOption.AllDirectories));
        }
    
        [Fact]
        public void AddItem_MailWithoutFileName_IsSavedAsNoSubject()
        {
            string destination = TestSupport.NewFolder();
            string eml = TestSupport.WriteEml(TestSupport.NewFolder(), "", "kim@example.org", "Body.");
            var host = new TestHost(destination);

            host.Writer.AddItem(null, TestSupport.MailParams(eml, destination, ""));

            Assert.Equal(Path.Combine(destination, "No subject.pdf"), Assert.Single(host.Successes).SavedFilePath.Replace('\\', '/'));
        }
    }
}
