using System;
using System.ComponentModel;
using System.Windows.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.TransferFunction
{
    public interface IControlPointModel : ICloneable, INotifyPropertyChanged
    {
        double Value {get;set;}
        /// <summary>
        /// Read-only offset of Value, derived by the implementation.
        /// </summary>
        double CurrentValueOffset { get; }
        Color Color {get;set;}
        /// <summary>
        /// Use this to serialized/save control points for a given transfer function.
        /// </summary>
        Guid Key { get; }
    }
}
