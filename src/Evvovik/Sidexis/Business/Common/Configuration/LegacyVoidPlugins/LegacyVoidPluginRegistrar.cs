/*
 * Records plugin GUIDs in a list and reports whether the GUID held in _dicomWorklistGuid is among
 * them. Both methods take the same lock, so additions and checks from different threads see a
 * consistent list.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins;

namespace Evvovik.Sidexis.Business.Common.Configuration.LegacyVoidPlugins
{
    [ExportFenterixObject]
    public class LegacyVoidPluginRegistrar : ILegacyVoidPluginRegistrar
    {
        private readonly Guid _dicomWorklistGuid = new Guid("{FD0109F2-B7EC-4895-8883-072BD5EE21C2}");
        private List<Guid> _installedLegacyPlugins = new List<Guid>();
        private readonly object _accessLock = new object();
        public bool IsWlsInstalled()
        {
            bool inst;
            lock (_accessLock)
            {
                inst = _installedLegacyPlugins.Contains(_dicomWorklistGuid);
            }
            return inst;
        }
        public void AddPluginGuid(Guid guid)
        {
            lock (_accessLock)
            {
                // Adding a GUID that is already present does nothing, so the list holds each GUID
                // once and repeated registration is harmless.
                if (!_installedLegacyPlugins.Contains(guid))
                {
                    _installedLegacyPlugins.Add(guid);
                }
            }
        }
    }
}
