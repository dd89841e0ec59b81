using System;
using System.Xaml;
using Evvovik.Api.AppServices.V5.Types.Device;

namespace Evvovik.Api.AppServices.V5.Internal.ClientModule
{
    internal static class Extensions
    {
        /// <summary>
        /// Only Standard and Oem can be mapped. Any other API scan mode throws, and there is no
        /// fallback.
        /// </summary>
        public static VelnoLin.Tools.Order.ScanMode ToFenterix(this ScanMode scanMode)
        {
            switch (scanMode)
            {
                case ScanMode.Standard:
                    return VelnoLin.Tools.Order.ScanMode.dostandard;
                case ScanMode.Oem:
                    return VelnoLin.Tools.Order.ScanMode.dooem;
                default:
                    throw new System.Exception("Invalid scanMode");
            }
        }
    }
}
