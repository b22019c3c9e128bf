using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace UnifiedTools
{
    #region FileLocationEnum
    /// <summary>
    /// The numeric values are the contract: the Delphi side maps the same numbers, so new members
    /// go only at the end and existing ones must not be reordered.
    /// </summary>
    public enum FileLocationEnum
    {
        // This enum needs to align with UnifiedTools.PathManager.GetLocationPath in both Delphi and .NET
        PictureFiles = 0,
        RadiologyFiles,
        LabFiles,
        MediaFiles,
        ScenarioFiles,
        ThemeFiles,
        VocalFiles,
        HandlerFiles,
        TrendFiles,
        LearningObjectivesFiles,
        EquipmentCheckListFiles,
        EventsFiles,
        CustomEventsFiles,
        StandardEventsFiles,
        SoundPresetsFiles,
        MonitorLayoutFiles,
        CategoryIconFiles,
        Resources,
        Default,
        Base,
        OfflinePackages,
        PhaseFiles,
        IAProfiles,
        Patients,
        SavedSessions,
        WindowLayout,
        CtgFiles,
        Excel,
        SimStore2020,
        IngMarLungModel
    }
    #endregion

    #region FileSuffixEnum
    /// <summary>
    /// Values map to file-type filters by position, so append new members only at the end.
    /// </summary>
    public enum FileSuffixEnum
    {
        // This enum needs to align with UnifiedTools.Components.PathEditor.ConfigureFileTypeList in .NET
        All = 0,
        Sound,
        Media,
        Picture,
        Document,
        Text,
        Handler,
        Trend,
        Scenario,
        Theme,
        ScenarioOrTheme,
        Xml,
        MonitorLayout,
        Icons,
        OfflinePackages, // for Offline Packages
        Phase, //For *.uop
        IAProfiles,
        WindowLayouts, //WindowLayout
        CtgFile, //Window Layout *.CTG
        SavedSessions,
        PatientFiles, //*.PT
        PatientActionFiles, //*.PTAS
        CsvFile, //*.CSV
        Excel, // *.XLSX
        IngMarLungModel
    }
    #endregion

    /// <summary>
    /// The user's folders, from FileLocations.xml beside the program (a List of
    /// SettingsFileLocation as XmlSerializer writes it); no file means the defaults.
    /// </summary>
    public class PathManager : FileLocationManager
    {
        public PathManager()
            : base(ReadFileLocations(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FileLocations.xml")))
        {
        }

        private static List<SettingsFileLocation> ReadFileLocations(string file)
        {
            if (!File.Exists(file))
            {
                return new List<SettingsFileLocation>();
            }
            using (XmlReader reader = XmlReader.Create(file))
            {
                return (List<SettingsFileLocation>)new XmlSerializer(typeof(List<SettingsFileLocation>)).Deserialize(reader);
            }
        }

        /// <summary>
        /// The location's folder, made when it is missing.
        /// </summary>
        public string GetLocationPath(FileLocationEnum location)
        {
            return GetPath(location, null, null, -1, true);
        }
    }
}
