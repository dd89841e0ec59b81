/*
 * A tree root item whose Children list can be replaced and which records whether it is a network
 * path.
 */
using System.Collections.Generic;

namespace VelnoLin.Presentation.Controls.OpenDialog.Model
{
    public class OpenFolderRoot : OpenFolderItem
    {
        public override ICollection<OpenFolderItem> Children { get; set; }

        public bool IsNetworkPath { get; set; }
    }
}
