using System.Collections.Generic;
using System.IO;
using UnifiedTools_CS;
using Xunit;

namespace UnifiedTools.Tests
{
    public class ResourceCopyTests
    {
        [Fact]
        public void CopyResourcesCopiesNewFilesAndBacksUpConflicts()
        {
            string user = TestFolders.New();
            string source = TestFolders.New();
            TestFolders.Write(user, @"HandlerFiles/changed.hnx", "old");
            TestFolders.Write(user, @"HandlerFiles/same.hnx", "same");
            TestFolders.Write(source, @"Resources/Handler files/changed.hnx", "new");
            TestFolders.Write(source, @"Resources/Handler files/same.hnx", "same");
            TestFolders.Write(source, @"Resources/Handler files/added.hnx", "added");
            TestFolders.SetMachineValue(ResourceCopy.ResourceSimDesignerKey, "Path", source);
            FileLocationManager folders = new FileLocationManager(new List<SettingsFileLocation> { new SettingsFileLocation(FileLocationEnum.Base, user) });

            List<CopyOperation> operations = ResourceCopy.CopyResources(folders, null);
            ResourceCopy.ExecuteCopyOperations(operations);

            Assert.Equal(2, operations.Count);
            string target = Path.Combine(user, "HandlerFiles");
            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "changed.hnx")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(target, "added.hnx")));
            Assert.Equal("old", File.ReadAllText(Assert.Single(Directory.GetFiles(target, "changed.hnx.2*"))));
        }
    }
}
