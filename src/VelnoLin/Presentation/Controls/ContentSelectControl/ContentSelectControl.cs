/*
 * Shows SelectedContent, or DefaultContent when SelectedContent is null, by writing the chosen
 * value into Content. Changes to either property run HandleContentChanged. Any other assignment of
 * null to Content is replaced with DefaultContent in OnContentChanged. The control also exposes
 * edit and delete ICommand properties for its template to bind.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace VelnoLin.Presentation.Controls.ContentSelectControl
{
	[TemplatePart(Name = "PART_EditButton", Type = typeof(Button))]
	[TemplatePart(Name = "PART_DeleteButton", Type = typeof(Button))]
	public class ContentSelectControl : ContentControl
	{
		#region Dependency Properties

		public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(ICommand), typeof(ContentSelectControl), new PropertyMetadata(null));
		public static readonly DependencyProperty DefaultContentProperty = DependencyProperty.Register("DefaultContent", typeof(object), typeof(ContentSelectControl),new PropertyMetadata(null, HandleContentChanged));
		public static readonly DependencyProperty SelectedContentProperty = DependencyProperty.Register("SelectedContent", typeof(object), typeof(ContentSelectControl), new PropertyMetadata(null, HandleContentChanged));
		public static readonly DependencyProperty EditCommandProperty = DependencyProperty.Register("EditCommand", typeof(ICommand), typeof(ContentSelectControl), new PropertyMetadata(null));

		#endregion

		private static void HandleContentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			var contentControl = obj as ContentSelectControl;
			if (contentControl != null)
			{
				// SelectedContent takes priority; DefaultContent is shown only while
				// SelectedContent is null. For example, Selected null and Default X gives X.
				contentControl.Content = contentControl.SelectedContent ?? contentControl.DefaultContent;
			}
		}

		#region ContentControl

		static ContentSelectControl()
		{
			// Makes the theme style be looked up under this control's own type.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ContentSelectControl), new FrameworkPropertyMetadata(typeof(ContentSelectControl)));
		}

		public object DefaultContent
		{
			get { return GetValue(DefaultContentProperty); }
			set { SetValue(DefaultContentProperty, value); }
		}

		public object SelectedContent
		{
			get { return GetValue(SelectedContentProperty); }
			set { SetValue(SelectedContentProperty, value); }
		}

		public ICommand DeleteCommand
		{
			get { return (ICommand) GetValue(DeleteCommandProperty); }
			set { SetValue(DeleteCommandProperty, value); }
		}

		public ICommand EditCommand
		{
			get { return (ICommand) GetValue(EditCommandProperty); }
			set { SetValue(EditCommandProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Runs the null-to-default fallback again once the template exists, with the current
			// Content passed as both old and new value.
			OnContentChanged(Content, Content);
		}

		protected override void OnContentChanged(object oldContent, object newContent)
		{
			base.OnContentChanged(oldContent, newContent);
			// Assigning Content here re-enters this method once. The second pass assigns the same
			// value, so no further change is raised and the recursion ends.
			Content = newContent ?? DefaultContent;
		}

		#endregion
	}
}
