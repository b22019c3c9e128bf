/*
 * Wraps a Windows Script Host shortcut file kept in one of the user's configured folders. The
 * constructor resolves that folder through PathManager, makes sure the file exists, and loads it
 * through WshShell. The setters change only the loaded shortcut, and Save writes it back.
 */
using System.IO;
using IWshRuntimeLibrary;
using File = System.IO.File;

namespace UnifiedTools
{
    public class Shortcut
    {
        private IWshShortcut shortcut;
        private UnifiedTools.PathManager pathManager;

        public string IconLocation
        {
            set
            {
                this.shortcut.IconLocation = value;
            }
        }
        public string TargetPath
        {
            set
            {
                this.shortcut.TargetPath = value;
            }
        }

        ///<summary>
        /// Creates an object to deal with a shortcut
        ///</summary>
        public Shortcut(FileLocationEnum shortcutLocation, string shortcutFile)
        {
            this.pathManager = new UnifiedTools.PathManager();
            string shortcutFilePath = Path.Combine(pathManager.GetLocationPath(shortcutLocation), shortcutFile);
            // An existing shortcut file is loaded as it stands; only a missing one gets an empty
            // file first.
            if (!File.Exists(shortcutFilePath))
            {
                File.CreateText(shortcutFilePath).Close();
            }
            this.shortcut = (IWshShortcut)new IWshRuntimeLibrary.WshShell().CreateShortcut(shortcutFilePath);
        }

        ///<summary>
        /// Save the shortcut
        ///</summary>
        public void Save()
        {
            // Values set through IconLocation and TargetPath stay in memory until this call.
            shortcut.Save();
        }
    }
}
