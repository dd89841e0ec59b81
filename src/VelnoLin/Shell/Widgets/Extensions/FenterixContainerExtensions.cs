/*
 * Registers widget models and their view factories with the container, in plain, command,
 * titled-command, toggle and titled-toggle variants. Public overloads wrap a single registration
 * category into a one-element list, fill in a default button or toggle-button view factory, pass a
 * null icon brush, or combine these. Every chain ends at a core overload that calls the private
 * RegisterWidget helper. That helper resolves the widget catalog registration and a visualization
 * info factory, then runs a lambda with them. The lambda builds the info, records the widget in
 * the catalog and registers the view factory under a fresh Guid name; the helper then tears down
 * both resolved objects. The view factory's constructor values come from reflection, with the
 * built info placed in the parameter whose type matches it exactly.
 */
using VelnoLin.Shell.Widgets.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.ButtonWidget;
using VelnoLin.Shell.Widgets.Contracts.CommandWidgets;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Container.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelnoLin.Shell.Widgets.Extensions
{
    /// <summary>
    /// Extension methods on IFenterixContainer. The command and toggle families differ from the
    /// plain widget family in the info factory they resolve and in the Create or CreateWithTitle
    /// call they make. Catalog and view-factory registration follow one pattern throughout.
    /// </summary>
    public static class FenterixContainerExtensions
    {
        /// <summary>
        /// Wraps the single category into a one-element list and forwards to the IEnumerable
        /// overload below, so both forms register identically.
        /// </summary>
        public static void RegisterWidget<TWidget, TWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, WidgetPresentationSize widgetPresentationSize)
            where TWidget : IWidgetModel
            where TWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TWidget, TWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), widgetCategory, widgetPresentationSize);
        }

        /// <summary>
        /// Core plain-widget registration for a predefined category. The info comes from
        /// IWidgetVisualizationInfoFactory using the category and presentation size, and the same
        /// category enum is stored in the catalog entry.
        /// </summary>
        public static void RegisterWidget<TWidget, TWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, WidgetPresentationSize widgetPresentationSize)
            where TWidget : IWidgetModel
            where TWidgetViewFactory : IWidgetViewFactory
        {
            // The helper resolves the catalog registration and the info factory, runs this lambda
            // with them, then tears them down. Everything that needs either object therefore has
            // to happen inside the lambda.
            container.RegisterWidget<TWidget, IWidgetVisualizationInfoFactory>(typeof(IWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                // The info is built first because the view-factory registration two steps down
                // needs it as a constructor value.
                var visualizationInfo = visualizationInfoFactory.Create(widgetCategory, widgetPresentationSize);

                // The catalog id is the type's short Name without namespace. Two widget classes
                // with the same name in different namespaces therefore end up with the same id
                // string.
                widgetRegistration.RegisterWidget<TWidget>(typeof(TWidget).Name, widgetCategory, registrationCategories);
                // Each call registers the view factory under a new Guid string, so two calls with
                // the same factory type never share a name. The injection constructor receives the
                // values that GetInjectionValues lines up with the factory's first public
                // constructor.
                container.Register<IWidgetViewFactory, TWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Same wrapping as the enum overload, but the category is a free-text name instead of a
        /// WidgetCategories value.
        /// </summary>
        public static void RegisterWidget<TWidget, TWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, WidgetPresentationSize widgetPresentationSize)
            where TWidget : IWidgetModel
            where TWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TWidget, TWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, widgetPresentationSize);
        }

        /// <summary>
        /// Core plain-widget registration for a user-defined category name. The name reaches only
        /// the visualization info, and the catalog sees no predefined category.
        /// </summary>
        public static void RegisterWidget<TWidget, TWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, WidgetPresentationSize widgetPresentationSize)
            where TWidget : IWidgetModel
            where TWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TWidget, IWidgetVisualizationInfoFactory>(typeof(IWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                // This Create overload takes the category name string, so the name travels with
                // the info object handed to the view factory.
                var visualizationInfo = visualizationInfoFactory.Create(userDefinedCategoryName, widgetPresentationSize);

                // The catalog entry always gets WidgetCategories.Undefined here; the user-defined
                // name is not passed to the catalog at all.
                widgetRegistration.RegisterWidget<TWidget>(typeof(TWidget).Name, WidgetCategories.Undefined, registrationCategories);
                container.Register<IWidgetViewFactory, TWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Command button without an icon brush, as the modules that name only the icon and the two tool tips
        /// register it.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            // Supplies null as iconBrushResourceName and resolves to the IEnumerable overload that
            // takes a brush, which then adds ButtonWidgetViewFactory<TCommandWidget>. These eight
            // arguments do not fit the overload with the bool highLightWhenDisabled, because group
            // would land in the bool slot.
            RegisterCommandWidget<TCommandWidget>(container, registrationCategories, widgetCategory, icon, null, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Single-category command registration with the default
        /// ButtonWidgetViewFactory&lt;TCommandWidget&gt;. It reaches the two-type-parameter list
        /// overload that takes an optional id, which stays null, so the class name becomes the id.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidget<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategory.ToRegistrationCategories(), widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// List form of the default-factory command registration. It reaches the same core overload
        /// with id left null.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidget<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategories, widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Passes highLightWhenDisabled through to the core overload that sets
        /// HighLightWhenDisabled on the info after creating it, using the default
        /// ButtonWidgetViewFactory.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, bool highLightWhenDisabled, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidget<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategories, widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, highLightWhenDisabled, group);
        }

        /// <summary>
        /// User-defined-name command registration with the default button view factory. It wraps
        /// the category and forwards to the list overload below, which forwards in turn to the
        /// user-defined-name core.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidget<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Fills in ButtonWidgetViewFactory&lt;TCommandWidget&gt; and forwards to the
        /// user-defined-name core overload, which records WidgetCategories.Undefined in the
        /// catalog.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidget<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategories, userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Caller-chosen factory with a single predefined category. The forwarded call has a string
        /// in the eighth position, so it lands on the overload with the optional id rather than the
        /// one with a bool. The id stays null and the class name becomes the id.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Command widget with a caller-chosen view factory. The info comes from
        /// ICommandWidgetVisualizationInfoFactory.Create without a title. The widget's id is the given one, else its class name.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup", string id = null)
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            // Command widgets resolve ICommandWidgetVisualizationInfoFactory, whose Create accepts
            // icon, brush, tool tips and group, instead of the plain info factory.
            container.RegisterWidget<TCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(ICommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                // A null iconBrushResourceName, as passed by the brush-less overload, goes into
                // Create unchanged. Group is "DefaultGroup" unless the caller names one.
                var visualizationInfo = visualizationInfoFactory.Create(widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                // The ?? operator replaces only null. An id of "" therefore stays an empty string,
                // while a null id on a class named SaveCommand gives "SaveCommand".
                widgetRegistration.RegisterWidget<TCommandWidget>(id ?? typeof(TCommandWidget).Name, widgetCategory, registrationCategories);
                // The factory gets its own Guid name like every other registration here,
                // independent of the catalog id chosen above.
                container.Register<IWidgetViewFactory, TCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Same as the core command overload, but with a highlight flag and no id parameter, so the
        /// catalog id is always the class name.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, bool highlightWhenDisabled, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(ICommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                var visualizationInfo = visualizationInfoFactory.Create(widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                // Set after Create and before the view factory is registered, so the info object
                // injected into the factory's constructor already carries the flag. Create itself
                // takes no such argument.
                visualizationInfo.HighLightWhenDisabled = highlightWhenDisabled;
                widgetRegistration.RegisterWidget<TCommandWidget>(typeof(TCommandWidget).Name, widgetCategory, registrationCategories);
                container.Register<IWidgetViewFactory, TCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Single-category wrapper for the user-defined-name command core below.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Core command registration for a free-text category name. The name goes to the info
        /// factory, and the catalog records WidgetCategories.Undefined.
        /// </summary>
        public static void RegisterCommandWidget<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(ICommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                // The string overload of Create; in this file the enum overload is used only by
                // the predefined-category paths.
                var visualizationInfo = visualizationInfoFactory.Create(userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                widgetRegistration.RegisterWidget<TCommandWidget>(typeof(TCommandWidget).Name, WidgetCategories.Undefined, registrationCategories);
                container.Register<IWidgetViewFactory, TCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Titled command registration with the default button view factory. Each of the four
        /// default-factory WithTitle overloads forwards to one of the two list-based cores that
        /// take TCommandWidgetViewFactory.
        /// </summary>
        public static void RegisterCommandWidgetWithTitle<TCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidgetWithTitle<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategory.ToRegistrationCategories(), widgetCategory, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        public static void RegisterCommandWidgetWithTitle<TCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidgetWithTitle<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategories, widgetCategory, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Same defaults for a user-defined category name, ending at the titled user-defined-name
        /// core.
        /// </summary>
        public static void RegisterCommandWidgetWithTitle<TCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidgetWithTitle<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        public static void RegisterCommandWidgetWithTitle<TCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
        {
            RegisterCommandWidgetWithTitle<TCommandWidget, ButtonWidgetViewFactory<TCommandWidget>>(container, registrationCategories, userDefinedCategoryName, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Caller-chosen factory with a single predefined category, forwarded as a one-element
        /// list.
        /// </summary>
        public static void RegisterCommandWidgetWithTitle<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterCommandWidgetWithTitle<TCommandWidget, TCommandWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), widgetCategory, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Titled core for a predefined category. It follows the same flow as
        /// RegisterCommandWidget, except that the info comes from CreateWithTitle and there is no
        /// id or highlight option.
        /// </summary>
        public static void RegisterCommandWidgetWithTitle<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(ICommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                // CreateWithTitle takes title ahead of icon; the remaining arguments follow the
                // order of Create.
                var visualizationInfo = visualizationInfoFactory.CreateWithTitle(widgetCategory, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                widgetRegistration.RegisterWidget<TCommandWidget>(typeof(TCommandWidget).Name, widgetCategory, registrationCategories);
                container.Register<IWidgetViewFactory, TCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Single-category wrapper for the titled user-defined-name core.
        /// </summary>
        public static void RegisterCommandWidgetWithTitle<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterCommandWidgetWithTitle<TCommandWidget, TCommandWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Titled core for a free-text category name. It combines the string overload of
        /// CreateWithTitle with a WidgetCategories.Undefined catalog entry.
        /// </summary>
        public static void RegisterCommandWidgetWithTitle<TCommandWidget, TCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TCommandWidget : IWidgetModel
            where TCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(ICommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                var visualizationInfo = visualizationInfoFactory.CreateWithTitle(userDefinedCategoryName, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                widgetRegistration.RegisterWidget<TCommandWidget>(typeof(TCommandWidget).Name, WidgetCategories.Undefined, registrationCategories);
                container.Register<IWidgetViewFactory, TCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Toggle registration with the default
        /// ToggleButtonWidgetViewFactory&lt;TToggleCommandWidget&gt;. Like the other
        /// single-category forms, it wraps the category into a one-element list.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
        {
            container.RegisterToggleCommandWidget<TToggleCommandWidget, ToggleButtonWidgetViewFactory<TToggleCommandWidget>>(registrationCategory.ToRegistrationCategories(), widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// List form with the default toggle view factory, forwarding to the predefined-category
        /// toggle core.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
        {
            container.RegisterToggleCommandWidget<TToggleCommandWidget, ToggleButtonWidgetViewFactory<TToggleCommandWidget>>(registrationCategories, widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Default toggle view factory with a free-text category name, forwarded as a one-element
        /// list to the user-defined-name toggle core.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
        {
            container.RegisterToggleCommandWidget<TToggleCommandWidget, ToggleButtonWidgetViewFactory<TToggleCommandWidget>>(registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        public static void RegisterToggleCommandWidget<TToggleCommandWidget>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
        {
            container.RegisterToggleCommandWidget<TToggleCommandWidget, ToggleButtonWidgetViewFactory<TToggleCommandWidget>>(registrationCategories, userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Caller-chosen toggle view factory with a single predefined category.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
            where TToggleCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterToggleCommandWidget<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Toggle core for a predefined category. It resolves the same
        /// ICommandWidgetVisualizationInfoFactory and calls the same Create as command widgets, so
        /// the info and catalog entry match a command widget's. Only the view factory type and the
        /// model interface type handed to the helper differ.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
            where TToggleCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TToggleCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(IToggleCommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                // This path offers no highlight option and no title. CreateWithTitle is reached
                // for toggles only through RegisterToggleCommandWidgetWithTitle.
                var visualizationInfo = visualizationInfoFactory.Create(widgetCategory, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                widgetRegistration.RegisterWidget<TToggleCommandWidget>(typeof(TToggleCommandWidget).Name, widgetCategory, registrationCategories);
                container.Register<IWidgetViewFactory, TToggleCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TToggleCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Single-category wrapper for the user-defined-name toggle core.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(this IFenterixContainer container, IRegistrationCategory registrationCategory, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
            where TToggleCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterToggleCommandWidget<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(registrationCategory.ToRegistrationCategories(), userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Toggle core for a free-text category name. The name reaches only the info, and the
        /// catalog records WidgetCategories.Undefined.
        /// </summary>
        public static void RegisterToggleCommandWidget<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, string userDefinedCategoryName, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
            where TToggleCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TToggleCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(IToggleCommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                var visualizationInfo = visualizationInfoFactory.Create(userDefinedCategoryName, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                widgetRegistration.RegisterWidget<TToggleCommandWidget>(typeof(TToggleCommandWidget).Name, WidgetCategories.Undefined, registrationCategories);
                container.Register<IWidgetViewFactory, TToggleCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TToggleCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// The only titled toggle overload with a default view factory. It takes a single
        /// predefined category and forwards a one-element list to the core below.
        /// </summary>
        public static void RegisterToggleCommandWidgetWithTitle<TToggleCommandWidget>(this IFenterixContainer container, IRegistrationCategory registrationCategory, WidgetCategories widgetCategory, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
        {
            container.RegisterToggleCommandWidgetWithTitle<TToggleCommandWidget, ToggleButtonWidgetViewFactory<TToggleCommandWidget>>(registrationCategory.ToRegistrationCategories(), widgetCategory, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);
        }

        /// <summary>
        /// Titled toggle core for a predefined category, pairing CreateWithTitle with the toggle
        /// model type.
        /// </summary>
        public static void RegisterToggleCommandWidgetWithTitle<TToggleCommandWidget, TToggleCommandWidgetViewFactory>(this IFenterixContainer container, IEnumerable<IRegistrationCategory> registrationCategories, WidgetCategories widgetCategory, string title, string icon, string iconBrushResourceName, string enabledToolTip, string disabledToolTip, string group = "DefaultGroup")
            where TToggleCommandWidget : IWidgetModel
            where TToggleCommandWidgetViewFactory : IWidgetViewFactory
        {
            container.RegisterWidget<TToggleCommandWidget, ICommandWidgetVisualizationInfoFactory>(typeof(IToggleCommandWidgetModel<>), (widgetRegistration, visualizationInfoFactory) =>
            {
                var visualizationInfo = visualizationInfoFactory.CreateWithTitle(widgetCategory, title, icon, iconBrushResourceName, enabledToolTip, disabledToolTip, group);

                widgetRegistration.RegisterWidget<TToggleCommandWidget>(typeof(TToggleCommandWidget).Name, widgetCategory, registrationCategories);
                // As in every core, the view factory is registered after the catalog entry and
                // receives the info just built.
                container.Register<IWidgetViewFactory, TToggleCommandWidgetViewFactory>(Guid.NewGuid().ToString(), new FenterixInjectionConstructor(GetInjectionValues<TToggleCommandWidgetViewFactory>(visualizationInfo)));
            });
        }

        /// <summary>
        /// Resolves the catalog registration and the info factory type given as
        /// TVisualizationInfoFactory, hands both to registerAction, then calls Teardown on each.
        /// The container arrives as object and is cast on every use, so an argument that is not an
        /// IFenterixContainer throws InvalidCastException at the first Resolve.
        /// </summary>
        private static void RegisterWidget<TWidget, TVisualizationInfoFactory>(this object container, Type requiredWidgetType, Action<IWidgetCatalogRegistration, TVisualizationInfoFactory> registerAction)
            where TWidget : IWidgetModel
        {
            // Both objects are resolved before the action runs, and the same two instances serve
            // the whole registration.
            var widgetRegistration = ((IFenterixContainer)container).Resolve<IWidgetCatalogRegistration>();
            var visualizationInfoFactory = ((IFenterixContainer)container).Resolve<TVisualizationInfoFactory>();

            // If registerAction throws, the exception propagates before either Teardown call below
            // is reached.
            registerAction(widgetRegistration, visualizationInfoFactory);

            ((IFenterixContainer)container).Teardown(widgetRegistration);
            ((IFenterixContainer)container).Teardown(visualizationInfoFactory);
        }

        /// <summary>
        /// Builds the value array for FenterixInjectionConstructor from the first public
        /// constructor of TInstance. Each parameter type maps through GetInjectionDefaultValue,
        /// giving one entry per parameter in declaration order.
        /// </summary>
        private static object[] GetInjectionValues<TInstance>(object visualizationInfo)
        {
            // The info is cast to WidgetVisualizationInfo before mapping, so an info of any other
            // type throws InvalidCastException. Take a constructor (ISomeService s,
            // WidgetVisualizationInfo v) and an info whose runtime type is
            // WidgetVisualizationInfo: the result is { typeof(ISomeService), info }. Reflection
            // does not promise an order among several public constructors, so with more than one,
            // which constructor is used is not fixed.
            return typeof(TInstance).GetConstructors().FirstOrDefault().GetValueOrDefault(i => i.GetParameters().Select(p => p.ParameterType), null).ToList().Select(i => GetInjectionDefaultValue(i, (WidgetVisualizationInfo)visualizationInfo)).ToArray();
        }

        /// <summary>
        /// Returns the info itself when the parameter type equals the info's runtime type;
        /// otherwise it returns the parameter's Type object.
        /// </summary>
        private static object GetInjectionDefaultValue(Type injectionType, object visualizationInfo)
        {
            // The comparison is exact. A parameter declared as a base class or interface of the
            // info's runtime type does not match and receives the Type instead of the info.
            if (injectionType == visualizationInfo.GetType()) return visualizationInfo;
            else return injectionType;
        }

        /// <summary>
        /// Wraps one category in a new one-element list. A null category becomes a list holding one
        /// null, and an object that is not an IRegistrationCategory throws InvalidCastException.
        /// </summary>
        private static IEnumerable<IRegistrationCategory> ToRegistrationCategories(this object registrationCategory) => new List<IRegistrationCategory> { (IRegistrationCategory)registrationCategory };
    }
}
