using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace VelnoLin.Presentation.Controls.OpenDialog.Model
{
    /// <summary>
    /// A folder of the open dialog's tree; its subfolders are read when they are first asked for.
    /// </summary>
    public class OpenFolderItem
    {
        private ICollection<OpenFolderItem> _children;

        public OpenFolderItem()
        {
        }

        public OpenFolderItem(string path)
        {
            Path = path;
        }

        public string Name { get; set; }

        public string Path { get; }

        public ImageSource Image { get; set; }

        /// <summary>
        /// The subfolders, named by their folder names; none for a folder that cannot be read.
        /// </summary>
        public virtual ICollection<OpenFolderItem> Children
        {
            get => _children ?? (_children = ReadChildren());
            set => _children = value;
        }

        private ICollection<OpenFolderItem> ReadChildren()
        {
            if (string.IsNullOrEmpty(Path))
                return new List<OpenFolderItem>();

            try
            {
                return new DirectoryInfo(Path).GetDirectories()
                    .Where(d => (d.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                    .Select(d => new OpenFolderItem(d.FullName) { Name = d.Name })
                    .ToList();
            }
            catch (IOException)
            {
                return new List<OpenFolderItem>();
            }
            catch (System.UnauthorizedAccessException)
            {
                return new List<OpenFolderItem>();
            }
        }
    }
}
