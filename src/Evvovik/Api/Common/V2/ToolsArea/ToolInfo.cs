using System;
using System.Windows;

namespace Evvovik.Api.Common.V2.ToolsArea
{
  /// <summary>
  /// A section of the tools area, found by its key.
  /// </summary>
  public class ToolSectionInfo
  {
    public ToolSectionInfo(Guid key, string displayName, int? orderHint = null)
    {
      this.Key = key;
      this.DisplayName = displayName;
      this.OrderHint = orderHint;
    }

    public Guid Key { get; private set; }
    public string DisplayName { get; private set; }
    public int? OrderHint { get; private set; }
  }

  /// <summary>
  /// A tool in a section of the tools area: how its view is made and closed, its icon and place.
  /// </summary>
  public class ToolInfo<T> where T : UIElement
  {
    public ToolInfo(Guid sectionKey, string displayName, Func<T> viewFactory, Action<T> closeView, Uri icon = null, int? orderHint = null)
    {
      this.SectionKey = sectionKey;
      this.DisplayName = displayName;
      this.ViewFactory = viewFactory;
      this.CloseView = closeView;
      this.Icon = icon;
      this.OrderHint = orderHint;
    }

    public Guid SectionKey { get; private set; }
    public string DisplayName { get; private set; }
    public Func<T> ViewFactory { get; private set; }
    public Action<T> CloseView { get; private set; }
    public Uri Icon { get; private set; }
    public int? OrderHint { get; private set; }
  }

  public interface IToolsAreaRegistrar
  {
    void RegisterSection(ToolSectionInfo toolSectionInfo);

    void RegisterTool<T>(ToolInfo<T> toolInfo) where T : UIElement;
  }

  /// <summary>
  /// The keys of the sections that the system itself puts into the tools area.
  /// </summary>
  public interface ISystemToolsSections
  {
    Guid ExposureToolsSectionKey { get; }
  }
}
