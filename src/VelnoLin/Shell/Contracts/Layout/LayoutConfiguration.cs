/*
 * Versionable configuration holding a list of saved dockable-view layout entries, identified by a
 * constant TypeIdentifier string.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Shell.Contracts.Layout
{
    public class LayoutConfiguration : IVersionableConfiguration
    {
        #region Constructors (1) 

        public LayoutConfiguration()
        {
            // Starts with an empty list so a fresh configuration can be filled without null
            // checks; the public setter can still replace it.
            Configurations = new List<DockableViewConfiguration>();
        }

        #endregion Constructors 

        #region Properties (2) 
    
        public List<DockableViewConfiguration> Configurations { get; set; }

        public string TypeIdentifier
        {
            get { return "LayoutConfiguration"; }
        }
        #endregion Properties 
    }
}
