using System.IO;
using UnifiedTools_CS;
using Xunit;

namespace UnifiedTools.Tests
{
    public class WindowsLongFilenamesTests
    {
        [Fact]
        public void GetWin32LongPathPrefixesADrivePath()
        {
            Assert.Equal(@"\\?\C:\data\file.txt", WindowsLongFilenames.GetWin32LongPath(@"C:\data\file.txt"));
        }

        [Fact]
        public void CopyAndExistsWorkOnShortPaths()
        {
            string folder = TestFolders.New();
            string source = TestFolders.Write(folder, "a.txt", "a");
            string target = Path.Combine(folder, "b.txt");

            Assert.True(WindowsLongFilenames.Copy(source, target));
            Assert.True(WindowsLongFilenames.Exists(target));
            Assert.True(WindowsLongFilenames.Exists(folder));
            Assert.False(WindowsLongFilenames.Exists(Path.Combine(folder, "c.txt")));
        }
    }
}
