/*
 * Holds one column's saved position, visibility and width, each nullable so an entry can leave any
 * of the three unset.
 */
using System;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.PatientManagement.PatientList.Configuration
{
    [Serializable]
    public class PatientListColumnConfigurationEntry
    {
        public PatientListColumnConfigurationEntry() { }

        public int? Index { get; set; }

        public bool? IsVisible { get; set; }

        public double? Width { get; set; }
    }
}
