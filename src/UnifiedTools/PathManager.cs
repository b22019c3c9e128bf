using System.Xml;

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
}
