using System;
using System.Windows;

namespace Evvovik.Api.Common.V1.Settings
{
	public abstract class SettingsCategoryConfiguration
  {
		/// <summary>
		/// The constructor is protected internal, so subclasses are created in this assembly
		/// through the typed subclass.
		/// </summary>
		protected internal SettingsCategoryConfiguration()
		{
		}

		/// <summary>
		/// <para>The scope from which settings should be saved/loaded.</para>
		/// </summary>
		public SettingsScope Scope { get; protected set; }

		/// <summary>
    /// <para>Gets the string used to display the settings category.</para>
    /// </summary>
    public string DisplayName { get; protected set; }

		/// <summary>
		/// <para>Order in relation to other settings categories.</para>
		/// </summary>
		public int OrderHint { get; protected set; }

    /// <summary>
    /// <para>Gets the component responsible for constructing the view.</para>
    /// </summary>
    /// <remarks>
    /// The creation of the view must be sensitive to the current sections requirements. The view must not
    /// be initialized with settings. ISettingsContentController informs about required sections.
    /// </remarks>
    public Func<ISettingsContentController, UIElement> ViewFactory { get; protected set; }

		/// <summary>
		/// <para>Callback invoked when attempting to gather settings of this category from a view.</para>
		/// <para>This applies to user saving or in case of a migration from a previous version to the current.</para>
		/// <para>The component owning the settings is responsible for implementing the callback.</para>
		/// </summary>
		public Action<UIElement> GetSettingsForStorage { get; protected set; }

    /// <summary>
    /// <para>Callback invoked when attempting to restore settings of this category to a view.</para>
    /// <para>This applies to both, initial and user-initiated load.</para>
    /// <para>The component owning the settings is responsible for implementing the callback.</para>
    /// </summary>
    public Action<UIElement> OnSettingsLoaded { get; protected set; }
	}

  /// <summary>
  /// Typed settings category that binds save and load callbacks to the concrete view type.
  /// </summary>
  public sealed class SettingsCategoryConfiguration<TView> : SettingsCategoryConfiguration
    where TView : UIElement
  {
    public SettingsCategoryConfiguration(SettingsScope scope, string displayName, int orderHint, Func<ISettingsContentController, TView> viewFactory, Action<TView> onSettingsSaving, Action<TView> onSettingsLoaded)
    {
	    Assertion.NotNullOrWhiteSpace(displayName, nameof(displayName));
	    Assertion.NotNull(viewFactory, nameof(viewFactory));
	    Assertion.NotNull(onSettingsSaving, nameof(onSettingsSaving));
	    Assertion.NotNull(onSettingsLoaded, nameof(onSettingsLoaded));
			// All delegates and the display name are checked before anything is assigned, so a
			// failed check leaves no partly built object behind.
			Assertion.IsTrue(orderHint >= 0, $"{nameof(orderHint)} >= 0");

			this.Scope = scope;
			this.DisplayName = displayName;
			this.OrderHint = orderHint;
	    this.ViewFactory = viewFactory;

	    // The view is cast back to TView. Passing any other UIElement throws InvalidCastException
	    // when the callback runs.
	    this.GetSettingsForStorage = (view) => onSettingsSaving((TView) view);
	    this.OnSettingsLoaded = (view) => onSettingsLoaded((TView) view);
    }
  }
}
