/*
 * Describes a tool for the tools area: its key, section key, display data, and delegates that
 * create its view, close it and decide whether it may close. The generic subclass takes delegates
 * typed to the concrete view and wraps them into UIElement delegates on the base.
 */
using System;
using System.Windows;

namespace VelnoLin.Shell.Contracts.ToolsArea
{
    public abstract class ToolInfo
    {
        #region Public Properties

        public string Key { get; protected set; }

        public Guid SectionKey { get; protected set; }

        public Uri Icon { get; protected set; }

        public string DisplayName { get; protected set; }

        public int? OrderHint { get; protected set; }

        public Func<UIElement> ViewFactory { get; protected set; }

        public Action<UIElement> CloseView { get; protected set; }

        public Func<UIElement, bool> CanCloseView { get; protected set; }

        #endregion
    }

    public class ToolInfo<T> : ToolInfo
        where T : UIElement
    {
        #region Constructors

        /// <summary>
        /// Without a canCloseView delegate, the tool's view can always be closed.
        /// </summary>
        public ToolInfo(string key, Guid sectionKey, string displayName, Func<T> viewFactory, Action<T> closeView, Uri icon = null, int? orderHint = null) : this (key, sectionKey, displayName, viewFactory, closeView, CanAlwaysBeClosed, icon, orderHint)
        {
        }

        public ToolInfo(string key, Guid sectionKey, string displayName, Func<T> viewFactory, Action<T> closeView, Func<T, bool> canCloseView, Uri icon = null, int? orderHint = null)
        {
            Key = key;
            SectionKey = sectionKey;
            DisplayName = displayName;
            ViewFactory = viewFactory;
            // The wrappers cast back to T, so passing a UIElement of another type throws
            // InvalidCastException. closeView and canCloseView are called without null checks.
            CloseView = view => closeView((T)view);
            CanCloseView = view => canCloseView((T)view);
            Icon = icon;
            OrderHint = orderHint;
        }

        private static bool CanAlwaysBeClosed(T view)
        {
            return true;
        }

        #endregion  
    }
}
