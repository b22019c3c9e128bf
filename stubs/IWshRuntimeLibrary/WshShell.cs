// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which Mono does not have.
// A shortcut here is a text file holding "TargetPath=" and "IconLocation=" lines, not a real .lnk.
using System.IO;
using System.Linq;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public class WshShell
    {
        /// <summary>
        /// Opens the shortcut at path, taking the values an existing file holds.
        /// </summary>
        public IWshShortcut CreateShortcut(string path)
        {
            return new WshShortcut(path);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string path;

            public string TargetPath { get; set; }
            public string IconLocation { get; set; }

            public WshShortcut(string path)
            {
                this.path = path;
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path);
                    TargetPath = Read(lines, "TargetPath=");
                    IconLocation = Read(lines, "IconLocation=");
                }
            }

            private static string Read(string[] lines, string key)
            {
                return lines.Where(l => l.StartsWith(key)).Select(l => l.Substring(key.Length)).FirstOrDefault();
            }

            public void Save()
            {
                File.WriteAllLines(path, new[] { "TargetPath=" + TargetPath, "IconLocation=" + IconLocation });
            }
        }
    }
}
