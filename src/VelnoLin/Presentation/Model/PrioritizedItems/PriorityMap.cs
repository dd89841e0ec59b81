using VelnoLin.Presentation.Model.Contracts.PrioritizedItems;
using QuikGraph;
using QuikGraph.Algorithms;
using System;
using System.Collections.Generic;

namespace VelnoLin.Presentation.Model.PrioritizedItems
{
    #region NOTE
    /*NOTE
        Priority map uses a priority graph for simplified management of Z-Priorities.  To start, three sets of priority are strictly defined:
            0 - 199:     Business prioritized items (such as dvh, isodose)
            200 - 399:   User prioritized items (such as diagnostic)
            400 - 599:   Peripheral prioritized items (such as ROI and field)

        The basic reasoning for using a priority graph is to make inserting new items between existing priorities simple.
        */
    #endregion
    /// <summary>
    /// Priority map keeps the z priorities to help control z order of graphic frameworks.
    /// </summary>
    /// <para>
    /// The concept behind the priority map is to ensure that the z index for any new item introduced is calculated 
    /// appropriately into the graph depending on where it should lie within the graph.  This also prevents large overhauls
    /// of any code which would need to calculate the z priorities.
    /// </para>
    public class PriorityMap
    {
        #region Members
        /// <summary>
        /// Holds the last snapshot built by GenerateDictionary; it is not kept in step with the
        /// graph between calls.
        /// </summary>
        private Dictionary<Type, PriorityInfo> m_Priorities;
        /// <summary>
        /// An edge runs from a type to the type that must come after it, so edge direction sets
        /// drawing order.
        /// </summary>
        private AdjacencyGraph<Type, SEdge<Type>> m_PriorityGraph;

        #endregion

        #region Events
        /// <summary>
        /// Priorities updated event is invoked at the end of generation of the dictionary
        /// </summary>
        public event EventHandler PrioritiesUpdatedEvent;

        #endregion

        /// <summary>
        /// Priority map constructor generates the relative priorities from the predecessor relationships
        /// as laid out between the different types.
        /// </summary>
        public PriorityMap()
        {
            m_Priorities = new Dictionary<Type, PriorityInfo>();
            m_PriorityGraph = new AdjacencyGraph<Type, SEdge<Type>>();
        }

        /// <summary>
        /// Indexer generates item priority for a given type.  Dictionary snapshot must be generated (GenerateDictionary) prior
        /// to access anywhere.
        /// </summary>
        /// <param name="type">type of object that needs priority</param>
        /// <returns>priority</returns>
        public PriorityInfo this[Type type]
        {
            // Throws KeyNotFoundException for a type not present in the last snapshot, including
            // one added to the graph since GenerateDictionary last ran.
            get { return m_Priorities[type]; }
        }

