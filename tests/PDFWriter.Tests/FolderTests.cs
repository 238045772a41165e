/*
 * Checks that AddFolder recreates the source folder path under the destination, cleaning each
 * segment so that a forward slash inside a name becomes an underscore rather than a nested
 * subfolder.
 */
using System;
using System.IO;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace PDFWriter.Tests
{
    public class FolderTests
    {
        [Fact]
        public void AddFolder_MirrorsTheSourcePathWithEachSegmentCleaned()
        {
            string destination = TestSupport.NewFolder();
            var writer = new TestHost(destination).Writer;

            Assert.True(writer.AddFolder(new Folder { m_folderPath = "\\Inbox\\Sub/Folder\\" }));

            Assert.True(Directory.Exists(Path.Combine(destination, "Inbox", "Sub_Folder")));
            Assert.False(Directory.Exists(Path.Combine(destination, "Inbox", "Sub")));
        }
    }
}
