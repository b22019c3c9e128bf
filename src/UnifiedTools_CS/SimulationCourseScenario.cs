/*
 * Plain settable record of one scenario entry: version, URL, id, title, instructor flag, MD5 and
 * local file path.
 */
namespace UnifiedTools_CS
{
    public class SimulationCourseScenario
    {
        public string ver { get; set; }
        public string url { get; set; }
        public string id { get; set; }
        public string title { get; set; }
        public string includeinstructor { get; set; }
        public string md5 { get; set; }
        public string localFilePath { get; set; }
    }
}
