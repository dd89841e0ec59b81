/*
 * Answers whether Wls is installed and accepts plugin Guids to add.
 */
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins
{
    public interface ILegacyVoidPluginRegistrar
    {
        bool IsWlsInstalled();
        void AddPluginGuid(Guid guid);
    }
}
