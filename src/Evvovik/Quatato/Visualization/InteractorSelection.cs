/*
 * Selects scene objects by clicking on what lies under the pointer, with three modes set by
 * keyboard state. A plain click selects the first hit model's domain object, and Escape deselects
 * everything. Holding Alt makes repeated clicks step through the stacked hits. Holding Ctrl makes
 * clicks toggle the hit object, but only when the selection mode is Multiple. Each mode is a state
 * that is left again on the matching key release. Selection changes go through the scene's
 * selection controller and are followed by rendering the visible scenes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Quatato.Visualization
{
    public class InteractorSelection : Interactor<Scene>
    {
        private readonly SelectionController _selectionController;
        private readonly InteractionState _start;
        /// <summary>
        /// Index among the current hits chosen by the last Alt click; it is reset to 0 when Alt is
        /// released or the cycle wraps.
        /// </summary>
        private int _currentLayer;

        public InteractorSelection(PriorityInfo priority, Scene scene)
            : base(priority, scene)
        {
            _selectionController = scene.Selection;

            Func<MouseEvent, bool> leftButton = e =>
                                                e.Type == MouseEventType.MouseDown &&
                                                e.Button == MouseButtonType.Left;
            Func<KeyEvent, bool> escapeButton = e =>
                                                e.Type == KeyEventType.KeyDown &&
                                                e.Key == Key.Escape;
            Func<KeyEvent, bool> altButtonDown = e =>
                                                 e.Type == KeyEventType.KeyDown &&
                                                 (e.Key == Key.LeftAlt || e.Key == Key.RightAlt);
            Func<KeyEvent, bool> altButtonUp = e =>
                                               e.Type == KeyEventType.KeyUp &&
                                               (e.Key == Key.LeftAlt || e.Key == Key.RightAlt);
            Func<KeyEvent, bool> ctrlButtonUp = e =>
                                                e.Type == KeyEventType.KeyUp &&
                                                (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl);
            // The Multiple mode check is read at key-down time, so in Single mode Ctrl never
            // enters the toggling state.
            Func<KeyEvent, bool> ctrlButtonDown = e =>
                                                  e.Type == KeyEventType.KeyDown &&
                                                  (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl) &&
                                                  _selectionController.SelectionMode == SelectionMode.Multiple;

            _start = CreateState(System.Windows.Input.Cursors.Arrow, InteractorResponse.NoInterest);

            CreateTransition<MouseEvent>(_start, _start, leftButton,
                e => Select(e, HitWithoutCtrl));
            CreateTransition<KeyEvent>(_start, _start, escapeButton, e =>
                                                                     {
                                                                         _selectionController.DeselectAll();
                                                                         Scene.RenderVisibleScenes();
                                                                     });

            SetInitialState(InteractionContexts.SelectContext, _start);

            InteractionState layerable = CreateState(System.Windows.Input.Cursors.UpArrow, InteractorResponse.Responsible);
            CreateTransition<KeyEvent>(_start, layerable, altButtonDown);
            CreateTransition<MouseEvent>(layerable, layerable, leftButton, SelectObjectAtNextLayer);
            // Releasing Alt resets the layer so the next Alt session starts over.
            CreateTransition<KeyEvent>(layerable, _start, altButtonUp, e => _currentLayer = 0);

            InteractionState ctrlSelectionState = CreateState(System.Windows.Input.Cursors.ArrowCD, InteractorResponse.Responsible);
            CreateTransition<KeyEvent>(_start, ctrlSelectionState, ctrlButtonDown);
            CreateTransition<MouseEvent>(ctrlSelectionState, ctrlSelectionState, leftButton, e => Select(e, HitWithCtrl));
            CreateTransition<KeyEvent>(ctrlSelectionState, _start, ctrlButtonUp);
        }

        private void HitWithCtrl(object domainObject)
        {
            _selectionController.InvertObjectSelection(domainObject);
            Scene.RenderVisibleScenes();
        }

        private void HitWithoutCtrl(object domainObject)
        {
            // Clicking an object that is already selected changes nothing, even in Single mode,
            // where other selections stay as they are.
            if (_selectionController.IsObjectSelected(domainObject))
                return;

            if (_selectionController.SelectionMode == SelectionMode.Single)
                _selectionController.DeselectAll();

            _selectionController.SelectObject(domainObject);
            Scene.RenderVisibleScenes();
        }

        private ISelectableSceneModel[] FilterSelectableSceneModels()
        {
            // The typed range variable casts every scene model to SceneModelBase. The query then
            // keeps models that implement ISelectableSceneModel and whose domain object the
            // selection accepts, in scene model order.
            return (from SceneModelBase sceneModel in MyScene.SceneModels
                    where sceneModel is ISelectableSceneModel &&
                          MyScene.Selection.IsObjectSelectable(((ISelectableSceneModel)sceneModel).TargetDomainObject)
                    select ((ISelectableSceneModel)sceneModel))
                .ToArray();
        }

        private void Select(MouseEvent e, Action<object> hitHandler)
        {
            // first hit one will be selected
            var p = new Point(e.X, e.Y);
            // Where is lazy, so hit testing stops at the first model that is hit; with no hit
            // nothing happens and the selection is left unchanged.
            foreach (ISelectableSceneModel selectableModel in FilterSelectableSceneModels()
                .Where(selectable => selectable.HitTest(p, MyScene.ToleranceMargin)))
            {
                hitHandler(selectableModel.TargetDomainObject);
                break;
            }
        }

        /// <summary>
        /// Adds the object without deselecting others first, even in Single mode, then renders.
        /// </summary>
        private void SelectObject(object domainObject)
        {
            _selectionController.SelectObject(domainObject);
            Scene.RenderVisibleScenes();
        }

        private void SelectObjectAtNextLayer(MouseEvent e)
        {
            // first hit one after _currentLayer will be selected
            var p = new Point(e.X, e.Y);

            // Incremented before the loop, so the first Alt click picks the second hit. For
            // example, with hits A, B and C, clicks select B, then C; then no hit matches layer 3,
            // so the code wraps to A and resets the layer to 0.
            _currentLayer++;
            ISelectableSceneModel firstObject = null;
            int layerCount = 0;
            foreach (ISelectableSceneModel selectable in FilterSelectableSceneModels()
                .Where(selectable => selectable.HitTest(p, MyScene.ToleranceMargin)))
            {
                if (firstObject == null)
                    firstObject = selectable;

                // The hit at the current layer is taken.
                // Otherwise the loop continues.
                if (layerCount == _currentLayer)
                {
                    SelectObject(selectable.TargetDomainObject);
                    return;
                }
                layerCount++;
            }

            // A single hit therefore selects that object every time; with no hits nothing is
            // selected and the incremented layer is kept.
            if (firstObject != null)
            {
                _currentLayer = 0;
                SelectObject(firstObject.TargetDomainObject);
            }
        }
    }
}
