/*
 * Routes input events to the interactor leaves of this group and records which one took
 * responsibility. It also pushes the shared interaction context to every interactor when that
 * context changes. ProcessEvent first retries the interactor that last answered Responsible, then
 * walks the priority-sorted leaves and caches the first Responsible one for the next event.
 * Context changes arrive through a handler that the Context setter moves between
 * SharedInteractionContext instances. SetInteractionContext then picks one interactor's
 * interaction and hands it to MyContext unless MyContext can still handle its current one.
 * Priority updates re-sort the interactors, and removing an interactor clears the cache.
 */
using System;

using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.InputEvents;
using VelnoLin.Infrastructure.Core.Weak;
using VelnoLin.Presentation.Model.Contracts.Input;
using VelnoLin.Presentation.Model.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Interaction {
    public class InteractionController : InteractorGroup {
        /// <summary>
        /// Interactor that answered Responsible to the last event. It is dropped when it stops
        /// answering Responsible or when any interactor is removed.
        /// </summary>
        protected Interactor _cachedInteractor;
        /// <summary>
        /// Together with _interaction, holds the result of the latest ProcessEvent or
        /// SetInteractionContext call. Both calls reset it to NoInterest and a
        /// NoSpecificInteraction first.
        /// </summary>
        private InteractorResponse _response;
        private IInteraction _interaction;
        private SharedInteractionContext _interactionContext;

        private IInteractionDevice _interactionDevice;

        public IInteractionDevice InteractionDevice {
            get => _interactionDevice;
            set => _interactionDevice = value;
        }

        public SharedInteractionContext Context {
            get => _interactionContext;
            // Detaching from the old context before attaching to the new one stops change
            // notifications from the previous instance reaching this controller. Assigning null
            // only detaches.
            set {
                if (_interactionContext != null)
                    _interactionContext.InteractionContextChanged -= _sharedInteractionContextChangedHandler;
                if (value != null)
                    value.InteractionContextChanged += _sharedInteractionContextChangedHandler;

                _interactionContext = value;
            }
        }

        private readonly WeakEventHandler _prioritiesUpdatedHandler;
        private readonly WeakEventHandler _sharedInteractionContextChangedHandler;

        public InteractionController( IInteractionHost interactionHost, VelnoLin.Presentation.Model.Selection.SelectionController selectionController )
            : base( new VelnoLin.Presentation.Model.Contracts.PrioritizedItems.PriorityInfo( 0 ), interactionHost, null ) {
            _selectionController = selectionController;
            // The controller's children are promoted while their promoter is selected.
            this.SetPromotionCheckHandler( IsPromotingObjectSelected );
            // The handlers are kept in fields so the same instances can be removed later by the
            // Context setter and Dispose.
            _prioritiesUpdatedHandler = new WeakEventHandler( Interactors_PrioritiesUpdatedEvent )
                                        {
                                            SubscriberName = "InteractionController",
                                        };
            Priorities.Interactors.PrioritiesUpdatedEvent += _prioritiesUpdatedHandler;

            // Created here but attached only when Context is assigned.
            _sharedInteractionContextChangedHandler = new WeakEventHandler( InteractionContext_InteractionContextChanged )
                                                      {
                                                          SubscriberName = "InteractionController",
                                                      };
        }

        protected override InteractionController Controller => this;

        private readonly VelnoLin.Presentation.Model.Selection.SelectionController _selectionController;

        protected override VelnoLin.Presentation.Model.Selection.SelectionController SelectionController => _selectionController;

        /// <summary>
        /// Example: with sorted leaves A then B and B cached, B sees the event first. If B answers
        /// NoInterest, the cache is cleared and the loop skips B. A then sees the event, and if A
        /// answers Responsible it becomes the new cache.
        /// </summary>
        public void ProcessEvent( InputEvent e ) {
            _response = InteractorResponse.NoInterest;
            _interaction = new NoSpecificInteraction();

            // A null event still resets the result but leaves the cached interactor in place.
            if (e == null)
                return;

            // The interactor that handled the last event gets the first chance to handle this one.
            var previousInteractor = _cachedInteractor;

            if (_cachedInteractor != null) {
                _cachedInteractor.ProcessEvent( e );

                if (_cachedInteractor.Response == InteractorResponse.Responsible) {
                    _response = InteractorResponse.Responsible;
                    _interaction = _cachedInteractor.Interaction;
                    return;
                }

                // The cached interactor gave up responsibility. previousInteractor keeps it from
                // receiving the same event a second time in the loop below.
                _cachedInteractor = null;
            }

            foreach (var p in this.GetSortedFlatListOfLeaves<Interactor>()) {
                if (p == previousInteractor)
                    continue;

                p.ProcessEvent( e );

                if (p.Response == InteractorResponse.NoInterest)
                    continue;

                // A response such as CursorChange is recorded, but the search goes on, so a later
                // Responsible interactor overrides it. _interaction changes only on Responsible,
                // so otherwise the last non-NoInterest response stays with a
                // NoSpecificInteraction.
                _response = p.Response;

                // Since the event is handled by specified interactor, stop looking for more.
                if (p.Response == InteractorResponse.Responsible) {
                    _interaction = p.Interaction;
                    _cachedInteractor = p;
                    break;
                }
            }
        }


        /// <summary>
        /// Promotion of child interactors depends on the selection controller's view of the
        /// promoting object.
        /// </summary>
        private bool IsPromotingObjectSelected( object promotingSelectableObject ) => SelectionController.IsObjectSelected( promotingSelectableObject );

        /// <summary>
        /// Keeps the sorted leaf order used by ProcessEvent in step with priority changes.
        /// </summary>
        private void Interactors_PrioritiesUpdatedEvent( object sender, EventArgs e ) {
            SortInteractors();
        }

        /// <summary>
        /// Context must be assigned, since Context.Current is read without a null check.
        /// </summary>
        internal void UpdateInteractionContext() {
            SetInteractionContext( Context.Current );
        }

        private void InteractionContext_InteractionContextChanged( object sender, EventArgs e ) {
            SetInteractionContext( Context.Current );
        }

        /// <summary>
        /// Every leaf receives the context. The first Responsible leaf wins, and a CursorChange
        /// leaf is taken only while nothing has been chosen. Example: responses CursorChange,
        /// Responsible, Responsible first take the cursor-change leaf, then replace it with the
        /// first Responsible one, and ignore the second.
        /// </summary>
        private void SetInteractionContext( InteractionContext context ) {
            _response = InteractorResponse.NoInterest;
            _interaction = new NoSpecificInteraction();

            foreach (var selectable in this.GetFlatListOfLeaves<Interactor>()) {
                selectable.SetInteractionContextInternal( context );

                if (selectable.Response == InteractorResponse.CursorChange) {
                    if (_response != InteractorResponse.NoInterest)
                        continue;
                } else if (selectable.Response != InteractorResponse.Responsible || _response == InteractorResponse.Responsible) {
                    continue;
                }

                _response = selectable.Response;
                _interaction = selectable.Interaction;
            }

            // If MyContext can still handle its current interaction, the chosen one is not pushed.
            if (MyContext.CanHandleInteraction( MyContext.Interaction ))
                return;

            MyContext.SetInteraction( _interaction );
        }

        /// <summary>
        /// Gives one interactor the current context without notifying the others. Context must be
        /// assigned.
        /// </summary>
        internal void SetCurrentInteractionContextForInteractor( Interactor interactor ) {
            interactor.SetInteractionContextInternal( Context.Current );
        }

        /// <summary>
        /// InteractionDevice must be assigned before this is called.
        /// </summary>
        internal void AsyncInvoke( Delegate d ) {
            InteractionDevice.AsyncInvoke( d );
        }

        public override void RemoveInteractor( InteractorBase interactor ) {
            base.RemoveInteractor( interactor );

            // The cache may refer to the removed interactor, so it is cleared. The next event then
            // searches the sorted leaves again.
            _cachedInteractor = null;
        }

        public override bool RemoveInteractor( Type interactorType ) {
            var result = base.RemoveInteractor( interactorType );

            _cachedInteractor = null;

            return result;
        }


        private bool _disposed;

        /// <summary>
        /// Runs its cleanup once. When disposing, it detaches the priority handler and the context
        /// handler and clears Context through its setter.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if (_disposed) return;

            if (disposing == true) {
                Priorities.Interactors.PrioritiesUpdatedEvent -= _prioritiesUpdatedHandler;

                if (Context != null) {
                    Context.InteractionContextChanged -= _sharedInteractionContextChangedHandler;
                    Context = null;
                }
            }

            _disposed = true;
        }
    }
}
