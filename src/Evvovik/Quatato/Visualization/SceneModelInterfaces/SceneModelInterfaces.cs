using System;

namespace Evvovik.Quatato.Visualization.SceneModelInterfaces
{
    /// <summary>
    /// A scene model that the user draws or edits in an interaction of its own: it is started and finished from
    /// outside and reports when the user finished or cancelled it.
    /// </summary>
    public interface ISceneModelInteractive
    {
        Scene Scene { get; }

        bool IsVisible { get; set; }

        bool IsSelected { get; set; }

        event EventHandler InteractionFinished;

        event EventHandler InteractionCancelled;

        void StartInteraction();

        void Finish();

        void Activate();

        void Deactivate();
    }

    /// <summary>
    /// A scene model that the user can ask to be selected, e.g. by clicking it.
    /// </summary>
    public interface ISelectable
    {
        event Action SelectionRequest;
    }
}
