using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Evvovik.Business.Reporting.Contracts;
using Evvovik.Presentation.Reporting.Contracts;

namespace Evvovik.Presentation.Export.Print.Behaviors
{
	/// <summary>
	/// behavior for the document viewer that will add the view interaction context to the view model
    /// </summary>
	public class AddDocumentViewerInteractionContext : Behavior<DocumentViewer>
	{
		/// <summary>
		/// register loaded routed event on behavior attach
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();
			// Waits for Loaded because DataContext is inherited and may not yet be set at attach
			// time.
			AssociatedObject.Loaded += AssociatedObjectLoaded;
		}

		/// <summary>
		/// unregister loaded routed event on behavior dettach
		/// </summary>
		protected override void OnDetaching()
		{
			base.OnDetaching();
			AssociatedObject.Loaded -= AssociatedObjectLoaded;
		}

		/// <summary>
		/// Add interaction context to viewas data context if the view model implement IPrintMediaViewModel
		/// </summary>
		private void AssociatedObjectLoaded(object sender, RoutedEventArgs e)
		{
			// Acts only when the DataContext is a print media view model whose model accepts a
			// print preview interaction context; otherwise nothing happens.
			AssociatedObject.DataContext.InvokeIfTypeIs((IPrintMediaViewModel vm) => vm.Model.InvokeIfTypeIs((IInteractionContextTarget<PrintPreviewAction> m) => m.InteractionContext = new Reporting.DocumentViewerInteractionContext(AssociatedObject)));
		}
	}
}
