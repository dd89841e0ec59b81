/*
 * Holds a transfer function's title, id and list of control points, and raises a ControlPoints
 * property change through its change-callback list when the list changes. A shared static metadata
 * mapper defines version 1 of the type's map, covering Title, Id and ControlPoints. When an object
 * is rebuilt from metadata, only Title and the control points, each mapped to ControlPointModel,
 * are passed into the constructor.
 */
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Tools.TypeMapping;

namespace VelnoLin.Business.MediaManagement.TransferFunction
{
    /// <inheritdoc cref="ITransferFunctionModel"/>
    public class TransferFunctionModel : NotifyPropertyChangedBase, ITransferFunctionModel
    {
        /// <summary>
        /// Created with ControlPointsChanged as its change callback; exposed read-only through
        /// ControlPoints.
        /// </summary>
        private readonly ChangeActionList<IControlPointModel> _controlPoints;

        private static readonly GenericTypeMapper _metaDataMapper = new GenericTypeMapper();

        private string _title;
        private Guid _id;

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        [Mapper]
        public static GenericTypeMapper MetaDataMapper => _metaDataMapper;

        private static void DefineMapV1()
        {
            // List entries that are not MetaObject are dropped by OfType before mapping; Id is not
            // a constructor argument.
            MetaDataMapper.DefineMap<TransferFunctionModel>(1, "VelnoLin.Business.MediaManagement.TransferFunction.TransferFunctionModel", false)
                .Prop(i => i.Title)
                .Prop(i => i.Id)
                .List(i => i.ControlPoints)
                .Ctor(meta => new TransferFunctionModel(
                    meta.GetValue<string>(i => i.Title),
                    meta.GetList("ControlPoints").OfType<MetaObject>().Select(metaObject => metaObject.Map<ControlPointModel>())));
        }

        public TransferFunctionModel(string title = "", IEnumerable<IControlPointModel> controlPoints = null)
        {
            // Must be created before the AddRange below, so initial control points go into this
            // list.
            _controlPoints = new ChangeActionList<IControlPointModel>(ControlPointsChanged);

            Title = title;

            // A null argument leaves the list empty.
            if (controlPoints != null)
            {
                _controlPoints.AddRange(controlPoints);
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
            }
        }

        public Guid Id
        {
            get => _id;
            set
            {
                _id = value;
            }
        }

        public IFenterixReadOnlyList<IControlPointModel> ControlPoints => _controlPoints;

        public void AddControlPoint(IControlPointModel controlPoint)
        {
            _controlPoints.Add(controlPoint);
        }

        public void AddControlPointRange(IEnumerable<IControlPointModel> controlPoints)
        {
            _controlPoints.AddRange(controlPoints);
        }

        private void ControlPointsChanged()
        {
            // The lambda names the ControlPoints property for the change notification.
            RaisePropertyChanged(() => ControlPoints);
        }
    }
}
