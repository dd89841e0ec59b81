/*
 * Versionable configuration that holds a single CephProjectionType setting, set to AP by the
 * constructor and identified by the fixed string "PresentationConfiguration".
 */
using System.Linq.Expressions;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration;

namespace Evvovik.Sidexis.Business.Common.Configuration
{
    [ExportFenterixObject(typeof(IVersionableConfiguration))]
    public class PresentationConfiguration : IVersionableConfiguration
    {
        public PresentationConfiguration()
        {
            CephProjectionType = CephProjectionType.AP;
        }

        public CephProjectionType CephProjectionType { get; set; }

        public string TypeIdentifier
        {
            // The identifier is a literal, so it stays the same for every instance.
            get { return "PresentationConfiguration"; }
        }
    }
}
