/*
 * Holds one interaction context and assigns it to a scene's interaction, so every scene passed to
 * Set receives the same instance.
 */
using Evvovik.Quatato.Visualization;

namespace VelnoLin.Presentation.Scenes3D.DataTypesA10
{
  public class SceneContext
  {
    private readonly SharedInteractionContext _sharedInteractionContext;

    public SharedInteractionContext SharedInteraction => this._sharedInteractionContext;

    public void Set(Scene scene) => scene.Interaction.Context = this.SharedInteraction;
  }
}
