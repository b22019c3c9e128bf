/*
 * Plans and then applies the refresh of installed resource folders into the folders given by a
 * FileLocationManager. CopyResources walks a fixed table of source folders, each found under an
 * install root read from the registry. For each one, TryCopyResourceDir uses version files to
 * decide whether the folder needs checking at all. CopyResourceDir then walks the source and
 * target trees recursively and records CopyOperation entries as New, Conflict or Remove, using
 * removal lists that GetRemovalData gathers into one list shared by every location. Planning
 * creates target folders and rewrites version files, while the copies and deletions happen only
 * when the returned list is passed to ExecuteCopyOperations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Lleap.Common.Abstractions;
using UnifiedTools;

namespace UnifiedTools_CS
{
    public static class ResourceCopy
    {
        /// <summary>
        /// Registry keys, read under HKEY_LOCAL_MACHINE, whose value named by ResourceKeyValueName
        /// holds an install root used as a source.
        /// </summary>
        public static string ResourceSimDesignerKey = @"Software\Zalrevel Medical\SimDesigner";
        public static string ResourceIAKey = @"Software\Zalrevel Medical\Zalrevel Instructor Application";
        public static string ResourcePMKey = @"Software\Zalrevel Medical\Zalrevel Patient Monitor Application";
        private static string ResourceKeyValueName = "Path";

        /// <summary>
        /// Marker files in a source folder: the version file decides whether the folder is checked
        /// again, and the removal file lists target files to delete; neither is planned as a copy.
        /// </summary>
        private static string ResourceVersionFileName = "resource.version.txt";
        private static string ResourceRemovalFileName = "resource.remove.txt";

        /// <summary>
        /// Entries are processed in this order, and a target file that already has an operation is
        /// skipped by later entries, so earlier entries win when several sources feed the same
        /// target location. A null pattern list takes every file; otherwise each pattern is matched
        /// as a file name suffix, so ".monlt" selects "icu.monlt" and "hiddenprofiles.txt" selects
        /// that exact name.
        /// </summary>
        private static ResourceSourceLocation[] ResourceSourceLocations = new ResourceSourceLocation[]{
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Category icon files",        null,  FileLocationEnum.CategoryIconFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Handler files",              null,  FileLocationEnum.HandlerFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Trend files",                null,  FileLocationEnum.TrendFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Vocal files",                null,  FileLocationEnum.VocalFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Radiology files",            null,  FileLocationEnum.RadiologyFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Monitor layout files",       null,  FileLocationEnum.MonitorLayoutFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Media files",                null,  FileLocationEnum.MediaFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Lab files",                  null,  FileLocationEnum.LabFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Phase files",                null,  FileLocationEnum.PhaseFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\Picture files",              null,  FileLocationEnum.PictureFiles),
                new ResourceSourceLocation(ResourceSimDesignerKey,      ResourceKeyValueName,   @"Resources\CTG files",                  null,  FileLocationEnum.CtgFiles),

                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Category icon files",        null,  FileLocationEnum.CategoryIconFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Handler files",              null,  FileLocationEnum.HandlerFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Trend files",                null,  FileLocationEnum.TrendFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Vocal files",                null,  FileLocationEnum.VocalFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Radiology files",            null,  FileLocationEnum.RadiologyFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Monitor layout files",       null,  FileLocationEnum.MonitorLayoutFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Media files",                null,  FileLocationEnum.MediaFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Lab files",                  null,  FileLocationEnum.LabFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Phase files",                null,  FileLocationEnum.PhaseFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\Picture files",              null,  FileLocationEnum.PictureFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"Resources\CTG files",                  null,  FileLocationEnum.CtgFiles),

                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\patients",                      null,  FileLocationEnum.Patients),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\profiles",          new List<string>{"hiddenprofiles.txt",".ricfg",".cfgtemplate"},  FileLocationEnum.IAProfiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\profiles",          new List<string>{".monlt"},  FileLocationEnum.MonitorLayoutFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\userdata\default\scenarios",    null,  FileLocationEnum.ScenarioFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\userdata\default\themes",       null,  FileLocationEnum.ThemeFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\userdata\default\trends",       null,  FileLocationEnum.TrendFiles),
                new ResourceSourceLocation(ResourceIAKey,       ResourceKeyValueName,   @"ri\Window layouts",       null,  FileLocationEnum.WindowLayout),

                new ResourceSourceLocation(ResourcePMKey,   ResourceKeyValueName,   @"Resources\Monitor layout files",       null,  FileLocationEnum.MonitorLayoutFiles),
            };

        /// <summary>
        /// Returns the registry value as a string; a null value or any exception while reading
        /// gives null.
        /// </summary>
        private static string GetSourceFolder(ResourceSourceLocation location)
        {
            try
            {
                var sourceRoot = RegistryAccessor.GetValue(@"HKEY_LOCAL_MACHINE\" + location.registryKeyGivingPath, location.registryValueGivingPath, "");
                return sourceRoot ==null?null:sourceRoot.ToString();
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Reads the removal list in fromFolder, if there is one, and appends its items to
        /// allRemovals. That list accumulates across every folder and location of one CopyResources
        /// run, so a removal listed in any source applies to all targets checked after it. A
        /// missing, unreadable or malformed file contributes nothing.
        /// </summary>
        private static RemovalData GetRemovalData(string fromFolder, ref List<RemovalData.RemovalItem> allRemovals)
        {
            RemovalData removalData = new RemovalData(); 
            string removeFilePath = Path.Combine(fromFolder, ResourceRemovalFileName);
            try
            {
                if (File.Exists(removeFilePath))
                {
                    using (FileStream reader = File.OpenRead(removeFilePath))
                    {
                        XmlSerializer deserializer = new XmlSerializer(typeof(RemovalData));
                        // The as cast yields null if the result is not RemovalData; the
                        // null-conditional loop below covers that case and a null Remove list.
                        removalData = deserializer.Deserialize(reader) as RemovalData;
                    }
                }
            }
            catch (Exception)
            {
            }

            foreach (RemovalData.RemovalItem removal in removalData?.Remove??new List<RemovalData.RemovalItem>())
            {
                allRemovals.Add(removal);
            }

            return removalData;
        }

        /// <summary>
        /// Builds and returns the operation list without executing it. uiFeedbackAction receives
        /// each target path as it is examined and an empty string once all entries are done; null
        /// means no feedback.
        /// </summary>
        public static List<CopyOperation> CopyResources(FileLocationManager folders, Action<string> uiFeedbackAction)
        {
            if (folders == null)
            {
                throw new ArgumentNullException();
            }

            if (uiFeedbackAction == null)
            {
                uiFeedbackAction = (s) => { };
            }

            List<CopyOperation> copyOperations = new List<CopyOperation>();
            List<RemovalData.RemovalItem> allRemovals = new List<RemovalData.RemovalItem>();
            foreach (ResourceSourceLocation location in ResourceSourceLocations)
            {
                // A null root makes Path.Combine below throw, and the catch then skips this entry.
                string sourceRoot = GetSourceFolder(location);

                // The target path is resolved before any source check, so it is also the path
                // reported to uiFeedbackAction.
                string target = folders.GetPath(location.targetFileLocation,null,null,-1,false);

                try
                {
                    string source = Path.Combine(sourceRoot, location.sourceDirectory);
                    if (!Directory.Exists(source))
                    {
                        // If the registered folder does not exist, a sibling build folder relative
                        // to the current working directory is tried instead.
                        source = Path.GetFullPath(Path.Combine(@"..\SimPlayClientBuild", location.sourceDirectory));
                    }
                    // Reported before the existence check, so entries with no source folder are
                    // reported too.
                    uiFeedbackAction(target);
                    if (Directory.Exists(source))
                    {
                        // An exception during planning drops only the rest of this entry;
                        // operations already added stay in the list.
                        TryCopyResourceDir(source, target, location.sourcePattern, ref copyOperations, ref allRemovals);
                    }
                }
                catch (Exception)
                {
                }
            }
            uiFeedbackAction("");
            return copyOperations;
        }

        private static void TryCopyResourceDir(string from, string to, List<string> filePattern, ref List<CopyOperation> copyOperations, ref List<RemovalData.RemovalItem> allRemovals)
        {
            bool requireFullCopy = true;

            string fromVersionFile = Path.Combine(from, ResourceVersionFileName);
            Version fromVersion = new Version(0, 0, 0, 0);
            if (File.Exists(fromVersionFile))
            {
                // A version file that does not parse sets fromVersion to null.
                Version.TryParse(System.IO.File.ReadAllText(fromVersionFile), out fromVersion);
            }

            // Runs before the version check, so this folder's removals join the shared list even
            // when the folder itself is skipped.
            GetRemovalData(from, ref allRemovals);

            // Each source folder name has its own version file in the target, so entries that share
            // a target with other content do not skip each other.
            string toVersionFile = Path.Combine(to, Path.GetFileName(from) + "." + ResourceVersionFileName);
            if (File.Exists(toVersionFile))
            {
                Version toVersion;
                // An unparsable target version sets toVersion to null, which forces the check.
                Version.TryParse(System.IO.File.ReadAllText(toVersionFile), out toVersion);
                requireFullCopy = (toVersion == null || fromVersion > toVersion);
            }

            if (!requireFullCopy)
            {
                return;
            }

            // Snapshot of the list so the step below can tell whether planning this folder added,
            // removed or replaced any operation.
            List<CopyOperation> operationsBefore = copyOperations.ToList();

            if (filePattern != null)
            {
                // Each pattern is a separate pass over the whole tree; AddFilesToRemove replaces
                // earlier operations on any target it marks, so repeated passes do not duplicate
                // Remove entries.
                foreach (string pattern in filePattern)
                {
                    CopyResourceDir(from, to, pattern, allRemovals, ref copyOperations);
                }
            }
            else
            {
                CopyResourceDir(from, to, null, allRemovals, ref copyOperations);
            }

            // The version file is written only when nothing is left to do here, so a folder whose
            // operations failed or never ran is planned again by a later run.
            if (!copyOperations.SequenceEqual(operationsBefore))
            {
                return;
            }
            if (File.Exists(toVersionFile))
            {
                // Setting only Archive clears Hidden and any ReadOnly flag before the delete.
                File.SetAttributes(toVersionFile, FileAttributes.Archive);
                File.Delete(toVersionFile);
            }
            if (File.Exists(fromVersionFile))
            {
                // The source version is carried over so the next run compares against it.
                File.Copy(fromVersionFile, toVersionFile, true);
            }
            else
            {
                System.IO.StreamWriter sw = System.IO.File.CreateText(toVersionFile);
                sw.Write("0.0.0.0");
                sw.Close();
            }

            File.SetAttributes(toVersionFile, FileAttributes.Hidden | FileAttributes.Archive);
        }

        /// <summary>
        /// Marks for removal each file directly in folder whose full path ends with a removal
        /// entry's NameSearch and, when the entry has an MD5, whose content hash matches it
        /// case-insensitively. Any operation already planned for that target is dropped first, so
        /// Remove replaces a New or Conflict, and one Remove remains even when several entries
        /// match. This is a plain suffix test, so NameSearch "old.trd" also matches "bold.trd". A
        /// file whose check throws is left unmarked from that point on.
        /// </summary>
        private static void AddFilesToRemove(string folder, List<RemovalData.RemovalItem> allRemovals, ref List<CopyOperation> copyOperations)
        {
            var files = Directory.EnumerateFiles(folder); 
            foreach (string target in files)
            {
                try
                {
                    foreach (RemovalData.RemovalItem removal in allRemovals)
                    {
                        if (target.EndsWith(removal.NameSearch, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Hashed only after the name matches, since hashing reads the whole
                            // file.
                            string md5 = CreateMD5(target);
                            if (string.IsNullOrEmpty(removal.MD5) || md5.Equals(removal.MD5, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // File to remove - found
                                var removeOperations = copyOperations.Where(op => op.Target.Equals(target, StringComparison.InvariantCultureIgnoreCase)).ToList();
                                foreach (var removeOp in removeOperations)
                                {
                                    copyOperations.Remove(removeOp);
                                }
                                copyOperations.Add(new CopyOperation(null, target, CopyOperation.OperationResult.Remove));
                            }
                        }
                    }
                }
                catch (Exception)
                {}
            }
        }

        /// <summary>
        /// Plans one source folder against one target folder, then recurses. The target folder is
        /// created if missing, and its files are checked against the removal list first. A null
        /// from means there is no source folder: only removals are planned there and in its
        /// subfolders. Otherwise each selected source file is compared with the target file of the
        /// same name, and subfolders are visited.
        /// </summary>
        private static void CopyResourceDir(string from, string to, string filePattern, List<RemovalData.RemovalItem> allRemovals, ref List<CopyOperation> copyOperations)
        {
            string targetFolderName = Path.GetFileName(to);
            if (!Directory.Exists(to))
            {
                // Created during planning, so the folder exists afterwards even if no operation is
                // planned for it.
                Directory.CreateDirectory(to);
            }

            // Done before the comparison below, so targets marked here are skipped by the
            // any-operation test.
            AddFilesToRemove(to, allRemovals, ref copyOperations);

            if (from == null)
            {
                // no more files to copy - list files in target which are missing in source
                foreach (string folder in Directory.EnumerateDirectories(to))
                {
                    if (folder == "." || folder == "..")
                        continue;
                    CopyResourceDir(null, Path.Combine(to, Path.GetFileName(folder)), filePattern, allRemovals, ref copyOperations);
                }
                return;
            }
            
            var filesMarkedForRemoval = copyOperations.Where(op => op.Operation == CopyOperation.OperationResult.Remove).Select(item => item.Target).ToList();
            var filesInTarget = Directory.EnumerateFiles(to).Where(f => !filesMarkedForRemoval.Contains(f)).ToList();
            foreach (string file in Directory.EnumerateFiles(from))
            {
                if (filePattern == null || file.EndsWith(filePattern, StringComparison.InvariantCultureIgnoreCase))
                {
                    string fileName = Path.GetFileName(file);
                    string fileTarget = Path.Combine(to, fileName);
                    // A target with any planned operation is left alone, whether a Remove from
                    // above or an operation from an earlier entry or pattern.
                    if (!copyOperations.Any(op => op.Target.Equals(fileTarget, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        if (!fileName.Equals(ResourceVersionFileName, StringComparison.InvariantCultureIgnoreCase) && !fileName.Equals(ResourceRemovalFileName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            if (!filesInTarget.Any(tgt => Path.GetFileName(tgt).Equals(fileName, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                // New file
                                if (!allRemovals.Any(item => fileName.EndsWith(item.NameSearch, StringComparison.InvariantCultureIgnoreCase)))
                                {
                                    copyOperations.Add(new CopyOperation(file, fileTarget, CopyOperation.OperationResult.New));
                                }
                            }
                            else
                            {
                                FileInfo fileInfo = new FileInfo(file);
                                FileInfo targetInfo = new FileInfo(fileTarget);
                                // Nothing is planned when the source was created earlier than the
                                // target. Otherwise, a different length, or an equal length with a
                                // different MD5, plans a Conflict, and identical content plans
                                // nothing. For example, equal creation times with sizes of 1200
                                // and 1180 bytes give a Conflict without hashing.
                                if (!(fileInfo.CreationTime < targetInfo.CreationTime))
                                { // based on the date, assume that the version on the source is newer than the target version
                                    if (fileInfo.Length != targetInfo.Length)
                                    {
                                        copyOperations.Add(new CopyOperation(file, fileTarget, CopyOperation.OperationResult.Conflict));
                                    }
                                    else
                                    {
                                        // Hashing runs only when the lengths are equal, since
                                        // different lengths already prove the files differ.
                                        string md5Source = CreateMD5(file);
                                        string md5Target = CreateMD5(fileTarget);
                                        if (md5Source != md5Target)
                                        {
                                            copyOperations.Add(new CopyOperation(file, fileTarget, CopyOperation.OperationResult.Conflict));
                                        }    
                                    }
                                }
                            }
                        }
                    }                    
                }
            }

            var fromFolders = from == null ? new string[0] : Directory.EnumerateDirectories(from);
            foreach (string folder in fromFolders)
            {
                if (folder == "." || folder == "..")
                    continue;
                // Each source subfolder maps to the same-named target subfolder, which the
                // recursive call creates if missing.
                CopyResourceDir(folder, Path.Combine(to, Path.GetFileName(folder)), filePattern, allRemovals, ref copyOperations);
            }

            foreach (string folder in from == null ? new string[0] : Directory.EnumerateDirectories(to).Where(folder => !fromFolders.Contains(Path.GetFileName(folder))))
            {
                if (folder == "." || folder == "..")
                    continue;
                // Target subfolders selected here are visited with a null source, which plans only
                // removals inside them.
                CopyResourceDir(null, Path.Combine(to, Path.GetFileName(folder)), filePattern, allRemovals, ref copyOperations);
            }
        }

        /// <summary>
        /// Returns the MD5 of the whole file as 32 lowercase hex characters; the file is read fully
        /// into memory, and an unreadable file throws to the caller.
        /// </summary>
        private static string CreateMD5(string file)
        {
            string hash = "";
            using (MD5 md5 = MD5.Create())
            {
                var fileBytes = System.IO.File.ReadAllBytes(file);
                var hashBytes = md5.ComputeHash(fileBytes);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    sb.Append(hashBytes[i].ToString("X2"));
                }

                hash = sb.ToString().ToLowerInvariant();
            }

            return hash;
        }

        /// <summary>
        /// Conflict and Remove first copy the target to a timestamped backup beside it, such as
        /// name.ext.2024-01-31_15-15-00 using a 24-hour clock. Conflict then overwrites the target,
        /// and Remove deletes it. Any failure skips the rest of that operation only.
        /// </summary>
        public static void ExecuteCopyOperations(List<CopyOperation> copyOperations)
        {
            foreach (CopyOperation op in copyOperations)
            {
                try
                {
                    if (op.Operation == CopyOperation.OperationResult.Conflict || op.Operation == CopyOperation.OperationResult.Remove)
                    {
                        // The backup name has one-second resolution, so two backups of the same
                        // target within one second overwrite each other.
                        File.Copy(op.Target, string.Format("{0}.{1:yyyy-MM-dd_HH-mm-ss}", op.Target, DateTime.Now), true);                        
                    }

                    if (op.Operation == CopyOperation.OperationResult.New || op.Operation == CopyOperation.OperationResult.Conflict)
                    {
                        // A New target may sit in a folder that no longer exists, and File.Copy
                        // does not create folders.
                        var targetFolder = Path.GetDirectoryName(op.Target); 
                        if(!Directory.Exists(targetFolder))
                        {
                            Directory.CreateDirectory(targetFolder);
                        }
                        File.Copy(op.Source, op.Target, true);                        
                    }

                    if (op.Operation == CopyOperation.OperationResult.Remove)
                    {                        
                        File.Delete(op.Target);
                    }
                }
                catch (Exception)
                {}
            }
        }
    }

    /// <summary>
    /// One table row: the registry key and value that give the install root, the folder below it to
    /// read, optional file name suffixes to select, and the FileLocationEnum from which the target
    /// folder is resolved.
    /// </summary>
    class ResourceSourceLocation
    {
        public string registryKeyGivingPath;
        public string registryValueGivingPath;
        public string sourceDirectory;
        public UnifiedTools.FileLocationEnum targetFileLocation;
        /// <summary>
        /// Null selects every file; each string is matched as a case-insensitive suffix of the file
        /// path.
        /// </summary>
        public List<string> sourcePattern;

        public ResourceSourceLocation(string reg, string regVal, string source, List<string> sourcePatt, UnifiedTools.FileLocationEnum target)
        {
            this.registryKeyGivingPath = reg;
            this.registryValueGivingPath = regVal;
            this.sourceDirectory = source;
            this.targetFileLocation = target;
            this.sourcePattern = sourcePatt;
        }
    }  
}
