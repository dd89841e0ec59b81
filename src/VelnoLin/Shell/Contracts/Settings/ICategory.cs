using System.ComponentModel;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Shell.Contracts.Settings
{
    /// <summary>
    /// Category of a settings section, holding up to three content variants; any of them may be
    /// null.
    /// </summary>
    public interface ICategory
    {
        /// <summary>
        /// Internal key to identify the category.
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Display name of the category.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Hint for the order of the categories inside a section.
        /// </summary>
        int OrderHint { get; }

        /// <summary>
        /// Reset content after section is activated.
        /// This will be set automatically when any registered content implements IResetOnActivationPolicy.
        /// </summary>
        bool ResetOnActivation { get; }

        /// <summary>
        /// Content dependent on the StationaryWorkplaceId.
        /// </summary>
        IContent StationSpecificContent { get; }

        /// <summary>
        /// Content independent from the StationaryWorkplaceId.
        /// </summary>
        IContent GlobalContent { get; }

        /// <summary>
        /// Content without adaption on fixed station or global.
        /// </summary>
        IContent UndefinedContent { get;  }
    }
}
