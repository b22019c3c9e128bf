using Xunit;

namespace UnifiedTools.Tests
{
    public class FileLocationFilterTests
    {
        [Fact]
        public void GetFilterJoinsTranslatedLocationsWithAllFilesLast()
        {
            Assert.Equal("Scenario files (*.scx) |*.scx|Theme files (*.thx;*.thm) |*.thx;*.thm|All files (*.*) |*.*",
                FileLocationFilter.GetFilter(false, FileLocationEnum.ScenarioFiles, FileLocationEnum.ThemeFiles));
        }

        [Fact]
        public void PatientFilesHaveASuffix()
        {
            Assert.Equal("*.pt", FileLocationFilter.GetSuffices(FileSuffixEnum.PatientFiles));
        }
    }
}
