/*
 * Holds the settings of one simulation course run: start time, scenario root and service URLs, the
 * instructor and selected users, scenario paths, the chosen scenario, a session flag and a course
 * mode.
 */
using System;
using System.Collections.Generic;

namespace UnifiedTools_CS
{
    public class SimulationCourseConfiguration
    {
        public DateTime Started { get; set; }
        public string ScenarioRoot { get; set; }
        public string UsersURL { get; set; }
        public string ScenariosURL { get; set; }
        public string UploadURL { get; set; }
        public string CatalogURL { get; set; }
        public SimulationCourseUser Instructor { get; set; }
        public List<SimulationCourseUser> SelectedUsers { get; set; }
        public List<string> ScenarioPaths { get; set; }
        public SimulationCourseScenario Scenario { get; set; }
        public bool IsRunningEcohubSession { get; set; }
        public string CourseMode { get; set; }

    }
}
