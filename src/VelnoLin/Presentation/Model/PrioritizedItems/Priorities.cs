/*
 * Holds two static PriorityMap instances, one for interactors and one for renderers, created once
 * and shared through read-only getters.
 */
namespace VelnoLin.Presentation.Model.PrioritizedItems
{
    public class Priorities
    {
        private static readonly PriorityMap m_Interactors = new PriorityMap();
        private static readonly PriorityMap m_Renderers = new PriorityMap();

        public static PriorityMap Interactors { get { return m_Interactors; } }

        public static PriorityMap Renderers { get { return m_Renderers; } }
    }
}
