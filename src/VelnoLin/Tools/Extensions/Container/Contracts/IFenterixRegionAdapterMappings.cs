/*
 * Associates a control type with the region adapter that serves it.
 */
namespace VelnoLin.Tools.Extensions.Container.Contracts
{
    using System;

    public interface IFenterixRegionAdapterMappings
    {
        void RegisterMapping(Type controlType, IFenterixRegionAdapter regionAdapter);
    }
}
