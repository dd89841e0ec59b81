/*
 * Holds the state of an open tools area. It builds section and tool view models from the
 * repository data. Only one tool's view is active at a time, and its content is exposed through
 * `CurrentContent`. Choosing a section selects its first tool, whose `ShowToolCommand` calls
 * `ShowTool`. `ShowTool` closes the previous tool view before creating the new one. Closing the
 * area closes the current tool first and then raises `CloseRequest`.
 */
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.Weak;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.ToolsArea.Client {
    public class ToolsAreaViewModel : NotifyPropertyChangedBase
    {
        private SectionViewModel _selectedSection;
        /// <summary>
        /// The `ToolInfo` is kept with the element it created so that `CloseView` later receives
        /// the same element.
        /// </summary>
        private Tuple<ToolInfo, UIElement> _currentTool;
        private object _currentContent;
        private Uri _currentToolIcon;
        /// <summary>
        /// Starts with a no-op action, so the field is non-null when `CloseToolsArea` invokes it,
        /// even with no subscribers.
        /// </summary>
        private WeakMulticastDelegate _closeRequest = WeakMulticastDelegate.CombineUnique(null, new Action(() => { }));

        public ToolsAreaViewModel(IEnumerable<ToolSectionInfo> sections, IEnumerable<ToolInfo> tools)
        {
            // Tools are ordered once by `OrderHint`, so each section's list keeps that order. Each
            // view model's show action captures its own `ToolInfo`.
            var toolViewModels = tools.OrderBy(it => it.OrderHint).Select(
                it => new
                {
                    it.SectionKey,
                    ViewModel = new ToolViewModel(it.Key, it.DisplayName, () => ShowTool(it), it.Icon)
                }).ToList();

            // A tool appears only in the section whose key equals its `SectionKey`. A tool whose
            // `SectionKey` matches no section appears in no list.
            ToolSections = sections.Select(it => new SectionViewModel(it.Key.ToString(), it.DisplayName, toolViewModels.Where(it2 => it2.SectionKey == it.Key).Select(it2 => it2.ViewModel).ToList())).ToList();

            CloseViewCommand = new FenterixUICommand(CloseToolsArea);
        }

        public event Action CloseRequest
        {
            add
            {
                _closeRequest = WeakMulticastDelegate.CombineUnique(_closeRequest, value);
            }
            remove
            {
                _closeRequest = WeakMulticastDelegate.Remove(_closeRequest, value);
            }
        }

        public Uri ToolIcon
        {
            get
            {
                return _currentToolIcon;
            }
            private set
            {
                CompareSetRaiseProperty(ref _currentToolIcon, value, () => ToolIcon);
            }
        }

        public ICommand CloseViewCommand { get; private set; }

        public IReadOnlyCollection<SectionViewModel> ToolSections { get; private set; }

        public SectionViewModel SelectedSection
        {
            get
            {
                return _selectedSection;
            }
            set
            {
                if (_selectedSection == value)
                {
                    return;
                }
                _selectedSection = value;
                // The new value is stored before this check, but when the section is null, has no
                // tool list, or has an empty list, the setter returns without raising
                // `PropertyChanged`.
                if (_selectedSection == null || _selectedSection.Tools == null)
                {
                    return;
                }

                var firstSectionTool = _selectedSection.Tools.FirstOrDefault();
                if (firstSectionTool == null)
                {
                    return;
                }

                // Setting `SelectedTool` executes that tool's `ShowToolCommand`. For a section
                // with tools A and B, selecting it shows A's view in `CurrentContent`.
                _selectedSection.SelectedTool = firstSectionTool;
                this.ToolIcon = firstSectionTool.Icon;

                RaisePropertyChanged(() => SelectedSection);
            }
        }

        public object CurrentContent
        {
            get
            {
                return _currentContent;
            }
            private set
            {
                _currentContent = value;
                RaisePropertyChanged(() => CurrentContent);
            }
        }

        private void ShowTool(ToolInfo tool)
        {
            CloseCurrentTool();

            // `ViewFactory` is called on every selection, so each time a tool is shown it gets a
            // new element.
            var currentToolContent = tool.ViewFactory();
            _currentTool = Tuple.Create(tool, currentToolContent);
            CurrentContent = currentToolContent;
        }

        private void CloseCurrentTool()
        {
            _currentTool?.Item1.CloseView(_currentTool.Item2);
            _currentTool = null;
        }

        private void CloseToolsArea()
        {
            CloseCurrentTool();
            // The controller is subscribed to this event, so invoking it runs `Close` after the
            // tool view has been closed.
            _closeRequest.Invoke();
        }
    }
}
