/*
 * Checks how FileLocationManager resolves folders and how Shortcut stores a shortcut. GetPath
 * prefers an entry from the settings list, taking the n-th entry for an index and falling back to
 * a folder named after the member under Base. It creates folders only when asked. The shortcut
 * test writes a FileLocations.xml settings file beside the test assembly so that Shortcut finds
 * its Default folder there, and deletes the file afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace UnifiedTools.Tests
{
    public class LocationTests
    {
        /// <summary>
        /// ScenarioFiles has its own entry and gets it unchanged. ThemeFiles has none, so it
        /// becomes Base joined with the member name.
        /// </summary>
        [Fact]
        public void GetPathGivesTheSettingOrAFolderUnderBase()
        {
            string baseFolder = TestFolders.New();
            string scenarios = TestFolders.New();
            FileLocationManager manager = new FileLocationManager(new List<SettingsFileLocation> {
                new SettingsFileLocation(FileLocationEnum.Base, baseFolder),
                new SettingsFileLocation(FileLocationEnum.ScenarioFiles, scenarios) });

            Assert.Equal(scenarios, manager.GetPath(FileLocationEnum.ScenarioFiles, null, null, -1, false));
            Assert.Equal(Path.Combine(baseFolder, "ThemeFiles"), manager.GetPath(FileLocationEnum.ThemeFiles, null, null, -1, false));
        }

        [Fact]
        public void ShortcutSavesTargetAndIconAndUpdatesInPlace()
        {
            string folder = TestFolders.New();
            // The settings file sits in the application base directory; the finally block deletes
            // it so that later tests do not pick up this Default folder.
            string settings = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "FileLocations.xml");
            using (FileStream stream = File.Create(settings))
            {
                new XmlSerializer(typeof(List<SettingsFileLocation>)).Serialize(stream,
                    new List<SettingsFileLocation> { new SettingsFileLocation(FileLocationEnum.Default, folder) });
            }
            try
            {
                Shortcut shortcut = new Shortcut(FileLocationEnum.Default, "app.lnk");
                shortcut.TargetPath = @"C:\app\app.exe";
                shortcut.IconLocation = @"C:\app\app.ico";
                shortcut.Save();
                // Opening an existing shortcut loads its saved values. Setting only TargetPath and
                // saving therefore keeps the first icon, which the final assertion checks line by
                // line.
                Shortcut update = new Shortcut(FileLocationEnum.Default, "app.lnk");
                update.TargetPath = @"C:\app2\app.exe";
                update.Save();

                Assert.Equal(new[] { @"TargetPath=C:\app2\app.exe", @"IconLocation=C:\app\app.ico" }, File.ReadAllLines(Path.Combine(folder, "app.lnk")));
            }
            finally
            {
                File.Delete(settings);
            }
        }

        /// <summary>
        /// Index -1 behaves like 0 and gives the first MediaFiles entry; index 1 gives the second.
        /// </summary>
        [Fact]
        public void GetPathPicksTheNthEntryAndMakesItsFolderOnlyWhenAsked()
        {
            string first = TestFolders.New();
            string second = TestFolders.New();
            FileLocationManager manager = new FileLocationManager(new List<SettingsFileLocation> {
                new SettingsFileLocation(FileLocationEnum.MediaFiles, first),
                new SettingsFileLocation(FileLocationEnum.MediaFiles, second) });
            string file = Path.Combine(second, "sub", "a.png");

            Assert.Equal(first, manager.GetPath(FileLocationEnum.MediaFiles, null, null, -1, false));
            Assert.Equal(file, manager.GetPath(FileLocationEnum.MediaFiles, "sub", "a.png", 1, false));
            Assert.False(Directory.Exists(Path.GetDirectoryName(file)));
            // With create set to true, GetPath makes the folder after the subfolder is added and
            // before the file name, so sub now exists but a.png is never created.
            Assert.Equal(file, manager.GetPath(FileLocationEnum.MediaFiles, "sub", "a.png", 1, true));
            Assert.True(Directory.Exists(Path.GetDirectoryName(file)));
        }

        /// <summary>
        /// With no entries at all, Base is the Zalrevel Medical folder inside the user's Documents.
        /// </summary>
        [Fact]
        public void BaseDefaultsToAFolderInDocuments()
        {
            Assert.Equal(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Zalrevel Medical"),
                new FileLocationManager(new List<SettingsFileLocation>()).GetPath(FileLocationEnum.Base, null, null, -1, false));
        }
    }
}
