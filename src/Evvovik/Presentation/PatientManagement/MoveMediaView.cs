/*
 * A WPF control for the move-media dialog that exposes the view model given to its constructor as
 * a bindable dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using Evvovik.Presentation.PatientManagement.Contracts;

namespace Evvovik.Presentation.PatientManagement
{
	public class MoveMediaView : Control, IMoveMediaView
	{
		public static readonly DependencyProperty MoveMediaViewModelProperty = DependencyProperty.Register("MoveMediaViewModel", typeof(IMoveMediaViewModel), typeof(MoveMediaView), new PropertyMetadata(default(IMoveMediaViewModel)));

		public IMoveMediaViewModel MoveMediaViewModel
		{
			get => (IMoveMediaViewModel) GetValue(MoveMediaViewModelProperty);
            set => SetValue(MoveMediaViewModelProperty, value);
        }

		static MoveMediaView()
		{
			// Makes the control take its look from the default style keyed on MoveMediaView rather
			// than the one for Control.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MoveMediaView), new FrameworkPropertyMetadata(typeof(MoveMediaView)));
		}

		public MoveMediaView(IMoveMediaViewModel viewModel)
		{
			MoveMediaViewModel = viewModel;
		}
	}
}
