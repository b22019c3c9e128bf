/*
 * Checks ResourceCopy in two stages. CopyResources plans a list of CopyOperation items, reading
 * each product's source folder from a Path registry value and sending files into Base subfolders
 * named after FileLocationEnum members. ExecuteCopyOperations then carries the plan out: it copies
 * new files, replaces conflicting targets after backing them up with a time stamp, and deletes
 * removed ones. Version files on both sides decide whether a source folder is planned again, and
 * that decision only changes once the operations have run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using UnifiedTools_CS;
using Xunit;

namespace UnifiedTools.Tests
{
    public class ResourceCopyTests
    {
        /// <summary>
        /// Each test gets a fresh instance and so a fresh user folder, which serves as Base for
        /// every plan.
        /// </summary>
        private readonly string user = TestFolders.New();

        public ResourceCopyTests()
        {
            // Clears every machine value written by earlier tests, so that only the source keys
            // set in this test are found; false avoids an exception when the tree is absent.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Zalrevel Medical", false);
        }

        private static string Source(string key)
        {
            string source = TestFolders.New();
            TestFolders.SetMachineValue(key, "Path", source);
            return source;
        }

        private List<CopyOperation> Plan()
        {
            // Base is the only entry, so every target lands in user under a folder named after its
            // member, such as HandlerFiles.
            return ResourceCopy.CopyResources(new FileLocationManager(new List<SettingsFileLocation> { new SettingsFileLocation(FileLocationEnum.Base, user) }), null);
        }

        [Fact]
        public void CopyResourcesCopiesNewFilesAndBacksUpConflicts()
        {
            string source = Source(ResourceCopy.ResourceSimDesignerKey);
            TestFolders.Write(user, @"HandlerFiles/changed.hnx", "old");
            TestFolders.Write(user, @"HandlerFiles/same.hnx", "same");
            TestFolders.Write(source, @"Resources/Handler files/changed.hnx", "new");
            TestFolders.Write(source, @"Resources/Handler files/same.hnx", "same");
            TestFolders.Write(source, @"Resources/Handler files/added.hnx", "added");

            List<CopyOperation> operations = Plan();
            ResourceCopy.ExecuteCopyOperations(operations);

            // The file with identical content is not planned, so only the changed and the added
            // file give operations.
            Assert.Equal(2, operations.Count);
            string target = Path.Combine(user, "HandlerFiles");
            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "changed.hnx")));
            Assert.Equal("added", File.ReadAllText(Path.Combine(target, "added.hnx")));
            // The backup keeps the old content under the target name plus a time stamp, which
            // starts with the year and so matches the 2* pattern.
            Assert.Equal("old", File.ReadAllText(Assert.Single(Directory.GetFiles(target, "changed.hnx.2*"))));
        }

        [Fact]
        public void AFileThatSeveralSourcesHoldIsPlannedOnce()
        {
            TestFolders.Write(user, "MonitorLayoutFiles/a.monlt", "old");
            TestFolders.Write(Source(ResourceCopy.ResourceSimDesignerKey), "Resources/Monitor layout files/a.monlt", "new");
            string patientMonitor = Source(ResourceCopy.ResourcePMKey);
            TestFolders.Write(patientMonitor, "Resources/Monitor layout files/a.monlt", "newer");
            TestFolders.Write(patientMonitor, "Resources/Monitor layout files/resource.version.txt", "1.0");

            // The designer and the patient monitor sources both hold a.monlt, but the plan holds
            // one Conflict for the shared target.
            Assert.Equal(CopyOperation.OperationResult.Conflict, Assert.Single(Plan()).Operation);
        }

        [Fact]
        public void ATargetNamedInOtherCaseIsNotOverwrittenAsNew()
        {
            TestFolders.Write(user, "MonitorLayoutFiles/default.monlt", "old");
            // The names differ only in the case of the first letter; the assertion only excludes a
            // New operation, so it holds whether or not a Conflict is planned.
            TestFolders.Write(Source(ResourceCopy.ResourceSimDesignerKey), "Resources/Monitor layout files/Default.monlt", "new");

            // Windows plans a Conflict; Mono's file names keep their case, so the target is not found there.
            Assert.DoesNotContain(Plan(), op => op.Operation == CopyOperation.OperationResult.New);
        }

        [Fact]
        public void BackupsAreStampedOnA24HourClock()
        {
            // A zone where it is afternoon now, where a 12-hour stamp differs from a 24-hour one.
            string zone = Environment.GetEnvironmentVariable("TZ");
            // This picks a whole-hour offset from -12 to 11 that puts local time at about 15:00.
            // For example, at 10 UTC, (15 - 10 + 36) % 24 - 12 = 5. In the Etc zone names the sign
            // is inverted, so Etc/GMT-5 means five hours ahead, and 10 + 5 gives 15.
            int offset = (15 - DateTime.UtcNow.Hour + 36) % 24 - 12;
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
            // Without clearing the cache, DateTime.Now would keep the old zone after TZ changes.
            // The finally block restores TZ and clears the cache again.
            TimeZoneInfo.ClearCachedData();
            try
            {
                string target = TestFolders.Write(user, "a.monlt", "old");
                // The stamp has whole seconds only, so the lower bound is moved back one second to
                // cover truncation.
                DateTime before = DateTime.Now.AddSeconds(-1);
                ResourceCopy.ExecuteCopyOperations(new List<CopyOperation> { new CopyOperation(null, target, CopyOperation.OperationResult.Remove) });

                string stamp = Path.GetFileName(Assert.Single(Directory.GetFiles(user, "a.monlt.2*"))).Substring("a.monlt.".Length);
                Assert.InRange(DateTime.ParseExact(stamp, "yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture), before, DateTime.Now);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        /// <summary>
        /// The source folder is at version 2.0, and the target records its version in a file named
        /// after the source folder. An equal version skips the folder. An older or unreadable
        /// version plans the single file.
        /// </summary>
        [Theory]
        [InlineData("2.0", 0)]
        [InlineData("1.0", 1)]
        [InlineData("unknown", 1)]
        public void ATargetAsNewAsTheSourceIsSkipped(string targetVersion, int planned)
        {
            string source = Source(ResourceCopy.ResourceSimDesignerKey);
            TestFolders.Write(source, "Resources/Handler files/resource.version.txt", "2.0");
            TestFolders.Write(source, "Resources/Handler files/a.hnx", "a");
            TestFolders.Write(user, "HandlerFiles/Handler files.resource.version.txt", targetVersion);

            Assert.Equal(planned, Plan().Count);
        }

        [Fact]
        public void AFolderIsPlannedAgainUntilItsOperationsHaveRun()
        {
            string source = Source(ResourceCopy.ResourceSimDesignerKey);
            TestFolders.Write(source, "Resources/Handler files/resource.version.txt", "2.0");
            TestFolders.Write(source, "Resources/Handler files/a.hnx", "a");

            // Planning twice still gives one operation, because planning alone records no version.
            Plan();
            List<CopyOperation> operations = Plan();
            ResourceCopy.ExecuteCopyOperations(operations);

            Assert.Single(operations);
            Assert.Empty(Plan());
            File.Delete(Path.Combine(user, "HandlerFiles", "a.hnx"));
            // Once the operations have run, the recorded version keeps the folder out of the plan
            // even after the copied file is deleted.
            Assert.Empty(Plan());
        }

        /// <summary>
        /// The designer and instructor folders both feed MonitorLayoutFiles. Raising only the
        /// instructor version must replan just the instructor folder, and its new c.monlt is the
        /// only file without an identical copy in the target. That holds only if each source's
        /// version is kept apart.
        /// </summary>
        [Fact]
        public void SourcesSharingATargetKeepTheirOwnVersions()
        {
            string designer = Source(ResourceCopy.ResourceSimDesignerKey);
            TestFolders.Write(designer, "Resources/Monitor layout files/resource.version.txt", "2.0");
            TestFolders.Write(designer, "Resources/Monitor layout files/a.monlt", "a");
            string instructor = Source(ResourceCopy.ResourceIAKey);
            TestFolders.Write(instructor, "ri/profiles/resource.version.txt", "1.0");
            TestFolders.Write(instructor, "ri/profiles/b.monlt", "b");

            ResourceCopy.ExecuteCopyOperations(Plan());
            Plan();
            TestFolders.Write(instructor, "ri/profiles/resource.version.txt", "1.1");
            TestFolders.Write(instructor, "ri/profiles/c.monlt", "c");

            Assert.Equal(Path.Combine(user, "MonitorLayoutFiles", "c.monlt"), Assert.Single(Plan()).Target);
        }

        [Fact]
        public void RemovalFileRemovesByNameAndMatchingMD5()
        {
            // The two hash entries are identical, so whether match.hnx or other.hnx is removed
            // depends on each file's content. The entry with an empty MD5 removes any.hnx whatever
            // its content.
            string source = Source(ResourceCopy.ResourceSimDesignerKey);
            TestFolders.Write(source, "Resources/Handler files/resource.remove.txt",
                "<RemovalData><Remove>" +
                "<RemovalItem><NameSearch>any.hnx</NameSearch><MD5></MD5></RemovalItem>" +
                "<RemovalItem><NameSearch>match.hnx</NameSearch><MD5>415290769594460e2e485922904f345d</MD5></RemovalItem>" +
                "<RemovalItem><NameSearch>other.hnx</NameSearch><MD5>415290769594460e2e485922904f345d</MD5></RemovalItem>" +
                "</Remove></RemovalData>");
            string any = TestFolders.Write(user, "HandlerFiles/any.hnx", "x");
            string match = TestFolders.Write(user, "HandlerFiles/match.hnx", "y");
            TestFolders.Write(user, "HandlerFiles/other.hnx", "z");

            List<CopyOperation> operations = Plan();

            // The targets are sorted before comparing because the plan order of removals is not
            // what is being checked.
            Assert.Equal(new[] { any, match }, operations.Select(op => op.Target).OrderBy(target => target));
            Assert.All(operations, op => Assert.Equal(CopyOperation.OperationResult.Remove, op.Operation));
        }

        [Fact]
        public void PatternsAndSubFoldersChooseWhatIsCopied()
        {
            string source = Source(ResourceCopy.ResourceIAKey);
            foreach (string name in new[] { "hiddenprofiles.txt", "a.ricfg", "b.cfgtemplate", "c.monlt", "d.txt" })
            {
                TestFolders.Write(source, "ri/profiles/" + name, name);
            }
            TestFolders.Write(source, "ri/patients/sub/e.useraction", "e");

            // d.txt is not planned. The other profile files are split between IAProfiles and
            // MonitorLayoutFiles by their patterns, and the patients subfolder keeps its relative
            // path. Assert.Equal compares in order, so the patients entry must come first.
            Assert.Equal(new[] {
                    Path.Combine(user, "Patients", "sub", "e.useraction"),
                    Path.Combine(user, "IAProfiles", "hiddenprofiles.txt"),
                    Path.Combine(user, "IAProfiles", "a.ricfg"),
                    Path.Combine(user, "IAProfiles", "b.cfgtemplate"),
                    Path.Combine(user, "MonitorLayoutFiles", "c.monlt") },
                Plan().Select(op => op.Target));
        }

        [Fact]
        public void ExecuteCopyOperationsDeletesRemovedFilesAndMakesNewFolders()
        {
            string removed = TestFolders.Write(user, "removed.hnx", "removed");
            string source = TestFolders.Write(user, "source.hnx", "source");
            string added = Path.Combine(user, "new", "source.hnx");

            // Remove carries a null source. The New target's folder does not exist yet, so
            // executing it must create the folder before copying.
            ResourceCopy.ExecuteCopyOperations(new List<CopyOperation> {
                new CopyOperation(null, removed, CopyOperation.OperationResult.Remove),
                new CopyOperation(source, added, CopyOperation.OperationResult.New) });

            Assert.False(File.Exists(removed));
            Assert.Equal("source", File.ReadAllText(added));
        }
    }
}
