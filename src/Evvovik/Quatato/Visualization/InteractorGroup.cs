/*
 * Keeps a priority-sorted list of child interactors and exposes it as prioritized items. Every
 * list access locks on the list itself. Adding a child re-sorts the list and links the child's
 * promotion check to the group; removing a child leaves the remaining order as it is. The generic
 * subclass adds a typed scene reference.
 */
using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Visualization
{  
  public class InteractorGroup : InteractorBase, IPrioritizedPromotableNode<Interactor>
  {
    public List<IPrioritizedPromotableItem> Children
    {
      get
      {
        // Builds a new list while holding the lock, so callers can iterate it while other threads
        // add or remove children.
        lock(m_interactorList)
          return m_interactorList.ConvertAll<IPrioritizedPromotableItem>((InteractorBase interactor) => interactor);
      }
    }

    private readonly List<InteractorBase> m_interactorList = new List<InteractorBase>();

    public InteractorGroup(PriorityInfo priority, Scene scene) : base(priority, scene)
    {
      // Nothing to do at this point
    }

    public virtual void SortInteractors()
    {
      lock(m_interactorList)
        m_interactorList.Sort();
    }

    public virtual void AddInteractor(InteractorBase interactor)
    {
      lock(m_interactorList)
      {
        m_interactorList.Add(interactor);
        // Re-sorting after each add keeps the list in priority order, using the elements' own
        // default comparison.
        m_interactorList.Sort();
      }

      interactor.SetPromotionCheckHandler(PromotionCheckHandler);

      Interactor worldInteractor = interactor as Interactor;
      // Only children that are Interactor instances get an interaction context from the scene;
      // other InteractorBase children are only stored.
      if(worldInteractor != null)
        MyScene.Interaction.SetCurrentInteractionContextForInteractor(worldInteractor);
    }

    public virtual void RemoveInteractor(InteractorBase interactor)
    {
      lock(m_interactorList)
        m_interactorList.Remove(interactor);
    }
  }

  public class InteractorGroup<TScene> : InteractorGroup, ISceneType<TScene> where TScene : Scene
  {
    protected internal readonly TScene m_Scene;
    public TScene MyScene { get { return m_Scene; } }

    public InteractorGroup(PriorityInfo priority, TScene scene) : base(priority, scene)
    {
      m_Scene = scene;
    }
  }
}
