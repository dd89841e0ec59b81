/*
 * Builds the dialog's "Computer" root node and fills it with one child per ready drive, followed
 * by a fixed set of known folders. The constructor creates the root and its icon once. GetComputer
 * rebuilds the root's Children on every call and returns that same root instance, which the Root
 * property also exposes.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using VelnoLin.Presentation.Controls.OpenDialog.Helper;
using VelnoLin.Presentation.Controls.OpenDialog.Utilities;

namespace VelnoLin.Presentation.Controls.OpenDialog.Model
{
    internal class OpenDialogModel
    {
        private readonly OpenFolderRoot _root;

        /// <summary>
        /// Known folders are added after the drives, in this order, and each enum name becomes the
        /// item's display name.
        /// </summary>
        private KnownFolder[] EnabledKnownFolder = new[]
                                                       {
                                                           KnownFolder.Desktop, KnownFolder.Documents,
                                                           KnownFolder.Downloads, KnownFolder.Pictures
                                                       };

        public OpenDialogModel()
        {
            _root = new OpenFolderRoot {Name = "Computer", Image = FileInfoHelper.GetComputerImage(false)};
        }

        public OpenFolderRoot Root
        {
            get { return _root; }
        }

        public OpenFolderRoot GetComputer()
        {
            var children = new List<OpenFolderItem>();
            foreach (var driveInfo in DriveInfo.GetDrives())
            {
                // Reading VolumeLabel on a drive that is not ready throws, so those drives are
                // left out.
                if (driveInfo.IsReady)
                {
                    var sb = new StringBuilder();
                    sb.Append(driveInfo.VolumeLabel);
                    sb.Append(" (");
                    // Drops the trailing character of the drive name, so a drive "D:\" labelled
                    // "Data" shows as "Data (D:) ", trailing space included.
                    sb.Append(driveInfo.Name, 0, driveInfo.Name.Length - 1);
                    sb.Append(") ");

                    var item = new OpenFolderItem(driveInfo.Name) {Name = sb.ToString()};
                    item.Image = FileInfoHelper.GetSmallImage(item.Path, false);
                    children.Add(item);
                }
            }

            foreach (var knownFolder in EnabledKnownFolder)
            {
                var item = new OpenFolderItem(KnownFolders.GetPath(knownFolder)) {Name = knownFolder.ToString()};
                item.Image = FileInfoHelper.GetSmallImage(item.Path, false);
                children.Add(item);
            }

            // Replaces the list rather than appending to it, so repeated calls don't duplicate
            // items.
            _root.Children = children;
            return _root;
        }
    }
}
