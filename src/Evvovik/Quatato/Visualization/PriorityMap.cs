/*
 * Orders types in a directed graph whose edges run from a type to the type that comes after it.
 * The Insert and Remove methods only change the graph. GenerateDictionary then sorts the graph
 * topologically, numbers the types 0, 1, 2 … in that order and notifies PrioritiesUpdatedEvent
 * subscribers; the indexer returns those numbers.
 */
using System;
using System.Collections.Generic;
using QuikGraph;
using QuikGraph.Algorithms;

namespace Evvovik.Quatato.Visualization
{
  public class PriorityMap
  {
    private Dictionary<Type, PriorityInfo> m_Priorities = new Dictionary<Type, PriorityInfo>();
    private AdjacencyGraph<Type, SEdge<Type>> m_PriorityGraph = new AdjacencyGraph<Type, SEdge<Type>>();
    public event EventHandler PrioritiesUpdatedEvent;

    public PriorityInfo this[Type type]
    {
      // Throws KeyNotFoundException for a type that was not in the graph at the last
      // GenerateDictionary call.
      get { return m_Priorities[type]; }
    }

    public void GenerateDictionary()
    {
      var types = m_PriorityGraph.TopologicalSort();
      var priorities = new Dictionary<Type, PriorityInfo>();
      var io = 0d;
      foreach (Type type in types)
      {
        PriorityInfo priority;
        if (m_Priorities.TryGetValue(type, out priority))
        {
          // Reuses the existing PriorityInfo instead of replacing it, so objects that already hold
          // it see the new number.
          priority.Value = io;
          priorities[type] = priority;
        }
        else
          priorities[type] = new PriorityInfo(io);
        io += 1.0;
      }
      // Types removed from the graph disappear from the dictionary at this point.
      m_Priorities = priorities;

      if (PrioritiesUpdatedEvent != null)
        PrioritiesUpdatedEvent(this, EventArgs.Empty);
    }

    public void InsertAfter(Type newType, Type predecessor) // Insert newType after predecessor
    {
      m_PriorityGraph.AddVertex(newType);
      // Only newType is added as a vertex here; predecessor is not.
      m_PriorityGraph.AddEdge(new SEdge<Type>(predecessor, newType));
    }

    public void InsertBefore(Type newType, Type successor) // Insert newType before successor
    {
      m_PriorityGraph.AddVertex(newType);
      m_PriorityGraph.AddEdge(new SEdge<Type>(newType, successor));
    }

    public void InsertBetween(Type predecessor, Type successor, Type newType)
    {
      m_PriorityGraph.AddVertex(newType);
      m_PriorityGraph.AddEdge(new SEdge<Type>(predecessor, newType));
      m_PriorityGraph.AddEdge(new SEdge<Type>(newType, successor));
    }
		
    public void InsertNew(params Type[] newType)
    {
      if (newType.Length < 1)
        throw new ArgumentException("newType");
      if (newType.Length == 1)
      {
        m_PriorityGraph.AddVertex(newType[0]);
        return;
      }
      // Links the types into a chain. A, B, C gives the edges A→B and B→C; if they make up the
      // whole graph, GenerateDictionary then yields A=0, B=1, C=2.
      for (int i = 0; i < newType.Length - 1; ++i)
        m_PriorityGraph.AddVerticesAndEdge(new SEdge<Type>(newType[i], newType[i + 1]));
    }
  
   public void Remove(Type type)
   {
     // Also drops the type's edges. The type's number stays until the next GenerateDictionary
     // call.
     m_PriorityGraph.RemoveVertex(type);
   }

  }
}
