using QZU6rNgYuVEimutGfbD;
using WELVEZA;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using Resources;

internal sealed class Program
{
  internal static Program Instance;

  [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
  [DebuggerNonUserCode]
  [STAThread]
  public static void Main()
  {
    EmbeddedResourceLoader.EnsureInitialized();
    ViewLifecycle.lLHifFIsCLsZtjvFfN0i();
    App.Main();
  }

  internal static bool IsInstanceNull()
  {
    return Program.Instance == null;
  }

  internal static Program GetInstance()
  {
    return Program.Instance;
  }

  internal static void Initialize()
  {
    ig2VLpJ25LLn0ChEBO.ViewHost.rA4BaTMo03();
  }

  internal static void InitializeViews()
  {
    ig2VLpJ25LLn0ChEBO.ViewHost.gh9BSe8UJO();
  }

  internal static void LoadResources()
  {
    EmbeddedResourceLoader.EnsureInitialized();
  }
}
