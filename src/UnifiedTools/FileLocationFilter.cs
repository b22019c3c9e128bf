/*
 * Builds Open/Save file dialog filter strings from two static lookup tables: one maps each suffix
 * kind to a semicolon-separated list of wildcard patterns, and the other maps each file location
 * to a suffix kind. GetFilter turns locations or suffix kinds into name/pattern pairs, with
 * display names translated under the current UI culture. It hands those pairs to GetFilterFromRaw,
 * which formats each pair and appends a translated all-files entry. GetDefaultSuffix picks the
 * first pattern of a list, optionally without its leading asterisk. Every lookup uses the
 * dictionary indexer, so a key missing from either table throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnifiedTranslation;

namespace UnifiedTools
{
    public static class FileLocationFilter
    {
        /// <summary>
        /// Each value is a semicolon-separated list of wildcard patterns in the form a file dialog
        /// filter expects. GetDefaultSuffix takes the first entry as the preferred extension, so
        /// the order within a list matters.
        /// </summary>
        private static readonly Dictionary<FileSuffixEnum, String> suffices = new Dictionary<FileSuffixEnum, String>() { 
            {FileSuffixEnum.All, "*.*" },
            {FileSuffixEnum.Sound, "*.wav" },
            {FileSuffixEnum.Media, "*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.txt;*.pdf;*.htm;*.html;*.mpg;*.mpeg;*.mp3;*.mp4;*.wma;*.wmv;*.avi;*.wav;*.264" },
            {FileSuffixEnum.Picture, "*.png;*.jpg;*.jpeg;*.bmp;*.gif" },
            {FileSuffixEnum.Document, "*.txt;*.pdf;*.htm;*.html;" },
            {FileSuffixEnum.Text, "*.txt" },
            {FileSuffixEnum.Handler, "*.hnx" },
            {FileSuffixEnum.Trend, "*.tnd" },
            {FileSuffixEnum.Scenario, "*.scx" },
            {FileSuffixEnum.Theme, "*.thx;*.thm" },
            {FileSuffixEnum.ScenarioOrTheme, "*.scx;*.thx;*.thm" },
            {FileSuffixEnum.Xml, "*.xml" },
            {FileSuffixEnum.MonitorLayout, "*.monlt" },
            {FileSuffixEnum.Icons, "*.png;*.jpg;*.jpeg" },
            {FileSuffixEnum.OfflinePackages, "*.zip" },
            {FileSuffixEnum.Phase, "*.phx" },
            {FileSuffixEnum.IAProfiles, "*.ricfg" },
            {FileSuffixEnum.WindowLayouts, "*" },
            {FileSuffixEnum.CtgFile, "*" },
            {FileSuffixEnum.SavedSessions, "*.ssx" },
            {FileSuffixEnum.PatientFiles, "*.pt" },
            {FileSuffixEnum.PatientActionFiles, "*.useraction" },
            {FileSuffixEnum.CsvFile, "*.csv" },
            {FileSuffixEnum.Excel, "*.xls" },
            {FileSuffixEnum.IngMarLungModel, "*.pat" }
        };

        /// <summary>
        /// Several locations share one suffix kind, so the mapping only runs from location to
        /// suffix. A location missing here makes GetDefaultSuffix(FileLocationEnum, bool) and
        /// GetFilter(bool, FileLocationEnum[]) throw.
        /// </summary>
        private static readonly Dictionary<FileLocationEnum, FileSuffixEnum> locationToSuffixMap = new Dictionary<FileLocationEnum, FileSuffixEnum>() {
            {FileLocationEnum.PictureFiles, FileSuffixEnum.Picture},
            {FileLocationEnum.RadiologyFiles, FileSuffixEnum.Picture},
            {FileLocationEnum.LabFiles, FileSuffixEnum.Document},
            {FileLocationEnum.MediaFiles, FileSuffixEnum.Media},
            {FileLocationEnum.ScenarioFiles, FileSuffixEnum.Scenario},
            {FileLocationEnum.ThemeFiles, FileSuffixEnum.Theme},
            {FileLocationEnum.VocalFiles, FileSuffixEnum.Sound},
            {FileLocationEnum.HandlerFiles, FileSuffixEnum.Handler},
            {FileLocationEnum.TrendFiles, FileSuffixEnum.Trend},
            {FileLocationEnum.LearningObjectivesFiles, FileSuffixEnum.Text},
            {FileLocationEnum.EquipmentCheckListFiles, FileSuffixEnum.Text},
            {FileLocationEnum.EventsFiles, FileSuffixEnum.Xml},
            {FileLocationEnum.CustomEventsFiles, FileSuffixEnum.Xml},
            {FileLocationEnum.StandardEventsFiles, FileSuffixEnum.Xml},
            {FileLocationEnum.SoundPresetsFiles, FileSuffixEnum.Xml},
            {FileLocationEnum.MonitorLayoutFiles, FileSuffixEnum.MonitorLayout},
            {FileLocationEnum.CategoryIconFiles, FileSuffixEnum.Icons},
            {FileLocationEnum.Default, FileSuffixEnum.All},
            {FileLocationEnum.Base, FileSuffixEnum.All},
            {FileLocationEnum.Resources, FileSuffixEnum.All},
            {FileLocationEnum.OfflinePackages, FileSuffixEnum.OfflinePackages},
            {FileLocationEnum.PhaseFiles, FileSuffixEnum.Phase},
            {FileLocationEnum.IAProfiles, FileSuffixEnum.IAProfiles},
            {FileLocationEnum.SavedSessions, FileSuffixEnum.SavedSessions},
            {FileLocationEnum.WindowLayout, FileSuffixEnum.WindowLayouts},
            {FileLocationEnum.CtgFiles, FileSuffixEnum.CtgFile},
            {FileLocationEnum.Patients, FileSuffixEnum.PatientActionFiles},
            {FileLocationEnum.Excel, FileSuffixEnum.Excel},
            {FileLocationEnum.SimStore2020, FileSuffixEnum.ScenarioOrTheme},
            {FileLocationEnum.IngMarLungModel, FileSuffixEnum.IngMarLungModel}
        };

        /// <summary>
        /// return the suffices that corespond to the fileSuffix as a string that can be used in the Open/SaveFile dialog filter.
        /// </summary>
        /// <param name="suffix">the suffices with the corespnding name</param>
        public static string GetSuffices(FileSuffixEnum suffix)
        {
            // The indexer throws KeyNotFoundException for an unmapped suffix rather than returning
            // null.
            return suffices[suffix];
        }

        public static string GetDefaultSuffix(FileLocationEnum location, bool removeAsterisk)
        {
            // Resolves the location to its suffix kind first. For example, ThemeFiles maps to
            // Theme, which gives "*.thx", or ".thx" when removeAsterisk is true.
            return GetDefaultSuffix(locationToSuffixMap[location], removeAsterisk);
        }

        public static string GetDefaultSuffix(FileSuffixEnum suffix, bool removeAsterisk)
        {
            string result = "";
            // Split always returns at least one element, so all[0] exists. For the Picture list
            // "*.png;*.jpg;..." it is "*.png".
            string[] all = suffices[suffix].Split(';');
            if (all != null && all[0] != null)
            {
                string one = all[0];

                // An empty first entry leaves the result as the empty string.
                if( one.Length > 0)
                {
                    // Only one leading asterisk is stripped, so "*.*" becomes ".*" and the bare
                    // "*" of WindowLayouts becomes an empty string.
                    if (removeAsterisk && one[0] == '*')
                    {
                        result = one.Substring(1);
                    }
                    else
                    {
                        result = one;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// {0} is the display name and {1} the pattern list. The pattern list appears both in the
        /// visible label and after the pipe as the actual filter, e.g. "Picture Files (*.jpg)
        /// |*.jpg".
        /// </summary>
        private static readonly String FilterFormat = "{0} ({1}) |{1}";

        /// <summary>
        /// usefull in creating combined filters for the file dialog.
        /// </summary>
        /// <param name="args">Use only pairs, example: "Picture Files", "*.jpg", "All Files, "*.*". Must be an even amount</param>
        /// <returns>Filter as string that can be used in the Open/SaveFile dialog filter</returns>
        public static string GetFilterFromRaw(params string[] args)
        {
            List<String> filters = new List<string>();

            string name = null;
            foreach (string s in args)
            {
                // Arguments are consumed alternately as a name and then a pattern. With an odd
                // count, the last name never gets a pattern and adds no entry.
                if (name == null)
                {
                    name = s;
                }
                else
                {
                    filters.Add(String.Format(FilterFormat, name, s));
                    // Resetting name makes the next argument start a new pair.
                    name = null;
                }
            }
            // The all-files entry is always appended last, even when args is empty, so the result
            // is never an empty string. Its label comes from the translation key Filter_AllFiles.
            filters.Add(String.Format(FilterFormat, TranslatePresentationEnum("Filter", "AllFiles"), suffices[FileSuffixEnum.All]));

            // Entries are joined with the same pipe used inside each entry, giving the alternating
            // label|pattern sequence that a file dialog filter uses.
            return String.Join("|", filters.ToArray());
        }

        public static string GetFilter(bool firstSuffixOnly, params FileLocationEnum[] locations)
        {
            List<String> args = new List<string>();
            foreach (FileLocationEnum loc in locations)
            {
                // The display name is looked up under a key of the form FileLocationEnum_ plus the
                // location name, e.g. FileLocationEnum_PictureFiles.
                args.Add(TranslatePresentationEnum("FileLocationEnum", loc.ToString()));
                FileSuffixEnum suffix = locationToSuffixMap[loc];
                // firstSuffixOnly narrows a multi-pattern entry such as Picture to just "*.png".
                // The asterisk is kept here because the filter needs a wildcard.
                args.Add(firstSuffixOnly ? GetDefaultSuffix(suffix, false) : GetSuffices(suffix));
            }
            return GetFilterFromRaw(args.ToArray());
        }
        public static string GetFilter(bool firstSuffixOnly, params FileSuffixEnum[] suffixes)
        {
            List<String> args = new List<string>();
            foreach (FileSuffixEnum suffix in suffixes)
            {
                // Suffix kinds are also translated under the FileLocationEnum prefix, e.g.
                // FileLocationEnum_Picture, so translations must exist under that prefix for
                // suffix names too.
                args.Add(TranslatePresentationEnum("FileLocationEnum", suffix.ToString()));
                args.Add(firstSuffixOnly ? GetDefaultSuffix(suffix, false) : GetSuffices(suffix));
            }
            return GetFilterFromRaw(args.ToArray());
        }

        /// <summary>
        /// Lists the members of enum type T by reading its public static fields, which for an enum
        /// are its named values, and parsing each field name back into a value. The result follows
        /// the order in which reflection returns the fields. For a non-enum T, Enum.Parse throws on
        /// the first public static field.
        /// </summary>
        public static List<T> GetNames<T>()
        {
            Type t = typeof(T);
            List<T> result = new List<T>();
            FieldInfo[] infos = t.GetFields(BindingFlags.Static | BindingFlags.Public);

            foreach (FieldInfo info in infos)
            {
                result.Add((T)Enum.Parse(t, info.Name, true));
            }

            return result;
        }

        public static string TranslatePresentationEnum(string enumName, string enumValue)
        {
            // The key has the form enumName_enumValue and is resolved for the calling thread's UI
            // culture, so the same arguments can give different text on different threads.
            return Translator.TranslatePresentation(enumName + "_" + enumValue, System.Threading.Thread.CurrentThread.CurrentUICulture);
        }
    }
}
