using System.CodeDom.Compiler;
using System.IO;

namespace VelnoLin.Tools.Extensions.TempFiles
{
   /// <summary>
   /// Collection of methods to create tempfiles that are deleted when call <see cref="RemoveAll()"/> is called.
   /// </summary>
   public static class DisappearingTempfiles
   {
      /// <summary>
      /// Created lazily by the first CreateNewName call, so RemoveAll before any name was created
      /// does nothing.
      /// </summary>
      private static TempFileCollection _allTempfiles = null;

      /// <summary>
      /// Creates a name for a temporary file that will disappear (be deleted) as soon as <see cref="RemoveAll()"/> is called.
      /// </summary>
      public static string CreateNewName()
      {
         if (_allTempfiles == null)
         {
            _allTempfiles = new TempFileCollection();
            // KeepFiles false makes Delete remove every added file, regardless of the keep flag
            // given per file.
            _allTempfiles.KeepFiles = false;
         }

         // Path.GetTempFileName already creates an empty file on disk, so the returned name refers
         // to an existing file that must be deleted later.
         var newTempfile = Path.GetTempFileName();
         _allTempfiles.AddFile(newTempfile, false);
         return newTempfile;
      }

      /// <summary>
      /// Deletes all temporary files ever created with <see cref="CreateNewName()"/>
      /// </summary>
      public static void RemoveAll()
      {
         if (_allTempfiles != null)
         {
            _allTempfiles.Delete();
         }
      }
   }
}
