/*
 * Contract for a configurable open-file prompt: callers set options on the properties, then call
 * Launch, which hands back its nullable bool result through a callback instead of returning it.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Presentation.Controls.Contracts
{
    public interface IOpenFileControl
    {
        string DefaultExt { get; set; }
        string Filter { get; set; }
        string FileName { get; set; }

        /// <summary>
        /// Read only.
        /// </summary>
        List<string> FileNames { get; }
        string InitialDirectory { get; set; }
        string Title { get; set; }
        /// <summary>
        /// Owner is typed as object, so the kind of owning window is left to each implementation.
        /// </summary>
        object Owner { get; set; }
        bool AddExtension { get; set; }
        bool Multiselect { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        bool ShowReadOnly { get; set; }
        bool ValidateNames { get; set; }

        /// <summary>
        /// The outcome arrives only through onReady, so anything that depends on the chosen files
        /// belongs in that callback.
        /// </summary>
        void Launch(Action<bool?> onReady);
    }
}
