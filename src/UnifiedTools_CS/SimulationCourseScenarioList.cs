using System.Collections.Generic;
using System.IO;

namespace UnifiedTools_CS
{
    /// <summary>
    /// A scenario list, each entry giving a download url that is mapped onto a local file path.
    /// </summary>
    public class SimulationCourseScenarioList
    {
        public string mode { get; set; }
        public List<SimulationCourseScenario> scenarios { get; set; }
        /// <summary>
        /// Sets each scenario's localFilePath to localFolder plus the last path segment of its url,
        /// for example "a/b/case.zip" or "/case.zip" gives localFolder\case.zip. A null url throws.
        /// </summary>
        public void GenerateLocalFilename(string localFolder)
        {
            if (scenarios != null)
            {
                foreach (SimulationCourseScenario scenario in scenarios)
                {
                    string name = scenario.url;
                    if (name.LastIndexOf("/") >= 0)
                    {
                        name = name.Substring(name.LastIndexOf("/") + 1);
                    }
                    if (name.LastIndexOf("\\") >= 0)
                    {
                        name = name.Substring(name.LastIndexOf("\\") + 1);
                    }
                    scenario.localFilePath = Path.Combine(localFolder, name);
                }
            }
        }
    }
}
