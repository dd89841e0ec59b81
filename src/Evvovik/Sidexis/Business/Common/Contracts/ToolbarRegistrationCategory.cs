/*
 * Fixed set of named toolbar registration categories. The constructor is private, so only the four
 * instances built in the static constructor exist and every caller shares them. All lists every
 * instance, while AllExaminationWorkspaces leaves out PrintPreview.
 */
using System.Collections.Generic;
using VelnoLin.Shell.Widgets.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts
{
    public class ToolbarRegistrationCategory : IRegistrationCategory
    {
        private ToolbarRegistrationCategory(string name)
        {
            Name = name;
        }

        public static IRegistrationCategory LightDesk { get; }
        public static IRegistrationCategory MediaCompare { get; }
        public static IRegistrationCategory Imaging3D { get; }
        public static IRegistrationCategory PrintPreview { get; }

        public static IEnumerable<IRegistrationCategory> All { get; }

        public static IEnumerable<IRegistrationCategory> AllExaminationWorkspaces { get; }

        public string Name { get; }

        /// <summary>
        /// The instances are created before the lists, so neither list can hold null entries.
        /// </summary>
        static ToolbarRegistrationCategory()
        {
            LightDesk = new ToolbarRegistrationCategory("LightDesk");
            MediaCompare = new ToolbarRegistrationCategory("MediaCompare");
            Imaging3D = new ToolbarRegistrationCategory("Imaging3D");
            PrintPreview = new ToolbarRegistrationCategory("PrintPreview");

            All = new List<IRegistrationCategory> { LightDesk, MediaCompare, Imaging3D, PrintPreview };
            AllExaminationWorkspaces = new List<IRegistrationCategory> { LightDesk, MediaCompare, Imaging3D };
        }
    }
}
