/*
 * Checks how scenario lists turn download URLs into local file paths under a chosen folder, and
 * how user records cut a prefix off a full name for display. Each test builds records with object
 * initializers, calls one member and asserts on the fields it sets or derives.
 */
using System.Collections.Generic;
using System.IO;
using UnifiedTools_CS;
using Xunit;

namespace UnifiedTools.Tests
{
    public class SimulationCourseTests
    {
        [Fact]
        public void GenerateLocalFilenameTakesTheLastUrlSegment()
        {
            SimulationCourseScenarioList list = new SimulationCourseScenarioList {
                scenarios = new List<SimulationCourseScenario> { new SimulationCourseScenario { url = "http://h/a/b/case.zip" } } };

            list.GenerateLocalFilename("local");

            Assert.Equal(Path.Combine("local", "case.zip"), list.scenarios[0].localFilePath);
        }

        [Fact]
        public void GenerateLocalFilenameStripsALeadingSeparator()
        {
            SimulationCourseScenarioList list = new SimulationCourseScenarioList {
                scenarios = new List<SimulationCourseScenario> { new SimulationCourseScenario { url = "/case.zip" }, new SimulationCourseScenario { url = @"\case2.zip" } } };

            // A leading separator has to go, because Path.Combine returns a rooted second part
            // such as "/case.zip" unchanged and would drop the "local" folder.
            list.GenerateLocalFilename("local");

            Assert.Equal(Path.Combine("local", "case.zip"), list.scenarios[0].localFilePath);
            Assert.Equal(Path.Combine("local", "case2.zip"), list.scenarios[1].localFilePath);
        }

        [Fact]
        public void UserNamesDropThePrefix()
        {
            // With "school|Ann Lee", everything up to the bar is cut for name and DisplayName,
            // while fullName keeps the whole value.
            SimulationCourseUser user = new SimulationCourseUser { fullName = "school|Ann Lee" };

            Assert.Equal("Ann Lee", user.name);
            Assert.Equal("Ann Lee", user.DisplayName);
            Assert.Equal("school|Ann Lee", user.fullName);
        }

        [Fact]
        public void EmptyRecordsGiveDefaults()
        {
            // A list built with no scenarios must run without throwing, and a user with no name
            // shows "?".
            new SimulationCourseScenarioList().GenerateLocalFilename("local");

            Assert.Equal("?", new SimulationCourseUser().DisplayName);
        }
    }
}
