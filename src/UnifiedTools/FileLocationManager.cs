using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnifiedTools
{
    /// <summary>
    /// Gives the folder of each FileLocationEnum from a list of settings entries, with defaults
    /// under the Base folder for locations that have none.
    /// </summary>
    public class FileLocationManager
    {
        private readonly List<SettingsFileLocation> locations;

        public FileLocationManager(List<SettingsFileLocation> locations)
        {
            this.locations = locations;
        }

        /// <summary>
        /// The Path of the location's entry (index -1: its first, n >= 0: its n-th); with no entry,
        /// a folder named after the member inside Base, and Base itself is "Zalrevel Medical" in
        /// the user's Documents. subFolder and fileName are appended when not null; create makes
        /// the folder when it is missing.
        /// </summary>
        public string GetPath(FileLocationEnum location, string subFolder, string fileName, int index, bool create)
        {
            SettingsFileLocation entry = locations.Where(l => l.FileLocation == location).ElementAtOrDefault(Math.Max(index, 0));
            string path;
            if (entry != null)
            {
                path = entry.Path;
            }
            else if (location == FileLocationEnum.Base)
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Zalrevel Medical");
            }
            else
            {
                path = Path.Combine(GetPath(FileLocationEnum.Base, null, null, -1, false), location.ToString());
            }

            if (subFolder != null)
            {
                path = Path.Combine(path, subFolder);
            }
            if (create && !Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return fileName != null ? Path.Combine(path, fileName) : path;
        }
    }
}
