using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using VelnoLin.Tools.Extensions;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu;

/// <summary>
/// Represents a hierarchical collection of <see cref="ContextMenuItem"/> elements.
/// </summary>
public class ContextMenuCollection : IEnumerable<ContextMenuItem>, INotifyCollectionChanged
{
    private readonly List<ContextMenuItem> _logicalChildren = new();
    private readonly ObservableCollection<ContextMenuItem> _visualChildren = new();

    /// <summary>
    /// Initializes a new instance of <see cref="ContextMenuCollection"/>.
    /// </summary>
    public ContextMenuCollection()
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="ContextMenuCollection"/>.
    /// </summary>
    /// <param name="children">The children elements to add.</param>
    public ContextMenuCollection(IEnumerable<ContextMenuItem>? children)
    {
        if (children is null)
            return;

        AddRange(children);
    }

    /// <inheritdoc />
    public IEnumerator<ContextMenuItem> GetEnumerator() => _visualChildren.GetEnumerator();

    /// <inheritdoc />
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Adds a <see cref="ContextMenuItem"/> element to the collection.
    /// </summary>
    /// <param name="item">The <see cref="ContextMenuItem"/> element to add.</param>
    public void Add(ContextMenuItem? item)
    {
        if (item is null) return;

        _logicalChildren.Add(item);
        Subscribe(item);
        UpdateVisualChildren();
    }

    /// <summary>
    /// Adds a collection of <see cref="ContextMenuItem"/> elements to the collection.
    /// </summary>
    /// <param name="children">The collection of <see cref="ContextMenuItem"/> elements to add.</param>
    public void AddRange(IEnumerable<ContextMenuItem>? children)
    {
        // Null entries are dropped, and the input is enumerated only once.
        var childList = children?.Where(child => child is not null).ToList();

        if (childList is not null && childList.Any())
        {
            _logicalChildren.AddRange(childList);

            foreach (var child in childList)
                Subscribe(child);

            UpdateVisualChildren();
        }
    }

    /// <summary>
    /// Clears the collection of all <see cref="ContextMenuItem"/> elements.
    /// </summary>
    public void Clear()
    {
        foreach (var child in _logicalChildren)
            Unsubscribe(child);

        _logicalChildren.Clear();
        UpdateVisualChildren();
    }

    /// <summary>
    /// Checks if a <see cref="ContextMenuItem"/> element is present in the collection and removes it if found.
    /// </summary>
    /// <param name="item">The <see cref="ContextMenuItem"/> element to remove.</param>
    /// <returns>True if the element was found and removed.</returns>
    public bool Remove(ContextMenuItem item)
    {
        var result = _logicalChildren.Remove(item);

        if (result)
        {
            Unsubscribe(item);
            UpdateVisualChildren();
        }

        return result;
    }

    public event NotifyCollectionChangedEventHandler? CollectionChanged;

    /// <summary>
    /// The weak event manager does not keep this collection alive through the items. An empty
    /// property name receives changes to every property.
    /// </summary>
    private void Subscribe(ContextMenuItem item) => PropertyChangedEventManager.AddHandler(item, OnContextMenuItemPropertyChanged, string.Empty);

    private void Unsubscribe(ContextMenuItem item) => PropertyChangedEventManager.RemoveHandler(item, OnContextMenuItemPropertyChanged, string.Empty);

    private void OnContextMenuItemPropertyChanged(object? item, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(ContextMenuItem.CategoryKey):
            case nameof(ContextMenuItem.IsVisible):
            // An empty property name means every property may have changed.
            case "":
                UpdateVisualChildren();
                break;
        }
    }

    public void UpdateVisualChildren()
    {
        // The visual list is rebuilt on the UI thread only.
        var uiDispatcher = Application.Current?.Dispatcher;
        if (uiDispatcher is not null && uiDispatcher.Thread != Thread.CurrentThread)
        {
            uiDispatcher.BeginInvoke(() => UpdateVisualChildren());
            return;
        }

        // Nested collections are rebuilt first, so each level reflects current visibility.
        foreach (var child in _logicalChildren)
            child.Children.UpdateVisualChildren();

        // Separator entries in the logical list are dropped; separators come only from grouping.
        // GroupBy keeps each category at its first appearance, so A(cat 1), B(cat 2), C(cat 1)
        // shows as A, C, separator, B.
        var collectionSets = _logicalChildren
            .Where(contextMenuItem => contextMenuItem != ContextMenuItem.Separator)
            .Where(contextMenuItem => contextMenuItem.IsVisible)
            .ToList()
            .GroupBy(contextMenuItem => contextMenuItem.CategoryKey)
            .ToArray();

        // Null when nothing is visible, which yields an empty visual list.
        var lastCategoryGroup = collectionSets.LastOrDefault();

        // Add separator after each group except the last group
        var newVisualChildren = collectionSets
            .Where(group => group != lastCategoryGroup)
            .SelectMany(group => group.Append(ContextMenuItem.Separator))
            .Concat(lastCategoryGroup ?? Enumerable.Empty<ContextMenuItem>())
            .ToArray();

        // Skips the rebuild and the Reset event when the visible sequence is unchanged, so
        // property changes that leave the layout as it was cause no view refresh.
        if (_visualChildren.SequenceEqual(newVisualChildren))
            return;

        _visualChildren.Clear();
        _visualChildren.AddRange(newVisualChildren);

        // Handlers are copied once, so the same set is invoked even if subscriptions change
        // meanwhile.
        var collectionChangedHandlers = CollectionChanged;
        if (collectionChangedHandlers is not null)
        {
            // With no application dispatcher, the event is raised synchronously on the calling
            // thread. From another thread, it is queued asynchronously to the UI thread.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher is null || dispatcher.Thread == Thread.CurrentThread)
            {
                // Reset is raised because the whole visible list was replaced.
                collectionChangedHandlers(this, new(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                dispatcher.BeginInvoke(() => collectionChangedHandlers(this,
                    new(NotifyCollectionChangedAction.Reset)));
            }
        }
    }
}
