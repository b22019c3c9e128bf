/*
 * Checks how drive, UNC, already prefixed and relative paths become \\?\ long paths, and how the
 * copy, move and exists wrappers behave on real files. File tests each get a fresh random folder
 * from TestFolders.New, so they never see each other's files.
 */
using System.IO;
using UnifiedTools_CS;
using Xunit;

namespace UnifiedTools.Tests
{
    public class WindowsLongFilenamesTests
    {
        [Fact]
        public void GetWin32LongPathPrefixesADrivePathAndDropsTrailingDots()
        {
            // The trailing dots are removed from the last name after the \\?\ prefix is added, so
            // "name.." ends as "name".
            Assert.Equal(@"\\?\C:\data\name", WindowsLongFilenames.GetWin32LongPath(@"C:\data\name.."));
        }

        [Fact]
        public void CopyAndExistsWorkOnShortPaths()
        {
            string folder = TestFolders.New();
            string source = TestFolders.Write(folder, "a.txt", "a");
            string target = Path.Combine(folder, "b.txt");

            // Exists is true for both a file and a folder, and false for a name that was never
            // written.
            Assert.True(WindowsLongFilenames.Copy(source, target));
            Assert.True(WindowsLongFilenames.Exists(target));
            Assert.True(WindowsLongFilenames.Exists(folder));
            Assert.False(WindowsLongFilenames.Exists(Path.Combine(folder, "c.txt")));
        }

        [Theory]
        [InlineData(@"\\?\C:\data", @"\\?\C:\data")]
        [InlineData(@"\\server\share\file.txt", @"\\?\UNC\server\share\file.txt")]
        public void GetWin32LongPathHandlesPrefixedAndUncPaths(string path, string expected)
        {
            Assert.Equal(expected, WindowsLongFilenames.GetWin32LongPath(path));
        }

        [Fact]
        public void GetWin32LongPathRootsARelativePath()
        {
            // The relative path is resolved against the current directory and its "." segments are
            // removed before the prefix is added.
            Assert.Equal(@"\\?\" + System.Environment.CurrentDirectory + @"\a\b.txt", WindowsLongFilenames.GetWin32LongPath(@".\a\.\b.txt"));
        }

        [Fact]
        public void CopyDoesNotOverwriteAndMoveMoves()
        {
            string folder = TestFolders.New();
            string source = TestFolders.Write(folder, "a.txt", "a");
            string target = TestFolders.Write(folder, "b.txt", "b");

            // Copying onto a file that already exists throws IOException rather than overwriting
            // it or returning false.
            Assert.Throws<IOException>(() => WindowsLongFilenames.Copy(source, target));
            Assert.True(WindowsLongFilenames.Move(source, Path.Combine(folder, "c.txt")));
            Assert.False(File.Exists(source));
            Assert.Equal("a", File.ReadAllText(Path.Combine(folder, "c.txt")));
        }
    }
}
