/*
 * Describes one Folder entry in configuration through two read-only attributes. Name keys the
 * entry in FolderList, and MatchPattern is the value that FolderList.MatchPatterns collects from
 * each entry.
 */
using System.Configuration;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Configuration
{
   public class FolderListElement : ConfigurationElement
   {
      #region Public Properties

      [ConfigurationProperty("Name")]
      public string Name => this["Name"] as string;

      [ConfigurationProperty("MatchPattern")]
      public string MatchPattern => this["MatchPattern"] as string;

      #endregion Public Properties

      #region Public Methods

      public override string ToString() =>
          string.Concat(new string[] { "Name='", Name, "';MatchPattern='", MatchPattern, "'" });

      #endregion Public Methods
   }
}
