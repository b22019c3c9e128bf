using System.Collections.Generic;

namespace UnifiedTools_CS
{
    /// <summary>
    /// The content of resource.remove.txt, as XmlSerializer reads it: target files whose name ends
    /// with NameSearch are removed, when their MD5 matches or MD5 is empty.
    /// </summary>
    public class RemovalData
    {
        public class RemovalItem
        {
            public string NameSearch { get; set; }
            public string MD5 { get; set; }
        }

        public List<RemovalItem> Remove { get; set; }
    }
}
