/*
 * Pairs a FileLocationEnum with a path. The copy constructor copies both properties from another
 * instance and throws if that instance is null, while the parameterless constructor leaves both
 * properties at their defaults.
 */
using System;

namespace UnifiedTools
{
    public class SettingsFileLocation
    {
        public FileLocationEnum FileLocation { get; set; }
        public String Path { get; set; }

        public SettingsFileLocation(SettingsFileLocation other)
            : this(other.FileLocation, other.Path)
        {
        }

        public SettingsFileLocation(FileLocationEnum fileLocation, string path)
        {
            FileLocation = fileLocation;
            Path = path;
        }

        public SettingsFileLocation()
        {
        }
    }
}
