using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace UnifiedTools_CS
{
    /// <summary>
    /// File helpers that switch to Win32 calls with \\?\ prefixes when a path reaches MAX_PATH,
    /// which is 250 here.
    /// </summary>
    public class WindowsLongFilenames
    {
        internal const int FILE_ATTRIBUTE_ARCHIVE = 0x20;
        internal const int INVALID_FILE_ATTRIBUTES = -1;
        internal const int FILE_READ_DATA = 0x1;
        internal const int FILE_WRITE_DATA = 0x2;
        internal const int FILE_APPEND_DATA = 0x04;
        internal const int FILE_READ_EA = 0x8;
        internal const int FILE_WRITE_EA = 0x10;
        internal const int FILE_READ_ATTRIBUTES = 0x80;
        internal const int FILE_WRITE_ATTRIBUTES = 0x100;
        internal const int FILE_SHARE_NONE = 0x0; //Declines sharing of the current file. Any request to open the file (by this process or another process) will fail until the file is closed.
        internal const int FILE_SHARE_READ = 0x1; //Allows subsequent opening of the file for reading. If this flag is not specified, any request to open the file for reading (by this process or another process) will fail until the file is closed.
        internal const int FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        internal const long FILE_GENERIC_WRITE = 1179926L;
        internal const long FILE_GENERIC_READ = 1179785L;
        internal const long READ_CONTROL = 131072L;
        internal const long STANDARD_RIGHTS_READ = 131072L;
        internal const long STANDARD_RIGHTS_WRITE = 131072L;
        internal const long SYNCHRONIZE = 1048576L;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct WIN32_FIND_DATA
        {
            public FileAttributes dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            /// <summary>
            /// Sized by Win32's MAX_PATH of 260, not by the lower switch-over limit below, or the
            /// struct layout changes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_ALTERNATE)]
            public string cAlternate;
        }

        internal const int CREATE_NEW = 1;

        internal const int CREATE_ALWAYS = 2;

        internal const int OPEN_EXISTING = 3;

        internal const int MAX_PATH = 250;

        internal const int MAX_ALTERNATE = 14;

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern SafeFileHandle CreateFile(
            string lpFileName,
            int dwDesiredAccess,
            int dwShareMode,
            IntPtr lpSecurityAttributes,
            int dwCreationDisposition,
            int dwFlagsAndAttributes,
            IntPtr hTemplateFile
            );

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CopyFileW(
            string lpExistingFileName,
            string lpNewFileName,
            bool bFailIfExists);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int GetFileAttributesW(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool DeleteFileW(string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool MoveFileW(
            string lpExistingFileName,
            string lpNewFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool SetFileTime(
            SafeFileHandle hFile,
            ref long lpCreationTime,
            ref long lpLastAccessTime,
            ref long lpLastWriteTime);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetFileTime(
            SafeFileHandle hFile,
            ref long lpCreationTime,
            ref long lpLastAccessTime,
            ref long lpLastWriteTime);

        [DllImport(@"kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr FindFirstFile(
            string lpFileName,
            out WindowsLongFilenames.WIN32_FIND_DATA lpFindFileData);

        [DllImport(@"kernel32", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool FindNextFile(
            IntPtr hFindFile,
            out WindowsLongFilenames.WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool FindClose(IntPtr hFindFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool RemoveDirectory(string path);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool CreateDirectory(
            string lpPathName,
            IntPtr lpSecurityAttributes
            );

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int SetFileAttributesW(
            string lpFileName,
            int fileAttributes);

        /// <summary>
        /// Turns a path to a windows long path.
        /// </summary>
        /// <param name="path">The path to be converted.</param>
        /// <returns>The path converted to a windows long path.</returns>
        public static string GetWin32LongPath(string path)
        {
            // A path that is already prefixed is returned unchanged.
            if (path.StartsWith(@"\\?\"))
            {
                return path;
            }
            // A leading double backslash is a UNC path, so \\server\share becomes
            // \\?\UNC\server\share; a single one is rooted on the current directory's drive.
            if (path.StartsWith(@"\\"))
            {
                path = @"\\?\UNC\" + path.Substring(2);
            }
            else if (path.StartsWith(@"\"))
            {
                return GetWin32LongPath(Combine(Path.GetPathRoot(Environment.CurrentDirectory), path));
            }
            else if (path.Contains(":"))
            {
                path = @"\\?\" + path;
            }
            else
            {
                // Relative paths are made absolute against the current directory, and \.\ segments
                // are collapsed. ..\ segments are not resolved.
                path = Combine(Environment.CurrentDirectory, path);
                while (path.Contains(@"\.\"))
                {
                    path = path.Replace(@"\.\", @"\");
                }
                path = @"\\?\" + path;
            }
            // Trailing dots are removed, because Win32 normalization does not strip them after the
            // \\?\ prefix.
            return path.TrimEnd('.');
        }
        /// <summary>
        /// Combine two paths.
        /// </summary>
        /// <param name="path1">First path.</param>
        /// <param name="path2">Second path.</param>
        /// <returns>Combined paths.</returns>
        private static string Combine(string path1, string path2)
        {
            // Joins the two paths with exactly one backslash and drops trailing dots from the
            // second path.
            string p1 = path1.TrimEnd('\\');
            string p2 = path2.TrimStart('\\').TrimEnd('.');
            return p1 + "\\" + p2;
        }

        /// <summary>
        /// Copies a files from a location to another (without overwrite).
        /// </summary>
        /// <param name="sourceFileName">The file to copy.</param>
        /// <param name="destFileName">The destination.</param>
        /// <returns>Is the file copied.</returns>
        public static bool Copy(string sourceFileName, string destFileName)
        {
            return WindowsLongFilenames.Copy(sourceFileName, destFileName, false);
        }

        /// <summary>
        /// Copies a file from a location to another (can both be long paths).
        /// </summary>
        /// <param name="sourceFileName">The file to copy.</param>
        /// <param name="destFileName">The destination.</param>
        /// <param name="overwrite">Do we overwrite.</param>
        /// <returns>Is the file copied.</returns>
        public static bool Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            // Under the limit, File.Copy throws on failure. Above it, failure is reported by
            // returning false instead.
            if (sourceFileName.Length < WindowsLongFilenames.MAX_PATH && destFileName.Length < WindowsLongFilenames.MAX_PATH)
            {
                System.IO.File.Copy(sourceFileName, destFileName, overwrite);
            }
            else
            {
                return WindowsLongFilenames.CopyFileW(
                    WindowsLongFilenames.GetWin32LongPath(sourceFileName),
                    WindowsLongFilenames.GetWin32LongPath(destFileName),
                    !overwrite);
            }
            return true;

        }

        /// <summary>
        /// Moves a file in a new locaiton (can both be long paths).
        /// </summary>
        /// <param name="sourceFileName">The file to move.</param>
        /// <param name="destFileName">The destination.</param>
        /// <returns>Is the file moved.</returns>
        public static bool Move(string sourceFileName, string destFileName)
        {
            // Same split as Copy: exceptions below the limit, a false return above it.
            if (sourceFileName.Length < WindowsLongFilenames.MAX_PATH && destFileName.Length < WindowsLongFilenames.MAX_PATH)
            {
                System.IO.File.Move(sourceFileName, destFileName);
            }
            else
            {
                return WindowsLongFilenames.MoveFileW(
                    WindowsLongFilenames.GetWin32LongPath(sourceFileName),
                    WindowsLongFilenames.GetWin32LongPath(destFileName));
            }
            return true;
        }

        /// <summary>
        /// Verifies if a file or a path exists (it can be a long path).
        /// </summary>
        /// <param name="path">The file to test.</param>
        /// <returns>Does the file or path exist.</returns>
        public static bool Exists(string path)
        {
            bool exists = false;
            if (path.Length < WindowsLongFilenames.MAX_PATH)
            {
                exists = System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
            }
            else
            {
                exists = WindowsLongFilenames.LongExists(WindowsLongFilenames.GetWin32LongPath(path));
            }
            return exists;
        }

        /// <summary>
        /// Verifies if a file or path exists (it can be a win32 long path).
        /// </summary>
        /// <param name="path">The file to test.</param>
        /// <returns>Does the file exists.</returns>
        private static bool LongExists(string path)
        {
            // Any directory or file counts, whatever its other attributes.
            int result = GetFileAttributesW(path);
            return result != INVALID_FILE_ATTRIBUTES;
        }
    }
}
