/*
 * Registers the persisted metadata map, version 2, for MediaFrameBase, and adds small helpers that
 * raise change notifications and wire filter-chain handlers. DefineMapV2 lists the scalar frame
 * properties and the annotation and filter collections to the MetaDataMapper. Collection items
 * must implement the internal interfaces, and their Host is pointed back at the owning frame. The
 * remaining private methods forward collection and filter-settings changes as PropertyChanged
 * events, resolve filters through FilterLocator, and subscribe or unsubscribe
 * OnFilterChainPropertyChanged on a source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;

// ReSharper disable once CheckNamespace
namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
    /// <summary>
    /// Base class for all types of <see cref="Contracts.MediaFrame.IMediaFrameModel" />.
    /// </summary>
    public abstract partial class MediaFrameBase : NotifyPropertyChangedBase, IMediaFrameModelInternal
    {
        #region Define Map Version 2

        /// <summary>
        /// Defines how a MediaFrameBase maps to and from stored metadata under map version 2, keyed
        /// by the given type-name string.
        /// </summary>
        private static void DefineMapV2()
        {
            var mapper = MetaDataMapper.DefineMap<MediaFrameBase>(2,
                                                                  "VelnoLin.Business.Model.MediaFrame.Base.MediaFrameBase",
                                                                  false);
            // Each Prop entry maps one frame property with the same type on both sides, so no
            // value conversion is declared for it.
            mapper.Prop<double, double>(i => i.Brightness)
                  .Prop<double, double>(i => i.Contrast)
                  .Prop<LengthUnit, LengthUnit>(i => i.LengthUnit)
                  .Prop<IFenterixFocusPoint, IFenterixFocusPoint>(i => i.FocusPoint)
                  .Prop<double, double>(i => i.Gamma)
                  .Prop<bool, bool>(i => i.ApplyInversion)
                  .Prop<bool, bool>(i => i.ApplyPseudoColors)
                  .Prop<double, double>(i => i.Height)
                  .Prop<Vector, Vector>(i => i.Panning)
                  .Prop<string, string>(i => i.Title)
                  .Prop<double, double>(i => i.Width)
                  .Prop<double, double>(i => i.X)
                  .Prop<double, double>(i => i.Y)
                  .Prop<double, double>(i => i.Zoom)
                  .Prop<SimpleRay3D, SimpleRay3D>(i => i.DisplayFocus)
                  .List<IAnnotationModel, IAnnotationModel>(i => i.Annotations, i => i is IAnnotationModelInternal, 
                                                            (i, newValue) => ((IAnnotationModelInternal) newValue).Host = i,
                                                            null,
                                                            true, null, null)
                  .List<IFilterChainElement, IFilterChainElement>(i => i.Filters, i => i is IFilterChainElementInternal, (i, newValue) => ((IFilterChainElementInternal) newValue).Host = i,
                                                                  i =>
                                                                  {
                                                                      // Runs over every filter in the frame's Filters that
                                                                      // implements IFilterChainElementInternal and
                                                                      // detaches it by nulling its Host. Filters that lack
                                                                      // that interface are skipped by OfType. The
                                                                      // annotation list passes null in this position, so
                                                                      // annotations get no such detaching step.
                                                                      foreach (var filter in i.Filters.OfType<IFilterChainElementInternal>())
                                                                      {
                                                                          // Reverses the host assignment made when a filter is
                                                                          // added, so a removed filter no longer refers back
                                                                          // to this frame.
                                                                          filter.Host = null;
                                                                      }
                                                                  },
                                                                  true, null, null)
                  .ActionFrom(Lambdas.writeMappingV2 ?? (Lambdas.writeMappingV2 = Lambdas.Instance.WriteMappingV2))
                  .ActionTo(Lambdas.writeReverseMappingV2 ?? (Lambdas.writeReverseMappingV2 = Lambdas.Instance.WriteReverseMappingV2));
        }

        #endregion

        #region Non Public Methods

        #region Event Raising

        /// <summary>
        /// Raises the "<see cref="Annotations"/>" PropertyChanged event.
        /// </summary>
        private void OnAnnotationCollectionChanged()
        {
            // Reports a change of the whole Annotations property, not of a single item, so
            // listeners must re-read the collection.
            RaisePropertyChanged(nameof(Annotations));
        }

        /// <summary>
        /// Raises the "<see cref="Filters"/>" PropertyChanged event.
        /// </summary>
        private void OnFilterCollectionChanged()
        {
            // Reports a change of the whole Filters property, so listeners must re-read the
            // collection.
            RaisePropertyChanged(nameof(Filters));
        }

        /// <summary>
        /// Called when the <see cref="IFilterHost.FilterSettings"/> were changed.
        /// </summary>
        private void OnFilterSettingsChanged()
        {
            // The camera is updated before Resolution is raised, so handlers reacting to
            // Resolution run after the camera update has finished.
            UpdateCameraInternal();
            // The Resolution property is announced as changed whenever the filter settings change,
            // whether or not its value moved.
            RaisePropertyChanged(nameof(Resolution));
        }

        #endregion

        #region Utility Methods

        /// <summary>
        /// Retrieves a <see cref="IFenterixViewFilter"/> by a given <see cref="IFilterHandle"/>.
        /// </summary>
        /// <param name="filterHandle"></param>
        /// <returns></returns>
        private IFenterixViewFilter GetFilterByHandle(IFilterHandle filterHandle)
        {
            // Returns the FilterLocator result unchanged; this method adds no lookup or caching of
            // its own.
            return FilterLocator.TryGetViewFilterInstance(filterHandle);
        }

        /// <summary>
        /// Assigns the event handler for the filter chain to a <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        /// <param name="notifyPropertyChanged"></param>
        private void AssignFilterChainEventHandler(INotifyPropertyChanged notifyPropertyChanged)
        {
            // Every call adds another subscription, so assigning twice to the same source makes
            // OnFilterChainPropertyChanged run twice per event until both are removed.
            notifyPropertyChanged.PropertyChanged += OnFilterChainPropertyChanged;
        }
        
        /// <summary>
        /// Removes the event handler for the filter chain form a <see cref="INotifyPropertyChanged"/>.
        /// </summary>
        /// <param name="notifyPropertyChanged"></param>
        private void DeassignFilterChainEventHandler(INotifyPropertyChanged notifyPropertyChanged)
        {
            // Unsubscribes the same method that AssignFilterChainEventHandler added, so pair each
            // assignment with this call when the source leaves the chain.
            notifyPropertyChanged.PropertyChanged -= OnFilterChainPropertyChanged;
        }

        #endregion

        #endregion
    }
}
