/*
 * Describes one File entry in configuration and exposes its Name attribute read-only; FileList
 * uses Name as the entry's key.
 */
using System.Configuration;

namespace VelnoLin.Business.Provisioning.Configuration
{
   public class FileListElement : ConfigurationElement
   {
      #region Public Properties

      [ConfigurationProperty("Name")]
      public string Name => this["Name"] as string;

      #endregion Public Properties

      #region Public Methods

      public override string ToString() => "Name='" + Name + "'";

      #endregion Public Methods
   }
}
