/*
 * Holds patient-list settings as a dictionary keyed by view class, and each new instance is seeded
 * with entries for the main and import views. Each view-class entry carries its own sort column,
 * sort direction and per-column settings. The fixed type identifier is exposed through the
 * versionable configuration contract.
 */
using System;
using System.ComponentModel;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.PatientManagement.PatientList.Configuration
{
    [Serializable]
    public class PatientListConfiguration : IVersionableConfiguration
    {
        public static readonly string MAIN_VIEW_CLASS;
        public static readonly string IMPORT_VIEW_CLASS;

        /// <summary>
        /// Runs before the first instance is built, so the instance constructor always sees both
        /// view-class keys already set.
        /// </summary>
        static PatientListConfiguration()
        {
            MAIN_VIEW_CLASS = "Main";
            IMPORT_VIEW_CLASS = "Import";
        }

        public PatientListConfiguration()
        {
            // The main view starts with newest media first and the import view sorts by last name
            // ascending; column settings in both stay null until assigned.
            Entries = new SerializableDictionary<string, PatientListViewClassConfigurationEntry>
            {
                {
                    MAIN_VIEW_CLASS,
                    new PatientListViewClassConfigurationEntry
                    {
                        SortColumn = "LatestMediaDate",
                        SortDirection = ListSortDirection.Descending
                    }
                },
                {
                    IMPORT_VIEW_CLASS,
                    new PatientListViewClassConfigurationEntry
                    {
                        SortColumn = "LastName",
                        SortDirection = ListSortDirection.Ascending
                    }
                }
            };
        }

        public string TypeIdentifier { get { return "PatientListConfiguration"; } }

        public SerializableDictionary<string, PatientListViewClassConfigurationEntry> Entries { get; set; }
    }
}
