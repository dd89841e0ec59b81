/*
 * Remembers property values of media frame models per projection type, so that GetSetting returns
 * the stored value once StoreSetting has recorded one. Entries are keyed by projection type plus
 * the property name taken from the lambda expression. The list is shared by all calls until
 * ClearSettings empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Business.Imaging3D;


namespace Evvovik.Business.Imaging3D
{
    internal class Imaging3DLayoutSettingsProvider
    {
        private readonly List<Imaging3DLayoutSettings> _layoutSettings;

        public Imaging3DLayoutSettingsProvider()
        {
            _layoutSettings = new List<Imaging3DLayoutSettings>();
        }

        public void StoreSetting<TMediaFrameModel, TValue>(TMediaFrameModel mediaFrameModel, Expression<Func<TMediaFrameModel, TValue>> value) 
            where TMediaFrameModel : IMediaFrameModel
        {
            // Models with an unknown projection type are never stored, so GetSetting for them
            // falls back to the model's current value.
            if (mediaFrameModel.ToProjectionType() == ProjectionType.Unknown) return;

            var setting = GetLayoutSetting(mediaFrameModel, value);
            if (setting == null)
            {
                _layoutSettings.Add(CreateLayoutSetting(mediaFrameModel, value));
            }
            else
            {
                // An existing entry is overwritten with the value the expression reads from the
                // model now, so no duplicate entry is added.
                setting.Value = value.Compile()(mediaFrameModel);
            }
        }

        public TValue GetSetting<TMediaFrameModel, TValue>(TMediaFrameModel mediaFrameModel, Expression<Func<TMediaFrameModel, TValue>> value)
            where TMediaFrameModel : IMediaFrameModel
        {
            var setting = GetLayoutSetting(mediaFrameModel, value);
            // Without a stored entry, the model's own current value is returned. The cast expects
            // the stored object to be of type TValue.
            return setting == null ? value.Compile()(mediaFrameModel) : (TValue)setting.Value;
        }

        public void ClearSettings()
        {
            _layoutSettings.Clear();
        }

        private Imaging3DLayoutSettings GetLayoutSetting<TMediaFrameModel, TValue>(TMediaFrameModel mediaFrameModel, Expression<Func<TMediaFrameModel, TValue>> value) where TMediaFrameModel : IMediaFrameModel
        {
            // Matching uses only the projection type and the property name, so different model
            // types with the same projection type and property name share one entry.
            return _layoutSettings.FirstOrDefault(i => i.ProjectionType == mediaFrameModel.ToProjectionType() && i.Property == value.GetPropertyName());
        }

        private Imaging3DLayoutSettings CreateLayoutSetting<TMediaFrameModel, TValue>(TMediaFrameModel mediaFrameModel, Expression<Func<TMediaFrameModel, TValue>> value) where TMediaFrameModel : IMediaFrameModel
        {
            return new Imaging3DLayoutSettings
            {
                ProjectionType = mediaFrameModel.ToProjectionType(),
                Property = value.GetPropertyName(),
                Value = value.Compile()(mediaFrameModel)
            };
        }
    }
}
