#region using

using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Weak;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;

#endregion using

namespace VelnoLin.Shell.Settings
{
	/// <inheritdoc />
	public class Section : ISection
	{
		public event Action CategoriesChanged
		{
			add
			{
				// CombineUnique is used, so adding the same handler twice does not make it run
				// twice per change.
				_categoriesChangedHandlers = WeakMulticastDelegate.CombineUnique(_categoriesChangedHandlers, value);
			}
			remove
			{
				_categoriesChangedHandlers = WeakMulticastDelegate.Remove(_categoriesChangedHandlers, value);
			}
		}

		public Section(
			string key,
			string displayName,
			string title,
			Uri iconUri,
			int orderHint,
			IUIDispatcherContext uiDispatcherContext)
		{
			Key = key;
			DisplayName = displayName;
			Title = title;
			IconUri = iconUri;

			// The icon is loaded through the UI dispatcher because an ImageSource belongs to the
			// thread that created it; this overload can therefore be called off the UI thread.
			uiDispatcherContext.Invoke(() => Icon = iconUri.LoadFromUri(null));

			OrderHint = orderHint;

			_categories = new List<ICategory>();
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key must be unique throughout the whole application because it is used in storage and logging to identify this settings section.</param>
		/// <param name="displayName">The display name is shown in the settings navigation for the user.</param>
		/// <param name="title">The explicit title of this section. This is shown in the header section of the settings section.</param>
		/// <param name="orderHint">Hint for the order of sections in the settings navigation. Sections with higher values will be ordered below sections with lower values.</param>
		public Section(
			string key,
			string displayName,
			string title,
			ImageSource iconSource,
			int orderHint)
		{
			// This overload takes an ImageSource created by the caller, so it must run on the UI
			// thread; any background thread is rejected before a field is set.
			if (Thread.CurrentThread.IsBackground)
			{
				throw new InvalidOperationException("The settings section " + displayName + " must be created on the ui thread.");
			}

			Key = key;
			DisplayName = displayName;
			Title = title;
			Icon = iconSource;
			OrderHint = orderHint;

			_categories = new List<ICategory>();
		}

		public ICategory AddCategory(
			string key,
			string displayName,
			int orderHint,
			IContent? stationSpecificContent = null,
			IContent? globalContent = null,
			IContent? undefinedContent = null, 
			bool resetOnActivation = false)
		{
			var category = new Category(key, displayName, orderHint, resetOnActivation, stationSpecificContent, globalContent, undefinedContent);
			_categories.Add(category);
			// The list is rebuilt sorted after each add, so Categories always comes back in
			// ascending OrderHint order; OrderBy is stable, so categories with equal hints keep
			// their insertion order.
			_categories = new List<ICategory>(_categories.OrderBy(c => c.OrderHint));
			RaiseCategoriesChangedEvent();

			return category;
		}

		/// <summary>
		/// The change event fires even when the category was not in the list, so listeners can be
		/// notified without anything having been removed.
		/// </summary>
		public void RemoveCategory(ICategory _category)
		{
            if (_categories.Contains(_category))
            {
                _categories.Remove(_category);
            }

			RaiseCategoriesChangedEvent();
		}

		public string Key
		{
			get
			{
				return _name;
			}

			private set
			{
				_name = value;
			}
		}
		public string DisplayName
		{
			get
			{
				return _displayName;
			}

			private set
			{
				_displayName = value;
			}
		}
		public string Title
		{
			get
			{
				return _title;
			}

			private set
			{
				_title = value;
			}
		}
		public global::System.Windows.Media.ImageSource Icon 
		{ 
			get
			{
				return _iconSource;
			}

			private set
			{
				_iconSource = value;
			}
		}
		public Uri IconUri { get; }

		public int OrderHint 
		{ 
			get
			{
				return _orderHint;
			}

			private set
			{
				_orderHint = value;
			}
		}

		public ReadOnlyCollection<ICategory> Categories
		{
			get
			{
				// Each call wraps the current list in a new read-only view; the view does not
				// follow a later add, because that replaces the list.
				return new ReadOnlyCollection<ICategory>(_categories);
			}
		}

		private void RaiseCategoriesChangedEvent()
		{
			// The handlers take no arguments, so an empty argument array is passed.
			_categoriesChangedHandlers?.InvokeSafe(Array.Empty<object>());
		}

		#region fields

		/// <summary>
		/// The unique name of this settings section.
		/// </summary>
		private string _name;

		/// <summary>
		/// Display name of the section for the user. 
		/// </summary>
		private string _displayName;

		/// <summary>
		/// Explicit title of this section. This is shown in the header section of the settings section.
		/// </summary>
		private string _title;

		private ImageSource _iconSource;

		private int _orderHint;

		private IList<ICategory> _categories;

		private WeakMulticastDelegate? _categoriesChangedHandlers;

		#endregion fields
	}
}
