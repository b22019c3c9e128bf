using System;
using System.Collections.Generic;
using UnifiedTools;

namespace LocationFilters
{
    /// <summary>
    /// Prints the folder of each FileLocationEnum named on the command line, then the Open/Save
    /// dialog filter for all of them.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PathManager pathManager = new PathManager();
            List<FileLocationEnum> locations = new List<FileLocationEnum>();
            foreach (string name in args)
            {
                if (!Enum.IsDefined(typeof(FileLocationEnum), name))
                {
                    Console.WriteLine("{0} is no location, skipped", name);
                    continue;
                }
                FileLocationEnum location = (FileLocationEnum)Enum.Parse(typeof(FileLocationEnum), name);
                locations.Add(location);
                Console.WriteLine("{0}: {1}", location, pathManager.GetLocationPath(location));
            }
            Console.WriteLine(FileLocationFilter.GetFilter(false, locations.ToArray()));
        }
    }
}
