using VelnoLin.Business.MediaManagement.Contracts.Filters;
using System;

namespace Evvovik.MediaStorage.DataFilter
{
    /// <summary>
    /// Handle that contains the general filterinformations,
    ///
    /// also the directdental specific filter handle
    /// contains the guid of the direct dental plugin 
    /// this keeps the fitlers handle (filter parameters) bond to the dll, 
    /// and assures i can only be created by the direct dental dll
    /// </summary>
    /// <remarks>naming of this class is on purpose so we can directly see from the directDentalPlattform that this key was issued from a evvovik.mediastorage stack</remarks>
    public class DirectDentalDataFilterHandle : IFilterHandle
    {
        /// <summary>
        /// Direct dental data filter handle implementation.
        /// </summary>
        /// <param name="name">Filter name.</param>
        /// <param name="parameters">Filter parameter.</param>
        /// <param name="ddpluginGuid">DirectDental-plugin Guid.</param>
        public DirectDentalDataFilterHandle(string name, string parameters, Guid ddpluginGuid)
        {
            Name = name;
            Parameters = parameters;
            DDFilterPluginGuid = ddpluginGuid;
        }

        /// <summary>
        /// Filter name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Filterparameters.
        /// </summary>
        public string Parameters { get; private set; }

        /// <summary>
        /// Indicator who creates this key 
        /// this should be always the direct dental platform plugin guid
        /// so this key should be created by the platform who also uses the restore ...
        /// </summary>
        public Guid DDFilterPluginGuid { get; private set; }
    }
}
