/*
 * Holds a name and a path string, both settable with no checks.
 */
using System;

namespace UnifiedTools
{
    public class FileLocation
    {
        public String Name { get; set; }
        public String Path { get; set; }
    }
}
