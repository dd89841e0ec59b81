using System;
using System.Collections.Generic;
using System.Linq;

using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Presentation.Model.Contracts;
using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using VelnoLin.Presentation.Model.PrioritizedItems;

namespace VelnoLin.Presentation.Model.Interaction
{
  public partial class InteractorGroup : InteractorBase, IPrioritizedPromotableNode<Interactor>
  {
    #region Fields

    private readonly InteractorGroup _parent;
    private readonly List<IInteractor> _interactorList;

    #endregion // Fields.


    #region Construction

    /// <summary>Creates a group; a group whose parent is null is the root, and only the controller
    /// (which is its own controller) stands there.</summary>
    public InteractorGroup(PriorityInfo priority, IInteractionHost interactionHost, InteractorGroup parent) : base(priority, interactionHost)
    {
      _parent = parent;
      _interactorList = new List<IInteractor>();
    }

    #endregion // Construction.

    #region Properties

    /// <summary>Returns a copy of the current <see cref="Interactor"/>s registered via <see cref="AddInteractor"/>.</summary>
    public List<IPrioritizedPromotableItem> Children { get { lock(_interactorList) { return _interactorList.ConvertAll(interactor => (IPrioritizedPromotableItem)interactor); } } }
    /// <summary>
    /// The controller is always taken from the parent, so a group whose _parent is null throws here
    /// when it adds an Interactor.
    /// </summary>
    protected override InteractionController Controller => _parent.Controller;

    #endregion // Properties.


    #region Methods

    /// <summary>Sorts the children interactors.</summary>
    public virtual void SortInteractors()
    {
      lock(_interactorList)
      {
        // Sorting under the lock keeps readers of Children, which also lock, from seeing the list
        // half-ordered; the order comes from the children's own comparison.
        _interactorList.Sort();
      }
    }

    /// <summary>Adds an interactor to this group.</summary>
    /// <param name="interactor">The interactor to add to this group.</param>
    public virtual void AddInteractor(IInteractor interactor)
    {
      lock(_interactorList)
      {
        _interactorList.Add(interactor);
        // Sorting after every add keeps the list in priority order without a separate call, at the
        // cost of one full sort per added interactor.
        _interactorList.Sort();
      }

      // Linking is done outside the lock, so another thread can briefly see the child in Children
      // before its Parent and promotion handler are set.
      interactor.SetPromotionCheckHandler(PromotionCheckHandler);
      ((InteractorBase)interactor).Parent = this;

      // Only concrete Interactor instances get an interaction context; nested groups and other
      // IInteractor types are added without one.
      var addedInteractor = interactor as Interactor;
      if(addedInteractor != null)
        Controller.SetCurrentInteractionContextForInteractor(addedInteractor);
    }

    /// <summary>Removes an interactor from this group.</summary>
    /// <param name="interactor">The interactor to remove from this group.</param>
    public virtual void RemoveInteractor(InteractorBase interactor)
    {
      lock(_interactorList)
      {
        _interactorList.Remove(interactor);
        interactor.Parent = null;
      }
    }

    /// <summary>Removes all interactors of a given type from this group.</summary>
    /// <param name="interactorType">The type of interactors to remove from this group.</param>
    public virtual bool RemoveInteractor(Type interactorType)
    {
      lock(_interactorList)
      {
        // The type must match exactly; instances of subclasses of interactorType stay in the
        // group.
        var interactorsToRemove = _interactorList.Where(interactor => interactor.GetType() == interactorType).ToList();
        int removed = interactorsToRemove.Count;

        foreach(var interactor in interactorsToRemove)
        {
          var interactorBase = interactor as InteractorBase;
          _interactorList.Remove(interactor);
          if(interactorBase != null)
          {
            interactorBase.Parent = null;
            interactorBase.PromotionCheckHandler = null;
            // Unlike the single-item overload, this overload also clears the promotion handler and
            // disposes each removed child.
            interactorBase.Dispose();
          }
        }
        
        // Returns false when nothing of that type was present, so callers can detect a no-op.
        return removed > 0;
      }
    }

    #endregion // Methods.
  }


  /// <summary>Base class for grouping <see cref="Interactor"/>s.</summary>
  /// <typeparam name="TContext">The type of interaction host containing the interactors.</typeparam>
  public class InteractorGroup<TContext> : InteractorGroup where TContext : class, IInteractionHost
  {
    #region Construction

    /// <summary>Creates a new <see cref="InteractorGroup{TContext}"/> instance.</summary>
    /// <param name="priority"><see cref="InteractorBase.Priority"/>.</param>
    /// <param name="interactionHost">Interaction host.</param>
    /// <param name="parent">Parent of this group.</param>
    public InteractorGroup(PriorityInfo priority, TContext interactionHost, InteractorGroup parent) : base(priority, interactionHost, parent) { }

    #endregion // Construction.

  

    #region Properties

    /// <summary>Returns the context that hosts the FENTERIX element.</summary>
    public new TContext MyContext => base.MyContext as TContext;

    #endregion // Properties.
  }
}
