/*
 * Maps annotation models to WPF views for a 3D scene, both on screen and offscreen. The
 * constructor builds a fixed list of registrations, here one that turns an orientation-selector
 * annotation model into a view. The capability checks ask whether any registration accepts a
 * model, and creation uses the first one that accepts it, so list order decides when several
 * match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Presentation.Scenes3D.Contracts.Annotation;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Scenes3D.ViewportScenes
{
	public class Scene3DViewWpfAnnotationFactory : IAnnotationWpfFactory
	{
		#region Fields

		private readonly IEnumerable< AnnotationWpfRegistration > _adapterRegistrations;

		#endregion


		#region Initialization

		public Scene3DViewWpfAnnotationFactory(
			IMediaFrameVol3DModel mediaFrame,
			INotifyPropertyChangedListenerFactory
				notifyPropertyChangedListenerFactory )
		{
			// The lambda runs once per Create call, so each view gets its own view model and a
			// newly created property-changed listener bound to the shared media frame.
			_adapterRegistrations = new List< AnnotationWpfRegistration >
			{
				AnnotationWpfRegistration.Create< IOrientationSelector3DAnnotationModel >(
					annotationModel => new OrientationSelector3DAnnotationView{ DataContext = new OrientationSelector3DAnnotationViewModel( mediaFrame, 
						notifyPropertyChangedListenerFactory.Create() ) { Model = annotationModel } }, null )
			};
		}

		#endregion


		#region Methods

		public bool CanCreateAdapterFor( IAnnotationModel annotationModel )
		{
			return CanCreate( annotationModel );
		}


		public bool CanCreateOffscreenAdapterFor( IAnnotationModel annotationModel )
		{
			return CanCreate( annotationModel );
		}


		public UIElement Create( IAnnotationModel annotationModel )
		{
			return CreateViews( annotationModel );
		}


		public UIElement CreateForOffscreen(
			IAnnotationModel annotationModel,
			IOffscreenRenderingData offscreenRenderingData )
		{
			return CreateViews( annotationModel );
		}


		private UIElement CreateViews( IAnnotationModel annotationModel )
		{
			if ( !CanCreateAdapterFor( annotationModel ) )
			{
				// A model that no registration accepts fails here with a plain Exception rather
				// than returning null.
				throw new Exception( "Cannot map annotation model to adapter." );
			}

			// First cannot throw here, because the check above has already found a matching
			// registration.
			return _adapterRegistrations.First( annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor( annotationModel ) ).Create( annotationModel );
		}


		private bool CanCreate(IAnnotationModel annotationModel)
		{
			return _adapterRegistrations.Any( annotationWpfRegistration => annotationWpfRegistration.CanCreateAdapterFor( annotationModel ) );
		}

		#endregion
	}
}
