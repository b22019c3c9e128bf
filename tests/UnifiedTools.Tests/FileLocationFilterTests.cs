/*
 * Checks the dialog filter strings that FileLocationFilter builds. Each entry is a display name
 * with its patterns in parentheses, then a bar and the same patterns; entries are joined by bars
 * and the string closes with an All files entry. The other facts cover the suffix helpers and the
 * member order of GetNames.
 */
using System.Linq;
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

        [Fact]
        public void GetDefaultSuffixTakesTheFirstPattern()
        {
            // Passing true drops the leading asterisk, so *.thx becomes .thx; WindowLayout has no
            // pattern and gives an empty string.
            Assert.Equal("*.thx", FileLocationFilter.GetDefaultSuffix(FileLocationEnum.ThemeFiles, false));
            Assert.Equal(".thx", FileLocationFilter.GetDefaultSuffix(FileLocationEnum.ThemeFiles, true));
            Assert.Equal("", FileLocationFilter.GetDefaultSuffix(FileLocationEnum.WindowLayout, true));
        }

        [Fact]
        public void FiltersKeepTheFirstPatternOrDropAnUnpairedName()
        {
            Assert.Equal("Theme files (*.thx) |*.thx|All files (*.*) |*.*", FileLocationFilter.GetFilter(true, FileLocationEnum.ThemeFiles));
            // Raw arguments pair up as name and pattern, so a trailing name with no pattern is
            // dropped; no arguments leaves only All files.
            Assert.Equal("Pictures (*.png) |*.png|All files (*.*) |*.*", FileLocationFilter.GetFilterFromRaw("Pictures", "*.png", "Orphan"));
            Assert.Equal("All files (*.*) |*.*", FileLocationFilter.GetFilterFromRaw());
        }

        [Fact]
        public void GetNamesListsTheMembersInEnumOrder()
        {
            Assert.Equal(System.Enum.GetNames(typeof(FileLocationEnum)), FileLocationFilter.GetNames<FileLocationEnum>().Select(location => location.ToString()));
        }
    }
}
