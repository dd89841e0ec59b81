/*
 * Plugs the workspace navigation presentation into the module system under the name in its
 * attribute. It exposes the module's XAML resource dictionary location and registers the
 * navigation view model and view with the container before initialization.
 */
#region Usings

using System;
using VelnoLin.Tools.Extensions.Container.Contracts;
using VelnoLin.Tools.Extensions.Modularity;
using VelnoLin.Tools.Extensions.Modularity.Contracts;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;

#endregion

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
  #region Using

  #endregion

  [FenterixModule(ModuleName = "Presentation.MediaWorkspaceNavigation")]
  public class MediaWorkspaceNavigationPresentationModule : FenterixModuleBase
  {
    /// <summary>
    /// Pack URI pointing at the dictionary compiled into this module's assembly, returned unchanged
    /// by ModuleResourceDictionaryUri.
    /// </summary>
    private Uri _moduleResourceUri = new Uri("pack://application:,,,/Evvovik.Presentation.MediaWorkspaceNavigationModule;component/Resources/ModuleResourceDictionary.xaml");

    #region Implementation of IFenterixModule

    public override Uri ModuleResourceDictionaryUri
    {
      get { return _moduleResourceUri; }
    }

    public override void OnPreInitialization(IFenterixContainer container)
    {
      // Registered as a singleton, so every resolution shares one navigation view model, while the
      // view below uses a plain Register call.
      container.RegisterSingletonInstance<IMediaWorkspaceNavigationViewModel, MediaWorkspaceNavigationViewModel>();
      container.Register<IMediaWorkspaceNavigationView, MediaWorkspaceNavigationView>();
    }
    #endregion Implementation of IFenterixModule
  }
}
