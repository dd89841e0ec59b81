using System;

namespace VelnoLin.Shell.Contracts.Help
{
    // ReSharper disable once CheckNamespace
    public interface ISupportsHelp
    {
        /// <summary>
        /// Id used to look up the help content for this element.
        /// </summary>
        Guid GetContentId();
    }
}
