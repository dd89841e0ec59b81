using System;
using Assertion = Evvovik.Api.Common.V1.Assertion;

namespace Evvovik.Api.Common.V2.Export
{
  /// <summary>
  /// An export that a module offers in the export menu: its texts, icon, whether it can run for
  /// the current patient, and what it does.
  /// </summary>
  public sealed class ExportConfiguration
  {
    public ExportConfiguration(string name, string heading, string description, string exportIconResourceKey, string toolTip, Func<bool> canExecute, Action execute)
    {
      Assertion.NotNullOrWhiteSpace(name, nameof(name));
      Assertion.NotNull(canExecute, nameof(canExecute));
      Assertion.NotNull(execute, nameof(execute));
      this.Name = name;
      this.Heading = heading;
      this.Description = description;
      this.ExportIconResourceKey = exportIconResourceKey;
      this.ToolTip = toolTip;
      this.CanExecute = canExecute;
      this.Execute = execute;
    }

    public string Name { get; private set; }
    public string Heading { get; private set; }
    public string Description { get; private set; }

    /// <summary>
    /// A pack URI of the icon.
    /// </summary>
    public string ExportIconResourceKey { get; private set; }

    public string ToolTip { get; private set; }
    public Func<bool> CanExecute { get; private set; }
    public Action Execute { get; private set; }
  }

  public interface IExportRegistrar
  {
    /// <summary>
    /// The export enters the export menu when the modules are started.
    /// </summary>
    void RegisterExport(ExportConfiguration exportConfiguration);
  }
}
