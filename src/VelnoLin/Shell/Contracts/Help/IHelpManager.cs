using System;
using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Layout;

namespace VelnoLin.Shell.Contracts.Help
{
    // ReSharper disable once CheckNamespace
    public interface IHelpManager
    {
        /// <summary>
        ///     Return all available help items.
        /// </summary>
        IReadOnlyCollection<HelpItem> AvailableGlobalHelpItems { get; }


        /// <summary>
        /// Return the amount of global help items
        /// </summary>
        int HelpItemsCount { get; }

        /// <summary>
        /// Registers the global help item.
        /// </summary>
        /// <param name="helpfile">The helpfile.</param>
        /// <param name="helpTitle">The help title.</param>
        /// <param name="onlineHelpUri">The relative url in the online help.</param>
        void RegisterGlobalHelpItem(string helpfile, string helpTitle, string onlineHelpUri = "");

        /// <summary>
        /// Registers the context help.
        /// </summary>
        /// <param name="lview">The lview.</param>
        /// <param name="helpfile">The helpfile.</param>
        /// <param name="localizedTitle">The localized title.</param>
        /// <param name="parameterFormat">The name you will give the function parameters in the question mark.</param>
        /// <param name="onlineHelpUri">The relative url in the online help.</param>
        void RegisterContextHelp(LayoutableView lview, string helpfile, string localizedTitle, string parameterFormat, string onlineHelpUri = "");

        /// <summary>
        ///     Registers a Context help for a view
        /// </summary>
        /// <param name="viewFullTypeName">The view full type name.</param>
        /// <param name="getHelpfile">A function which gives the helpfile back.</param>
        /// <param name="localizedTitle">The localized title.</param>
        /// <param name="parameterFormat">The name you will give the function parameters in the question mark.</param>
        /// <param name="onlineHelpUri">The relative url in the online help.</param>
        /// <returns>An IDisposable you have to call to unregister.</returns>
        IDisposable RegisterContextHelp(string viewFullTypeName, Func<string> getHelpfile, string localizedTitle, string parameterFormat, string onlineHelpUri = "");

        /// <summary>
        /// Show a global help item
        /// </summary>
        /// <param name="helpItem">Helpitem to show</param>
        void ShowGlobalHelpItem(HelpItem helpItem);
        
        /// <summary>
        /// Show the contexthelp for the workspace with the viewname.
        /// </summary>
        /// <param name="viewName">The view name.</param>
        void ShowContextHelpItem(string viewName, string overrideParameters = "");
    }
}