        /// <summary>
        /// Generate a closed snapshot of all the priorities introduced into the graph defined by the successor and predecessors.
        /// </summary>
        public void GenerateDictionary()
        {
            // QuickGraph's TopologicalSort throws if the edges form a cycle, so an insert that
            // closes a loop only fails here, not at insert time.
            IEnumerable<Type> nodes = m_PriorityGraph.TopologicalSort();

            Dictionary<Type, PriorityInfo> priorities = new Dictionary<Type, PriorityInfo>();
            // Priorities are consecutive whole numbers from zero in sort order; with edges A to B
            // and B to C, A gets 0, B gets 1 and C gets 2.
            double p = 0;
            foreach (Type t in nodes)
            {
                PriorityInfo priInfo;
                // An existing PriorityInfo object is reused and its Value overwritten, so holders
                // of that object see the new number without looking it up again.
                if (m_Priorities.TryGetValue(t, out priInfo))
                {
                    priInfo.Value = p;
                    priorities[t] = priInfo;
                }
                else
                {
                    priorities[t] = new PriorityInfo(p);
                }
                
                p++;
            }

            // The whole snapshot is replaced, so types removed from the graph drop out here and
            // not before.
            m_Priorities = priorities;

            // Raised only after the new snapshot is in place, so handlers that read the indexer
            // see the new numbers.
            if (PrioritiesUpdatedEvent != null)
            {
                PrioritiesUpdatedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Inserts after predecessor (assumes that predecessor is not a successor of type).  If the predecessor is itself a successor, the connection is lost.
        /// </summary>
        /// <param name="newType">New type that should be introduced</param>
        /// <param name="predecessor">Predecessor (assumes predecessor is not a successor of type)</param>
        public void InsertAfter(Type newType, Type predecessor)
        {
            // Add the vertex to yield a isolated vertex
            m_PriorityGraph.AddVertex(newType);

            // Link the isolated to point towards predecessor
            m_PriorityGraph.AddEdge(new SEdge<Type>(predecessor, newType));
        }

        /// <summary>
        /// Inserts before successor (assumes that successor is not a predecessor of type).  If the successor is itself a predecessor, the connection is lost.
        /// </summary>
        /// <param name="newType">New type that should be introduced</param>
        /// <param name="successor">Successor (assumes that successor is not a predecessor of type)</param>
        public void InsertBefore(Type newType, Type successor)
        {
            // Add the vertex to yield a isolated vertex
            m_PriorityGraph.AddVertex(newType);

            // Link the isolated to point towards the successor
            m_PriorityGraph.AddEdge(new SEdge<Type>(newType, successor));
        }

        /// <summary>
        /// Inserts the new type between the predecessor and the successor
        /// </summary>
        /// <param name="predecessor">Predecessor type</param>
        /// <param name="successor">Succesor type</param>
        /// <param name="newType">New type to introduce</param>
        public void InsertBetween(Type predecessor, Type successor, Type newType)
        {
            // AddEdge does not add missing ends, so the new type is added first; predecessor and
            // successor must already be in the graph for either edge to be added.
            m_PriorityGraph.AddVertex(newType);

            m_PriorityGraph.AddEdge(new SEdge<Type>(predecessor, newType));
            m_PriorityGraph.AddEdge(new SEdge<Type>(newType, successor));
        }

        /// <summary>
        /// Inserts and generates a chain of dependencies if there are multiple new types.
        /// </summary>
        /// <param name="newType">One or many new types to introduce.  If many new types, the item closer to the
        /// beginning of the collection will be introduced prior to the latter; the latter will be one item lower in the chain.</param>
        public void InsertNew(params Type[] newType)
        {
            // An empty call is rejected; a single type is added with no links and gets its place
            // only from the sort.
            if (newType.Length < 1)
            {
                throw new ArgumentException("newType");
            }
            else if (newType.Length == 1)
            {
                m_PriorityGraph.AddVertex(newType[0]);
            }
            else
            {
                for (int i = 0; i < newType.Length - 1; i++)
                {
                    // AddVerticesAndEdge also adds any missing end, so each neighbouring pair
                    // becomes one link, with earlier entries drawn before later ones.
                    m_PriorityGraph.AddVerticesAndEdge(new SEdge<Type>(newType[i], newType[i + 1]));
                }
            }
        }

        /// <summary>
        /// Removes a Type definition from the priority map.  NOTE: This does not generate a new dictionary, so while vertex is removed,
        /// priority will still be maintained.
        /// </summary>
        /// <param name="type">Type to be removed.</param>
        /// <remarks>removing graph primitives doesn't appear to be optimized, which could be problematic in a scenario 
        /// like an Undo/Redo where the graph would be rebuilt often.  Currently, strict controls about it's use
        /// should be applied.
        /// </remarks>
        public void Remove(Type type)
        {
            // The snapshot is not rebuilt here, so the indexer keeps returning the old priority
            // until GenerateDictionary runs again.
            m_PriorityGraph.RemoveVertex(type);
        }
    }
}
