using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using Evvovik.Quatato.Domain;

namespace Evvovik.Quatato.Visualization.CommonCli.DataTypes
{
    /// <summary>
    /// The lookup-table manager of the native volume renderer: it keeps the transfer function's control points
    /// and rebuilds the colour model (bone and soft tissue from the volume's bone grey value) when they or the
    /// bone value change. Plain: the native colour table that the control points shape is not rebuilt, as the
    /// Direct3D renderer is not.
    /// </summary>
    public class LutManager
    {
        private readonly TFModelVolumeColorRendering _colorModel;
        private IList<IControlPointModel> _controlPoints = new List<IControlPointModel>();

        public LutManager(TFModelVolumeColorRendering colorModel, VolumeDataProperties volumeDataProperties)
        {
            _colorModel = colorModel;
            VolumeDataProperties = volumeDataProperties;
        }

        public VolumeDataProperties VolumeDataProperties { get; }

        public IList<IControlPointModel> ControlPoints
        {
            get => _controlPoints;
            set
            {
                _controlPoints = value ?? new List<IControlPointModel>();
                UpdateTransferFunction();
            }
        }

        public void UpdateTransferFunction()
        {
            _colorModel.Update();
        }
    }
}
