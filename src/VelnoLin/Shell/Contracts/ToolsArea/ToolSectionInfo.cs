/*
 * Immutable description of a tools-area section: a Guid key, a display name and an optional
 * ordering hint that is null when not given.
 */
using System;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    public class ToolSectionInfo
    {
        #region Constructors

        public ToolSectionInfo(Guid key, string displayName, int? orderHint = null)
        {
            Key = key;
            DisplayName = displayName;
            OrderHint = orderHint;
        }

        #endregion Constructors

        #region Public Properties

        public Guid Key { get; }

        public string DisplayName { get; }

        public int? OrderHint { get; }

        #endregion Public Properties
    }
}
